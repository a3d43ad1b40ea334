namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A video file kept in the scale's /movie folder: strName is the local file (upload) or the file name (delete).
    /// </summary>
    public class MovieFile : IData, IFilePath
    {
        public string strName;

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
