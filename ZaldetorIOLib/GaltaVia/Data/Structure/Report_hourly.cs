namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The hourly report.
    /// </summary>
    public class Report_hourly : IData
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

        private int m_nSubData;

        public Report_hourly()
        {
            arrResetDate = new byte[3];
            arrResetTime = new byte[3];
        }

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_QUICK_TIME_DATA;
        }

        public int GetSubData()
        {
            return m_nSubData;
        }

        public void SetSubData(int nSubData)
        {
            m_nSubData = nSubData;
        }
    }
}
