namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A sale transaction a scale pushes, record version 3 (data type 0x33).
    /// </summary>
    public class TransactionRecordV03 : DataRecord
    {
        private const int CODE_CHECKIN_DATA = 0x34;       // SaleTransaction.MakePacket: case 0x34
        private const int NAME1_SIZE = 54;                // size guessed (PLU name limit in Plu.cs)

        public int ScaleID;
        public int DepartmentID;
        public int ScaleLock;
        public int Port;
        public int ServiceType;
        public int Clerk;
        public int TailNumber;
        public byte[] EthernetIP;
        public int DataNumber;
        public byte[] bArrSaleDate;
        public byte[] bArrName1;
        public byte bTransactionType;
        public byte bScaleID;
        public byte bSerialNo;
        public int nStatusNegative;
        public int nStatusReturn;
        public int nStatusVoid;
        public int nStatusPrepack;
        public int nStatusLabel;
        public int nStatusOverride;
        public int nStatusAdd;
        public int nStatusNoVoid;
        public byte bPLUType;
        public byte bDept;
        public uint nPLU;
        public byte bGroup;
        public byte bClerk;
        public int nCode;
        public uint nWeight;
        public ushort nQty;
        public ushort nPCS;
        public uint nUnitPrice;
        public uint nVolume;
        public uint nDiscountVolume;
        public ushort nWeightUnit;
        public uint nTransactionCounter;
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

        public override int GetCode()
        {
            return CODE_CHECKIN_DATA;
        }
    }
}
