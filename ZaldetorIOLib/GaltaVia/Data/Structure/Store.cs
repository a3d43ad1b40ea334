/*
 * Holds a store's number, name, telephone and description text; GetCode returns the store flag
 * that interpreters switch on for this type.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One store record.
    /// </summary>
    public class Store : DataRecord
    {
        public uint nNo;
        public string strName;
        public string strTel;
        public string strDescription;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_STORE_DATA;
        }
    }
}
