namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A sale transaction a scale pushes, record version 1 (data type 3).
    /// </summary>
    public class TransactionRecordV01 : DataRecord
    {
        private const int CODE_CHECKIN_DATA = 0x34;       // SaleTransaction.MakePacket: case 0x34

        public int TailNumber;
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
        public uint nCode;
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
        public ushort nStatus2;
        public ushort nCreditCustomerNo;
        public int ScaleID;
        public int DepartmentID;
        public int ScaleLock;
        public byte[] EthernetIP;
        public int Port;
        public int ServiceType;

        public override int GetCode()
        {
            return CODE_CHECKIN_DATA;
        }
    }
}
