namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One slaughterhouse entry of the Korean traceability tables.
    /// </summary>
    public class Ktrace_slaught : DataRecord
    {
        public uint nNo;
        public string strName;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_SLAUGHT_DATA;
        }
    }
}
