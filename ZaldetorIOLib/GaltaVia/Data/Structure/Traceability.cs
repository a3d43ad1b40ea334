namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One traceability record (born, bred, slaughter and cutting places).
    /// </summary>
    public class Traceability : IData
    {
        public uint nNo;
        public string strName;
        public uint nBornNation;
        public uint nBredNation;
        public uint nSlaughtHouse;
        public uint nCuttingHall;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_TRACEABILITY_DATA;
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
