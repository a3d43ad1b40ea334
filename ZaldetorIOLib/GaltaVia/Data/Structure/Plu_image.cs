namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A PLU picture sent to or read from the scale's /image folder over FTP: strName is the local file (upload)
    /// or the file name (download, delete); a download is written to DestinationPath.
    /// </summary>
    public class Plu_image : IData, IFilePath, IFileDestinationPath
    {
        public string strName;

        public string DestinationPath { get; set; }

        private int m_nSubData;

        public string GetFileName()
        {
            return strName;
        }

        public int GetCode()
        {
            return 0;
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
