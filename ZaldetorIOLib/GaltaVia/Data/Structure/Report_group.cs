/*
 * Adds a group number to the inherited totals and tags the record with the zone time data flag.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The group report.
    /// </summary>
    public class Report_group : Report_totals
    {
        public ushort nGroupNo;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_ZONE_TIME_DATA;
        }
    }
}
