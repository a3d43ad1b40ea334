namespace AlteVik.DBInfo
{
    /// <summary>
    /// How CDBManager reaches a database.
    /// </summary>
    public enum DBConnectionType : byte
    {
        LocalFile = 0,
    }

    /// <summary>
    /// Engine of a database.
    /// </summary>
    public enum DatabaseType : byte
    {
        SQLite = 0,
    }

    /// <summary>
    /// The main database: a SQLite file beside the program.
    /// </summary>
    public static class AppDatabase
    {
        public static DBConnectionType GetMainDBConnectionType()
        {
            return DBConnectionType.LocalFile;
        }

        public static DatabaseType GetMainDatabaseType()
        {
            return DatabaseType.SQLite;
        }

        /// <summary>
        /// The database file's path.
        /// </summary>
        public static string AppDBConnectInfo()
        {
            return AppPath.AppMainDBFile;
        }
    }
}
