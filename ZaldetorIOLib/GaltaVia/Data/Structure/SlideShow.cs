namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A slide-show file kept in the scale's /movie folder: strName is the local file (upload) or the file name (delete).
    /// </summary>
    public class SlideShow : DataRecord, IFilePath
    {
        public string strName;

        public string GetFileName()
        {
            return strName;
        }

        public override int GetCode()
        {
            return 0;
        }
    }
}
