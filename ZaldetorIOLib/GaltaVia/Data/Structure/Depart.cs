/*
 * Holds one department record (number, speed key, name) tagged with the department data flag
 * through GetCode.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One department record.
    /// </summary>
    public class Depart : DataRecord
    {
        public uint nNo;
        public uint nSpeedKey;
        public string strName;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_DEPART_DATA;
        }
    }
}
