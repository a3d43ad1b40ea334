namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One bitmap of a label form: its id, size in pixels, byte size and address on the scale.
    /// </summary>
    public class Bitmap_info
    {
        public short nImageID;
        public short nImageWidth;
        public short nImageHeight;
        public int nImageSize;
        public int nImageAddr;
        public byte[] arrImageData;
    }
}
