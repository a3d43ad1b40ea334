/*
 * Holds a nation's number and name; GetCode returns the nation flag that interpreters switch on
 * for this type.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One nation record.
    /// </summary>
    public class Nation : DataRecord
    {
        public uint nNo;
        public string strName;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_NATION_DATA;
        }
    }
}
