namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One category of the classic key table and its PLU key pages.
    /// </summary>
    public class KeyPLUCategory
    {
        public bool blUseCategory;
        public KeyPLUPage[] arrPLUPage;

        public KeyPLUCategory(int nPageCount, int nKeyCount)
        {
            arrPLUPage = new KeyPLUPage[nPageCount];
            for (int i = 0; i < arrPLUPage.Length; i++)
            {
                arrPLUPage[i] = new KeyPLUPage(nKeyCount);
            }
        }
    }
}
