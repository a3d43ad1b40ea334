namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The non-PLU report.
    /// </summary>
    public class Report_nonplu : IData
    {
        public int nNo;
        public ushort nPeriodType;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_PROMOTION_TIME_DATA;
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
