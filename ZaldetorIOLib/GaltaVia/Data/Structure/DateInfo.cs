/*
 * Holds a scale's system and sale dates as fixed-size byte arrays. GetCode tags the record with
 * flag 46.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The system and sale dates of a scale.
    /// </summary>
    public class DateInfo : DataRecord
    {
        public uint nNo;
        public byte[] arrSystemDate;
        public byte[] arrSaleDate;
        public string strName;
        /// <summary>
        /// Allocates six bytes for the system date and three for the sale date, so both arrays
        /// exist on a new record.
        /// </summary>
        public DateInfo()
        {
            arrSystemDate = new byte[6];
            arrSaleDate = new byte[3];
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_SCALE_DATE;
        }
    }
}
