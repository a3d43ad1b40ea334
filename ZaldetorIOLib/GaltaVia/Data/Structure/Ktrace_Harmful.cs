namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One harmful-substance entry of the Korean traceability tables.
    /// </summary>
    public class Ktrace_Harmful : DataRecord
    {
        public uint nNo;
        public string strTraceabilityID;
        public string strName;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_HARMFUL_DATA;
        }
    }
}
