namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The network settings of a scale (address, port, name).
    /// </summary>
    public class ScaleConfig : DataRecord
    {
        public int nNo;
        public byte nIP1;
        public byte nIP2;
        public byte nIP3;
        public byte nIP4;
        public ushort nPort;
        public string strName;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_SCALE_CONFIG;
        }
    }
}
