namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The totals the department, group and hourly reports share: count, amount, weight and quantity
    /// of the period, and when they were last reset.
    /// </summary>
    public abstract class Report_totals : DataRecord
    {
        public int nNo;
        public ushort nPeriodType;
        public int nAmountCount;
        public int nAmount;
        public int nAmountWeight;
        public int nAmountQty;
        public byte[] arrResetDate;
        public byte[] arrResetTime;
        protected Report_totals()
        {
            arrResetDate = new byte[3];
            arrResetTime = new byte[3];
        }
    }
}
