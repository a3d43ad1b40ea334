/*
 * Holds one numbered ingredient text, tagged by GetCode with flag 14.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One ingredient text record.
    /// </summary>
    public class Ingredient : DataRecord
    {
        public uint nNo;
        public string strName;

        /// <summary>
        /// Returns 14, the same value as ScaleSubFlag.TYPE_INGREDIENT.
        /// </summary>
        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_INGREDIENT_DATA;
        }
    }
}
