namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One store record.
    /// </summary>
    public class Store : IData
    {
        public uint nNo;
        public string strName;
        public string strTel;
        public string strDescription;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_STORE_DATA;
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
