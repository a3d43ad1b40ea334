/*
 * Holds a symbol's number and name; GetCode returns the symbol flag that interpreters switch on
 * for this type.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One symbol record.
    /// </summary>
    public class Symbol : DataRecord
    {
        public uint nNo;
        public string strName;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_SYMBOL_DATA;
        }
    }
}
