namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The scale report (sales totals of one scale).
    /// </summary>
    public class Report_scale : Report_sales
    {
        public ushort nScaleMode;
        public int nCustomerCount;
        public int nCustomer;
        public int nCustomerWeight;
        public int nCustomerQty;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_SALE_DATA;
        }
    }
}
