namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One grade entry of the Korean traceability tables.
    /// </summary>
    public class Ktrace_Grade : DataRecord
    {
        public uint nNo;
        public string strName;
        public uint nOrder;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_GRADE_DATA;
        }
    }
}
