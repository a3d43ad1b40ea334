/*
 * Adds an hour to the inherited totals and tags the record with the quick time data flag.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The hourly report.
    /// </summary>
    public class Report_hourly : Report_totals
    {
        public ushort nHour;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_QUICK_TIME_DATA;
        }
    }
}
