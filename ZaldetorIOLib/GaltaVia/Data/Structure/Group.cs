/*
 * A group record holding a number and a name; GetCode tags it with the group data-type flag, 7.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One group record.
    /// </summary>
    public class Group : DataRecord
    {
        public uint nNo;
        public string strName;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_GROUP_DATA;
        }
    }
}
