namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One group record.
    /// </summary>
    public class Group : IData
    {
        public uint nNo;
        public string strName;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_GROUP_DATA;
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
