// Work types of the Cl5k scanner packet class (the half of the partial class its callers need).
namespace Cl5k
{
    partial class Scanner
    {
        internal enum JOB
        {
            DOWNLOAD = 1000,
            UPLOAD = 2000,
            UPLOADONE = 2001,
            UPLOADALL = 2002,
            DELETE = 5000,
            DELETEALL = 5001,
        }
    }
}
