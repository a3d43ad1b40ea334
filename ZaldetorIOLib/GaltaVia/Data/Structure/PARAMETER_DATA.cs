namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// How one scale parameter is stored: bBitFlag 4 or 8 marks a packed bit field ending at
    /// bStartBit and bCountBit wide.
    /// </summary>
    public struct PARAMETER_DATA
    {
        public byte bBitFlag;
        public byte bStartBit;
        public byte bCountBit;
    }
}
