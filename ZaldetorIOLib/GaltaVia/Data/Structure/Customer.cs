/*
 * Holds one customer as public fields: number, name, telephone, a credit limit and three address
 * lines. GetCode tags it with the customer data flag.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One customer record.
    /// </summary>
    public class Customer : DataRecord
    {
        public uint nNo;
        public string strName;
        public string strTel;
        public uint nCreditLimit;
        public string strAdd1;
        public string strAdd2;
        public string strAdd3;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_CUSTOMER_DATA;
        }
    }
}
