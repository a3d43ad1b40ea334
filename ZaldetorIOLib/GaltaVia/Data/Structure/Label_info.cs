namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One label form with its bitmaps, and where a transfer of it stands.
    /// </summary>
    public class Label_info : DataRecord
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

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_LABEL_DATA;
        }
    }
}
