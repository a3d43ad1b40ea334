/*
 * Holds the sales totals shared by its derived reports. Each sale kind (amount, void, repack,
 * override, discount, prepack, return, change) has a count, a value, a weight and a quantity. The
 * payment kinds follow, then the time of the last reset. The class is abstract with a protected
 * constructor, so it exists only as the base part of a report, and it leaves GetCode to the
 * derived class.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The sales totals the scale and clerk reports share: counts, amounts, weights and quantities
    /// per kind of sale, the payments, and when the totals were last reset.
    /// </summary>
    public abstract class Report_sales : DataRecord
    {
        public int nNo;
        public ushort nPeriodType;
        public ushort nScaleID;
        /// <summary>
        /// For each sale kind, the count field comes right before its value field. Weight and
        /// quantity for the same kinds follow in separate groups below, in the same kind order.
        /// </summary>
        public int nAmountCount;
        public int nAmount;
        public int nVoidCount;
        public int nVoid;
        public int nRepackCount;
        public int nRepack;
        public int nOverrideCount;
        public int nOverride;
        public int nDiscountCount;
        public int nDiscount;
        public int nPrepackCount;
        public int nPrepack;
        public int nReturnCount;
        public int nReturn;
        public int nChangeCount;
        public int nChange;
        public int nAmountWeight;
        public int nVoidWeight;
        public int nRepackWeight;
        public int nOverrideWeight;
        public int nDiscountWeight;
        public int nPrepackWeight;
        public int nReturnWeight;
        public int nChangeWeight;
        public int nAmountQty;
        public int nVoidQty;
        public int nRepackQty;
        public int nOverrideQty;
        public int nDiscountQty;
        public int nPrepackQty;
        public int nReturnQty;
        public int nChangeQty;
        /// <summary>
        /// Payment totals pair a count with an amount for each method.
        /// </summary>
        public int nPCashCount;
        public int nPCash;
        public int nPPinCount;
        public int nPPin;
        public int nPCheckCount;
        public int nPCheck;
        public int nPCreditCount;
        public int nPCredit;
        public int nPNoteCount;
        public int nPNote;
        public int nPCouponCount;
        public int nPCoupon;
        public int nPBonusCount;
        public int nPBonus;
        public int nPCreditSaleCount;
        public int nPCreditSale;
        /// <summary>
        /// nKCash has no count partner, unlike every payment above it.
        /// </summary>
        public int nKCash;
        public byte[] arrResetDate;
        public byte[] arrResetTime;

        /// <summary>
        /// Runs before any derived constructor, so every derived report starts with both three-byte
        /// reset arrays allocated.
        /// </summary>
        protected Report_sales()
        {
            arrResetDate = new byte[3];
            arrResetTime = new byte[3];
        }
    }
}
