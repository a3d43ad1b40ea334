namespace GaltaVia.Data
{
    /// <summary>
    /// Local folder a downloaded file is written to.
    /// </summary>
    public interface IFileDestinationPath
    {
        string DestinationPath { get; set; }
    }
}
