namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The look of one PLU key: font size, key size, colour codes and RGB colours.
    /// </summary>
    public class KeyDesign
    {
        public byte nFontSize;
        public byte nKeySize;
        public byte nFontColorCode;
        public byte nBackColorCode;
        public byte[] arrFontColorRGB;
        public byte[] arrBackColorRGB;

        public KeyDesign()
        {
            arrFontColorRGB = new byte[3];
            arrBackColorRGB = new byte[3];
        }
    }
}
