/*
 * Holds one discount as public fields: when it is active (dates, times, weekdays), what it applies
 * to (department, PLU, targets) and its values, tagged with the discount data flag.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One discount record; the sub data picks the discount table the packet is built for.
    /// </summary>
    public class Discount : DataRecord
    {
        public byte[] arrStartDate;
        public byte[] arrStartTime;
        public byte[] arrEndDate;
        public byte[] arrEndTime;
        public bool[] arrWeek;
        public bool blFSP;
        public uint nPriority;
        public uint nNo;
        public string strName;
        public uint nDeptNo;
        public uint nPluNo;
        public ushort nDiscountType;
        public ushort nPluType;
        public ushort nTarget1;
        public ushort nTarget2;
        public uint nValue1;
        public uint nValue2;
        /// <summary>
        /// Allocates the fixed-size arrays up front so callers can index them without null checks:
        /// seven weekday flags and three bytes each for the start and end dates and times.
        /// Replacing an array with a shorter one breaks that assumption.
        /// </summary>
        public Discount()
        {
            arrWeek = new bool[7];
            arrStartDate = new byte[3];
            arrStartTime = new byte[3];
            arrEndDate = new byte[3];
            arrEndTime = new byte[3];
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_DISCOUNT_DATA;
        }
    }
}
