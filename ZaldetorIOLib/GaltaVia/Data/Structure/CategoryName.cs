/*
 * Holds one key category name, with its key flag and image, as public fields tagged with the
 * category name data flag.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One key category name record.
    /// </summary>
    public class CategoryName : DataRecord
    {
        public uint nNo;
        public string strCategoryName;
        public bool blCategoryKey;
        public string strCategoryImage;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_CATEGORY_NAME_DATA;
        }
    }
}
