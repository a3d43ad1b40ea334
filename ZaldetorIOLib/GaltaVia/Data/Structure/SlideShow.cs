namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A slide-show file kept in the scale's /movie folder: strName is the local file (upload) or the file name (delete).
    /// </summary>
    public class SlideShow : DataRecord, IFilePath
    {
        public string strName;

        /// <summary>
        /// Steps of a download to a CL7200 (CommManager counts them in the scale's data index): the count
        /// requests, then the files over FTP, then the index requests that notify the scale.
        /// </summary>
        public enum DownloadSendStep
        {
            Count = 0,
            SlideShow = Count,
            Index = 1,
            Notify = Index,
        }

        /// <summary>
        /// Steps of an upload from a CL7200: the request that lists the files, then fetching them.
        /// </summary>
        public enum UploadSendStep
        {
            Reset = 0,
            SlideShow = Reset,
            Run = 1,
        }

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
