namespace GaltaVia.Data
{
    /// <summary>
    /// Data sent in numbered steps: IsAvailable tells whether step nSeq exists, GetSeqData returns it.
    /// </summary>
    public interface ISeq
    {
        bool IsAvailable(int nSeq);
        object GetSeqData(int nSeq);
    }
}
