namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The classic key table of a scale: function key pages, PLU keys per category and page with
    /// their design, and the clerk keys. The sub data carries the key type (KEY.KEY_TYPE).
    /// The parsers index into a new Key directly, so the constructor allocates every array.
    /// </summary>
    public class Key : DataRecord
    {
        // Sizes: categories as WorkParam.KEY_MAX_CATEGORY (100), which GetNextCategory walks;
        // pages and keys per page picked to cover the indexes the parsers use (at most 200 keys
        // at 18 per page on a CL7200, and up to 100 keys + 10 extra keys per page).
        public const int MAX_CATEGORY       = 100;
        public const int MAX_PAGE           = 12;
        public const int MAX_KEY_PER_PAGE   = 128;
        public const int MAX_FUNCTION_PAGE  = 12;
        public const int MAX_CLERK          = 100;

        public uint nNo;
        public int nSelfMetrixType;
        public bool m_blSendFunction;
        public bool m_blSendPlu;
        public bool m_blSendClerk;
        public bool m_blSendDesign;
        public bool m_blSendProduct;
        public KeyFunctionPage[] arrFunctionPage;
        public KeyPLUCategory[] arrPLUCategory;
        public ushort[] arrClerk;
        public Key()
        {
            arrFunctionPage = new KeyFunctionPage[MAX_FUNCTION_PAGE];
            for (int i = 0; i < arrFunctionPage.Length; i++)
            {
                arrFunctionPage[i] = new KeyFunctionPage(MAX_KEY_PER_PAGE);
            }

            arrPLUCategory = new KeyPLUCategory[MAX_CATEGORY];
            for (int i = 0; i < arrPLUCategory.Length; i++)
            {
                arrPLUCategory[i] = new KeyPLUCategory(MAX_PAGE, MAX_KEY_PER_PAGE);
            }

            arrClerk = new ushort[MAX_CLERK];
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_KEY_DATA;
        }
    }
}
