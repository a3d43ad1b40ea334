/*
 * Adds the clerk number and the negative sale totals to the shared sales totals, tagged with the
 * clerk time data flag.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The clerk report.
    /// </summary>
    public class Report_clerk : Report_sales
    {
        public ushort nClerk;
        public int nNegativeCount;
        public int nNegative;
        public int nNegativeWeight;
        public int nNegativeQty;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_CLERK_TIME_DATA;
        }
    }
}
