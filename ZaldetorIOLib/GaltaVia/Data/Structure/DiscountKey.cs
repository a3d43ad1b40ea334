namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One discount key record.
    /// </summary>
    public class DiscountKey : IData
    {
        public uint nNo;
        public uint nDiscountRate;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_DISCOUNT_KEY_DATA;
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
