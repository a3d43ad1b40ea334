namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The department report.
    /// </summary>
    public class Report_depart : DataRecord
    {
        public int nNo;
        public ushort nPeriodType;
        public ushort nDeptNo;
        public int nAmountCount;
        public int nAmount;
        public int nAmountWeight;
        public int nAmountQty;
        public byte[] arrResetDate;
        public byte[] arrResetTime;
        public Report_depart()
        {
            arrResetDate = new byte[3];
            arrResetTime = new byte[3];
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_DEPT_TIME_DATA;
        }
    }
}
