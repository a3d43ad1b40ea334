namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The hourly report.
    /// </summary>
    public class Report_hourly : DataRecord
    {
        public int nNo;
        public ushort nPeriodType;
        public ushort nHour;
        public int nAmountCount;
        public int nAmount;
        public int nAmountWeight;
        public int nAmountQty;
        public byte[] arrResetDate;
        public byte[] arrResetTime;
        public Report_hourly()
        {
            arrResetDate = new byte[3];
            arrResetTime = new byte[3];
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_QUICK_TIME_DATA;
        }
    }
}
