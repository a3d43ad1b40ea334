namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// Asks a scale to clear a report part for a period.
    /// </summary>
    public class Report_delete : IData
    {
        public int nNo;
        public string strName;
        public int nPart;
        public ushort nPeriodType;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_HALT_DATA;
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
