/*
 * Holds one cutting hall record (number, name, nation number) tagged with the cutting data flag
 * through GetCode.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One cutting hall record.
    /// </summary>
    public class Cutting : DataRecord
    {
        public uint nNo;
        public string strName;
        public uint nNation;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_CUTTING_DATA;
        }
    }
}
