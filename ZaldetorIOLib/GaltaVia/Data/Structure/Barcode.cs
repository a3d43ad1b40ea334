namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One barcode format record.
    /// </summary>
    public class Barcode : IData
    {
        public uint nNo;
        public ushort nType;
        public ushort nFormatNo;
        public string strName;
        public string strFormat;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_BARCODE_DATA;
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
