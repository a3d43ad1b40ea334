namespace GaltaVia.Data
{
    /// <summary>
    /// One record that travels to or from a scale: GetCode() is the data-type flag the interpreters
    /// switch on; the sub data picks a variant of that type (a table, a key type, a label kind).
    /// </summary>
    public interface IData
    {
        int GetCode();
        int GetSubData();
        void SetSubData(int nSubData);
    }
}
