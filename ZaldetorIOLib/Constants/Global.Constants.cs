// Spellings written bare by files of both Cl5k and Cl5kJr whose only shared
// namespace without a clash is the global one (Zaldetor would make WorkType ambiguous with GaltaVia.WorkType in
// Cl5k files that import both).

/// <summary>Work types as Zaldetor's WORK (Cl5k DateInfo, DiscountKey, Store; Cl5kJr ScrollMsg, where Upload is the upload-all step).</summary>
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
