namespace CASUC.Properties
{
    using System.Drawing;

    /// <summary>
    /// The images the scale setup panel uses, as blank placeholders of the size it shows them at.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap find { get { return new Bitmap(16, 16); } }
        internal static Bitmap Reset { get { return new Bitmap(16, 16); } }
        internal static Bitmap add { get { return new Bitmap(16, 16); } }
        internal static Bitmap delete { get { return new Bitmap(16, 16); } }
        internal static Bitmap connect { get { return new Bitmap(16, 16); } }
        internal static Bitmap tcpip { get { return new Bitmap(32, 32); } }
        internal static Bitmap serial { get { return new Bitmap(32, 32); } }
        internal static Bitmap scale_bg_4 { get { return new Bitmap(1050, 80); } }
    }
}
