namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// What every version of a sale transaction a scale pushes carries: the sender's header fields, the sale
    /// and its status flags. Its code is the check-in data type (SaleTransaction.MakePacket: case 0x34).
    /// </summary>
    public abstract class TransactionRecord : DataRecord
    {
        private const int CODE_CHECKIN_DATA = 0x34;

        public int ScaleID;
        public int DepartmentID;
        public int ScaleLock;
        public int Port;
        public int ServiceType;
        public int TailNumber;
        public byte[] EthernetIP;
        public byte bTransactionType;
        public byte bScaleID;
        public byte bPLUType;
        public byte bDept;
        public uint nPLU;
        public uint nWeight;
        public ushort nQty;
        public ushort nPCS;
        public uint nUnitPrice;
        public uint nVolume;
        public uint nDiscountVolume;
        public uint nTransactionCounter;
        public int nStatusNegative;
        public int nStatusReturn;
        public int nStatusVoid;
        public int nStatusPrepack;
        public int nStatusLabel;
        public int nStatusOverride;
        public int nStatusAdd;
        public int nStatusNoVoid;

        public override int GetCode()
        {
            return CODE_CHECKIN_DATA;
        }
    }
}
