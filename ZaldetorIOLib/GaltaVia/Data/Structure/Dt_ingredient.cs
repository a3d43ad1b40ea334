namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One direct ingredient record (no field is read yet).
    /// </summary>
    public class Dt_ingredient : IData
    {
        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_DT_INGREDIENT_DATA;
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
