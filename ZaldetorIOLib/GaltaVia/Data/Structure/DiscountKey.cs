/*
 * Holds one discount key, a number and its discount rate, tagged with the discount key data flag.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One discount key record.
    /// </summary>
    public class DiscountKey : DataRecord
    {
        public uint nNo;
        public uint nDiscountRate;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_DISCOUNT_KEY_DATA;
        }
    }
}
