namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A sale transaction a scale pushes, record version 1 (data type 3).
    /// </summary>
    public class TransactionRecordV01 : TransactionRecord
    {
        public byte bSerialNo;
        public byte bGroup;
        public byte bClerk;
        public uint nCode;
        public ushort nWeightUnit;
        public byte bTaxType;
        public byte bTaxNumber;
        public uint nTax;
        public uint nTicketNumber;
        public ushort nStatus2;
        public ushort nCreditCustomerNo;
    }
}
