namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One label caption record of the 5010 family.
    /// </summary>
    public class Label_Caption : IData
    {
        public uint nNo;
        public string strName;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_LABEL_CAPTION_DATA;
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
