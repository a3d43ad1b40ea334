namespace CommManager.Properties
{
    using System.Drawing;

    /// <summary>
    /// The images the transfer dialog uses, as blank placeholders of the size it shows them at.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap bt_start { get { return new Bitmap(16, 16); } }
        internal static Bitmap bottom_02 { get { return new Bitmap(16, 16); } }
    }
}
