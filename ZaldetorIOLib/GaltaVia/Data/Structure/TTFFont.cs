namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A TrueType font of the scale's font table: its number and name.
    /// </summary>
    public class TTFFont : DataRecord
    {
        public uint nFontNo;
        public string strFontName;

        public override int GetCode()
        {
            return 0;
        }
    }
}
