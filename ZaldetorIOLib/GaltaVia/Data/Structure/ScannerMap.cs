namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One scanner code mapped to a department and PLU.
    /// </summary>
    public class ScannerMap : IData
    {
        public uint nNo;
        public string strMappingCode;
        public ushort nDeptNo;
        public uint nPlu;
        public string strName;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_REPORT;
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
