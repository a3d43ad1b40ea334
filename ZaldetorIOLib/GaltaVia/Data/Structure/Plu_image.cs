namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A PLU picture sent to or read from the scale's /image folder over FTP: strName is the local file (upload)
    /// or the file name (download, delete); a download is written to DestinationPath.
    /// </summary>
    public class Plu_image : DataRecord, IFilePath, IFileDestinationPath
    {
        public string strName;

        public string DestinationPath { get; set; }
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
