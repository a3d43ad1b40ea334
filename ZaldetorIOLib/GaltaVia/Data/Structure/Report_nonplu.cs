/*
 * Holds only a number and a period type, tagged with the promotion time data flag. It inherits
 * none of the sales totals.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The non-PLU report.
    /// </summary>
    public class Report_nonplu : DataRecord
    {
        public int nNo;
        public ushort nPeriodType;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_PROMOTION_TIME_DATA;
        }
    }
}
