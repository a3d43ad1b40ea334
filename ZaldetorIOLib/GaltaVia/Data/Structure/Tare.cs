namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One tare record.
    /// </summary>
    public class Tare : IData
    {
        public string strName;
        public uint nNo;
        public ushort nType;
        public uint nValue;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_TARE_DATA;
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
