namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One use entry of the Korean traceability tables.
    /// </summary>
    public class Ktrace_Use : DataRecord
    {
        public uint nNo;
        public string strName;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_USE_DATA;
        }
    }
}
