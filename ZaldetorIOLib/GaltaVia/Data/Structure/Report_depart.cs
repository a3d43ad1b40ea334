/*
 * Adds a department number to the inherited totals and tags the record with the department time
 * data flag.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The department report.
    /// </summary>
    public class Report_depart : Report_totals
    {
        public ushort nDeptNo;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_DEPT_TIME_DATA;
        }
    }
}
