/*
 * A tax report record: a number, period type and scale id, then tax type, rate and price for each
 * tax kind in three parallel arrays, plus a three-byte reset date and time, which reports itself
 * to the interpreter with the aggregate-data flag.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The tax report.
    /// </summary>
    public class Report_tax : DataRecord
    {
        private const int TAX_KIND_COUNT = 9;             // count guessed: the reply carries the kind as two hex digits

        public int nNo;
        public ushort nPeriodType;
        public ushort nScaleID;
        public ushort[] arrTaxType;
        public int[] arrTaxRate;
        public int[] arrTaxPrice;
        public byte[] arrResetDate;
        public byte[] arrResetTime;
        public Report_tax()
        {
            arrResetDate = new byte[3];
            arrResetTime = new byte[3];
            // Index i of the three tax arrays describes the same tax kind, so all three must keep
            // the one length TAX_KIND_COUNT.
            arrTaxType = new ushort[TAX_KIND_COUNT];
            arrTaxRate = new int[TAX_KIND_COUNT];
            arrTaxPrice = new int[TAX_KIND_COUNT];
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_AGGREGATE_DATA;
        }
    }
}
