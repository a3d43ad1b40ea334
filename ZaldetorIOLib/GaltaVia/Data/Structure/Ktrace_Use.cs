namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One use entry of the Korean traceability tables.
    /// </summary>
    public class Ktrace_Use : IData
    {
        public uint nNo;
        public string strName;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_USE_DATA;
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
