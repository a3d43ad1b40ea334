namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The group report.
    /// </summary>
    public class Report_group : DataRecord
    {
        public int nNo;
        public ushort nPeriodType;
        public ushort nGroupNo;
        public int nAmountCount;
        public int nAmount;
        public int nAmountWeight;
        public int nAmountQty;
        public byte[] arrResetDate;
        public byte[] arrResetTime;
        public Report_group()
        {
            arrResetDate = new byte[3];
            arrResetTime = new byte[3];
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_ZONE_TIME_DATA;
        }
    }
}
