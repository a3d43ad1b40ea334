namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The system and sale dates of a scale.
    /// </summary>
    public class DateInfo : IData
    {
        public uint nNo;
        public byte[] arrSystemDate;
        public byte[] arrSaleDate;
        public string strName;

        private int m_nSubData;

        public DateInfo()
        {
            arrSystemDate = new byte[6];
            arrSaleDate = new byte[3];
        }

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_SCALE_DATE;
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
