/*
 * Holds an origin's number and name; GetCode returns the origin flag that interpreters switch on
 * for this type.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One origin record.
    /// </summary>
    public class Origin : DataRecord
    {
        public uint nNo;
        public string strName;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_ORIGIN_DATA;
        }
    }
}
