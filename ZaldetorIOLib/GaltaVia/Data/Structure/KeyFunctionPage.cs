namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One page of function keys of the classic key table: one function code per key position
    /// (0xFFFF for none).
    /// </summary>
    public class KeyFunctionPage
    {
        public ushort[] arrFunction;

        public KeyFunctionPage(int nKeyCount)
        {
            arrFunction = new ushort[nKeyCount];
        }
    }
}
