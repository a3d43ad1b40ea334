namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One ingredient text record.
    /// </summary>
    public class Ingredient : IData
    {
        public uint nNo;
        public string strName;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_INGREDIENT_DATA;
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
