namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A sale transaction a scale pushes, record version 3 (data type 0x33).
    /// </summary>
    public class TransactionRecordV03 : TransactionRecord
    {
        private const int NAME1_SIZE = 54;                // size guessed (PLU name limit in Plu.cs)

        public int Clerk;
        public int DataNumber;
        public byte[] bArrSaleDate;
        public byte[] bArrName1;
        public byte bSerialNo;
        public byte bGroup;
        public byte bClerk;
        public int nCode;
        public ushort nWeightUnit;
        public byte bTaxType;
        public byte bTaxNumber;
        public uint nTax;
        public uint nTicketNumber;
        public byte nStatus2;
        public byte bIndividualNoIndex;
        public ushort nCreditCustomerNo;
        public uint nOverriddenPrice;
        public TransactionRecordV03()
        {
            bArrSaleDate = new byte[3];
            bArrName1 = new byte[NAME1_SIZE];
        }
    }
}
