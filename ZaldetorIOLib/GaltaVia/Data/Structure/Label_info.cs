namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One label form with its bitmaps, and where a transfer of it stands.
    /// </summary>
    public class Label_info : IData
    {
        public Bitmap_info[] arrBitmapInfo;
        public int nSendSection;
        public short nFormNumber;
        public short nLabelWidth;
        public short nLabelHeight;
        public string strFormName;
        public int nFormSize;
        public byte[] arrFormData;
        public int nSentCountInSection;
        public int nSentImageNum;
        public string strName;
        public int nNo;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_LABEL_DATA;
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
