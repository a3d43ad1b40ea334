namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One picture record (no field is read yet: Cl5k.Picture builds nothing).
    /// </summary>
    public class Picture : IData
    {
        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_PICTURE_DATA;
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
