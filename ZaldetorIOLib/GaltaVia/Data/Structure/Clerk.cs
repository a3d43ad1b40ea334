namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One clerk record.
    /// </summary>
    public class Clerk : IData
    {
        public uint nNo;
        public string strName;
        public string strNickName;
        public string strPassword;
        public uint nLevel;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_CLERK_DATA;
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
