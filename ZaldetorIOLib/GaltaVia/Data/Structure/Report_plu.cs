/*
 * Holds the sale, label and prepack totals of one PLU, each as price, weight, pieces and count,
 * plus tax, the period type and the last reset date and time. GetCode tags it with the PLU time
 * data flag.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The PLU report.
    /// </summary>
    public class Report_plu : DataRecord
    {
        public int nNo;
        public ushort nScaleID;
        public int nTotalCount;
        public int nSaleCount;
        public int nPluNo;
        public ushort nDeptNo;
        public ushort nPluType;
        public int nSalePrice;
        public int nSaleWeight;
        public int nSalePCS;
        public int nLabelPrice;
        public int nLabelWeight;
        public int nLabelPCS;
        public int nLabelCount;
        public int nPrepackPrice;
        public int nPrepackWeight;
        public int nPrepackPCS;
        public int nPrepackCount;
        public int nTax;
        public byte[] arrResetDate;
        public byte[] arrResetTime;
        public ushort nPeriodType;
        /// <summary>
        /// Allocates the three-byte reset date and time arrays so they are never null after
        /// construction.
        /// </summary>
        public Report_plu()
        {
            arrResetDate = new byte[3];
            arrResetTime = new byte[3];
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_PLU_TIME_DATA;
        }
    }
}
