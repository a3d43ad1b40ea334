using System.IO;

namespace Zaldetor
{
    /// <summary>
    /// Settings files beside the program: Config/DalvaLix.ini (PLU schema) and Caption/plu.ini (PLU captions).
    /// </summary>
    public static class Default
    {
        /// <summary>
        /// The folder of this library, which is the program's folder.
        /// </summary>
        private static readonly string Folder = Path.GetDirectoryName(typeof(Default).Assembly.Location);

        public static string GetConfigPathName()
        {
            return Path.Combine(Folder, "Config", "DalvaLix.ini");
        }

        public static string GetPLUIniPathName()
        {
            return Path.Combine(Folder, "Caption", "plu.ini");
        }
    }
}
