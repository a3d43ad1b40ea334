namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The scale report (sales totals of one scale).
    /// </summary>
    public class Report_scale : DataRecord
    {
        public int nNo;
        public ushort nScaleMode;
        public ushort nPeriodType;
        public ushort nScaleID;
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
        public int nCustomerCount;
        public int nCustomer;
        public int nAmountWeight;
        public int nVoidWeight;
        public int nRepackWeight;
        public int nOverrideWeight;
        public int nDiscountWeight;
        public int nPrepackWeight;
        public int nReturnWeight;
        public int nChangeWeight;
        public int nCustomerWeight;
        public int nAmountQty;
        public int nVoidQty;
        public int nRepackQty;
        public int nOverrideQty;
        public int nDiscountQty;
        public int nPrepackQty;
        public int nReturnQty;
        public int nChangeQty;
        public int nCustomerQty;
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
        public int nKCash;
        public byte[] arrResetDate;
        public byte[] arrResetTime;
        public Report_scale()
        {
            arrResetDate = new byte[3];
            arrResetTime = new byte[3];
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_SALE_DATA;
        }
    }
}
