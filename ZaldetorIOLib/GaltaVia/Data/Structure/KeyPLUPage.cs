namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One page of PLU keys: the PLU number, the key design and the product number per key.
    /// </summary>
    public class KeyPLUPage
    {
        public uint[] arrPlu;
        public KeyDesign[] arrDesign;
        public ushort[] arrProductNo;

        public KeyPLUPage(int nKeyCount)
        {
            arrPlu = new uint[nKeyCount];
            arrProductNo = new ushort[nKeyCount];
            arrDesign = new KeyDesign[nKeyCount];
            for (int i = 0; i < arrDesign.Length; i++)
            {
                arrDesign[i] = new KeyDesign();
            }
        }
    }
}
