namespace RmtClient.Properties
{
    using System.Drawing;

    /// <summary>
    /// The images the designer uses, as blank placeholders of the size the forms show them at.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap documentprintpreview_104427
        {
            get { return new Bitmap(130, 129); }
        }

        internal static Bitmap keyPad2
        {
            get { return new Bitmap(741, 354); }
        }
    }
}
