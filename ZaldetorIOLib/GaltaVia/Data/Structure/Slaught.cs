namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One slaughterhouse record.
    /// </summary>
    public class Slaught : IData
    {
        public uint nNo;
        public string strName;
        public uint nNation;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_SLAUGHT_DATA;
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
