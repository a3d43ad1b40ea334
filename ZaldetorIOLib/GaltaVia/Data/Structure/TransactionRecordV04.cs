namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A sale transaction a scale pushes, record version 4 (data type 0x40).
    /// </summary>
    public class TransactionRecordV04 : TransactionRecord
    {
        private const int NAME1_SIZE = 54;                // size guessed (PLU name limit in Plu.cs)
        private const int INDIVIDUAL_NO_SIZE = 24;        // size guessed

        public byte[] bArrName1;
        public byte[] bArrSystemDate;
        public byte[] bArrIndividualNo;
        public uint nCode;
        public byte[] bArrPrefix;
        public byte[] bArrSaleDate;
        public byte[] bArrBarCodeData;
        public byte bSlaughterHouseNo;
        public byte bReserved;
        public TransactionRecordV04()
        {
            bArrName1 = new byte[NAME1_SIZE];
            bArrSystemDate = new byte[6];
            bArrIndividualNo = new byte[INDIVIDUAL_NO_SIZE];
            bArrPrefix = new byte[2];
            bArrSaleDate = new byte[3];
            bArrBarCodeData = new byte[20];
        }
    }
}
