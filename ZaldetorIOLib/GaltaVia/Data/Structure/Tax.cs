/*
 * Holds a tax's number, nType, nValue and name; GetCode returns the tax flag that interpreters
 * switch on for this type.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One tax record.
    /// </summary>
    public class Tax : DataRecord
    {
        public uint nNo;
        public ushort nType;
        public uint nValue;
        public string strName;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_TAX_DATA;
        }
    }
}
