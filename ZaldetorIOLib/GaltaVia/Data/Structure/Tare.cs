/*
 * Holds a tare's name, number, nType and nValue; GetCode returns the tare flag that interpreters
 * switch on for this type.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One tare record.
    /// </summary>
    public class Tare : DataRecord
    {
        public string strName;
        public uint nNo;
        public ushort nType;
        public uint nValue;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_TARE_DATA;
        }
    }
}
