namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One currency record (no field is read yet: Cl5k.Currency builds from a Depart).
    /// </summary>
    public class Currency : IData
    {
        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_CURRENCY_DATA;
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
