namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// Asks a scale to clear a report part for a period.
    /// </summary>
    public class Report_delete : DataRecord
    {
        public int nNo;
        public string strName;
        public int nPart;
        public ushort nPeriodType;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_HALT_DATA;
        }
    }
}
