namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// Which label form to delete on the scale, or all of them.
    /// </summary>
    public class Label_Deletion_Info : IData
    {
        public int nNo;
        public bool blAllDelete;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_LABEL_DELETION;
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
