namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One key category name record.
    /// </summary>
    public class CategoryName : IData
    {
        public uint nNo;
        public string strCategoryName;
        public bool blCategoryKey;
        public string strCategoryImage;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_CATEGORY_NAME_DATA;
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
