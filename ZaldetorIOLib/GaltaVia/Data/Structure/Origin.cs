namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One origin record.
    /// </summary>
    public class Origin : IData
    {
        public uint nNo;
        public string strName;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_ORIGIN_DATA;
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
