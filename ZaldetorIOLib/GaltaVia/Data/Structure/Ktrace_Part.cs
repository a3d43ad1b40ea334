namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One part entry of the Korean traceability tables.
    /// </summary>
    public class Ktrace_Part : DataRecord
    {
        public uint nNo;
        public string strName;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_PART_DATA;
        }
    }
}
