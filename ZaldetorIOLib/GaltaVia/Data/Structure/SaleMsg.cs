namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One sale message record.
    /// </summary>
    public class SaleMsg : IData
    {
        public string strName;
        public uint nNo;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_SALE_MESSAGE_DATA;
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
