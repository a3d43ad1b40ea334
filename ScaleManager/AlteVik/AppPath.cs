using System.IO;
using AlteVik.AppDefines;

namespace AlteVik
{
    /// <summary>
    /// Folders and files of the program, beside its exe.
    /// </summary>
    public static class AppPath
    {
        public static string AppStartPath
        {
            get { return Path.GetDirectoryName(typeof(AppPath).Assembly.Location); }
        }

        public static string AppConfigPath
        {
            get { return Path.Combine(AppStartPath, AppDirectoryNames.Configuration); }
        }

        public static string AppDataPath
        {
            get { return Path.Combine(AppStartPath, AppDirectoryNames.Data); }
        }

        public static string AppCaptionPath
        {
            get { return Path.Combine(AppStartPath, AppDirectoryNames.Caption); }
        }

        /// <summary>
        /// Pictures of PLUs and keys, sent to and fetched from the scales.
        /// </summary>
        public static string AppImagePath
        {
            get { return Path.Combine(AppStartPath, AppDirectoryNames.Image); }
        }

        /// <summary>
        /// Label forms uploaded from the scales.
        /// </summary>
        public static string AppLabelPath
        {
            get { return Path.Combine(AppStartPath, AppDirectoryNames.Label); }
        }

        public static string AppConfigFilePath
        {
            get { return Path.Combine(AppConfigPath, AppFileNames.ConfigFile); }
        }

        public static string AppPLUSchemaFile
        {
            get { return Path.Combine(AppConfigPath, AppFileNames.PLUSchemaFile); }
        }

        /// <summary>
        /// The main database: SQLite in place of the Access file, under the same name.
        /// </summary>
        public static string AppMainDBFile
        {
            get { return Path.Combine(AppDataPath, Path.ChangeExtension(AppFileNames.MainMDB, ".db")); }
        }

        /// <summary>
        /// The schema the main database is created from on first start.
        /// </summary>
        public static string AppMainDBSchemaFile
        {
            get { return Path.Combine(AppDataPath, Path.ChangeExtension(AppFileNames.MainMDB, ".sql")); }
        }
    }
}
