namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A category picture: a Plu_image kept in the scale's /category_image folder.
    /// </summary>
    public class CategoryImage : Plu_image
    {
        /// <summary>
        /// Steps of a download to a CL7200 (CommManager counts them in the scale's data index): the count
        /// requests, then the files over FTP, then the index requests that notify the scale.
        /// </summary>
        public enum DownloadSendStep
        {
            Count = 0,
            CategoryImage = Count,
            Index = 1,
            Notify = Index,
        }

        /// <summary>
        /// Steps of an upload from a CL7200: the request that lists the files, then fetching them.
        /// </summary>
        public enum UploadSendStep
        {
            Reset = 0,
            CategoryImage = Reset,
            Run = 1,
        }
    }
}
