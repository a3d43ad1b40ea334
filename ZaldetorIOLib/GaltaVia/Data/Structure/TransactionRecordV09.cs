namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A sale transaction a scale pushes, record version 9 (data type 9).
    /// </summary>
    public class TransactionRecordV09 : TransactionRecord
    {
        private const int NAME1_SIZE = 54;                // size guessed (PLU name limit in Plu.cs)
        private const int INDIVIDUAL_NO_SIZE = 24;        // size guessed

        public byte[] bArrName1;
        public byte[] bArrSystemDate;
        public byte[] bArrIndividualNo;
        public uint nCode;
        public ushort nTicketNumber;
        public byte[] bArrSaleDate;
        public byte[] bArrBarCodeData;
        public byte bTicketSaleOrder;
        public byte bClerk;
        public TransactionRecordV09()
        {
            bArrName1 = new byte[NAME1_SIZE];
            bArrSystemDate = new byte[6];
            bArrIndividualNo = new byte[INDIVIDUAL_NO_SIZE];
            bArrSaleDate = new byte[3];
            bArrBarCodeData = new byte[20];
        }
    }
}
