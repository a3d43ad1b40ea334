/*
 * Holds a slaughterhouse's number, name and nNation value; GetCode returns the slaughterhouse flag
 * that interpreters switch on for this type.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One slaughterhouse record.
    /// </summary>
    public class Slaught : DataRecord
    {
        public uint nNo;
        public string strName;
        public uint nNation;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_SLAUGHT_DATA;
        }
    }
}
