namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One cutting hall record.
    /// </summary>
    public class Cutting : IData
    {
        public uint nNo;
        public string strName;
        public uint nNation;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_CUTTING_DATA;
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
