namespace GaltaVia.Data
{
    /// <summary>
    /// Data that travels as a file: GetFileName is the local path (upload) or the file name (download, delete).
    /// </summary>
    public interface IFilePath
    {
        string GetFileName();
    }
}
