namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A sale transaction a scale pushes, record version 9 (data type 9).
    /// </summary>
    public class TransactionRecordV09 : DataRecord
    {
        private const int CODE_CHECKIN_DATA = 0x34;       // SaleTransaction.MakePacket: case 0x34
        private const int NAME1_SIZE = 54;                // size guessed (PLU name limit in Plu.cs)
        private const int INDIVIDUAL_NO_SIZE = 24;        // size guessed

        public int ScaleID;
        public int DepartmentID;
        public int ScaleLock;
        public int Port;
        public int ServiceType;
        public int TailNumber;
        public byte[] EthernetIP;
        public byte[] bArrName1;
        public byte[] bArrSystemDate;
        public byte[] bArrIndividualNo;
        public byte bTransactionType;
        public byte bScaleID;
        public byte bPLUType;
        public byte bDept;
        public uint nPLU;
        public uint nCode;
        public uint nWeight;
        public ushort nQty;
        public ushort nPCS;
        public uint nUnitPrice;
        public uint nVolume;
        public uint nDiscountVolume;
        public uint nTransactionCounter;
        public ushort nTicketNumber;
        public int nStatusNegative;
        public int nStatusReturn;
        public int nStatusVoid;
        public int nStatusPrepack;
        public int nStatusLabel;
        public int nStatusOverride;
        public int nStatusAdd;
        public int nStatusNoVoid;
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

        public override int GetCode()
        {
            return CODE_CHECKIN_DATA;
        }
    }
}
