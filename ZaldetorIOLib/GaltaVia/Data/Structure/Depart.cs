namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One department record.
    /// </summary>
    public class Depart : IData
    {
        public uint nNo;
        public uint nSpeedKey;
        public string strName;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_DEPART_DATA;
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
