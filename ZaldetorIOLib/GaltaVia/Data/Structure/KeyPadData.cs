using SerializeableKeyPad;

namespace SerializableKeyPadData
{
    /// <summary>
    /// The key pad a version-2 key transfer works on, with look-ups by category and page code
    /// (code N at index N - 1; null when out of range).
    /// </summary>
    public class KeyPadData
    {
        public KeyPad.KeyPadLayout KeypadData;


        public SerializableCategoryData GetCategory(int nCategoryCode)
        {
            if (KeypadData == null || KeypadData.CategoryData == null ||
                nCategoryCode < 1 || nCategoryCode > KeypadData.CategoryData.Length)
            {
                return null;
            }
            return KeypadData.CategoryData[nCategoryCode - 1];
        }

        public SerializeablePageData GetPage(int nCategoryCode, int nPageCode)
        {
            SerializableCategoryData category = GetCategory(nCategoryCode);
            if (category == null || category.PageData == null ||
                nPageCode < 1 || nPageCode > category.PageData.Length)
            {
                return null;
            }
            return category.PageData[nPageCode - 1];
        }
    }
}
