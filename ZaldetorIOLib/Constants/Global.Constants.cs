// Spellings written bare by files of both 005 (namespace Cl5k) and 006 (namespace Cl5kJr) whose only shared
// namespace without a clash is the global one (Zaldetor would make WorkType ambiguous with GaltaVia.WorkType in
// 005 files that import both).

/// <summary>Work types as 003's WORK (005 DateInfo, DiscountKey, Store; 006 ScrollMsg, where Upload is the upload-all step).</summary>
internal static class WorkType
{
    public const int DOWNLOAD = 1000;
    public const int UPLOAD = 2000;
    public const int UPLOAD_ONE = 2001;
    public const int UPLOAD_ALL = 2002;
    public const int DELETE_ONE = 5000;
    public const int DELETE = 5001;
    public const int WRITE_STORE_DOWNLOAD = 1000;
    public const int WRITE_STORE_UPLODAD = 2000;
    public const int WRITE_STORE_UPLODAD_ONE = 2001;
    public const int WRITE_STORE_UPLOAD_ALL = 2002;
    public const int WRITE_STORE_DELETE = 5000;
    public const int WRITE_STORE_DELETE_ALL = 5001;
    public const int Download = 1000;
    public const int Upload = 2002;
    public const int DeleteOne = 5000;
}
