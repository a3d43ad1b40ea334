namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One tax record.
    /// </summary>
    public class Tax : IData
    {
        public uint nNo;
        public ushort nType;
        public uint nValue;
        public string strName;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_TAX_DATA;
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
