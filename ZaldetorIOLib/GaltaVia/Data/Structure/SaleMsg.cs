/*
 * A sale message record, a name with its number, that reports itself to the interpreter with the
 * sale-message flag.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One sale message record.
    /// </summary>
    public class SaleMsg : DataRecord
    {
        public string strName;
        public uint nNo;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_SALE_MESSAGE_DATA;
        }
    }
}
