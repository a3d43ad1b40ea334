namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One traceability record (born, bred, slaughter and cutting places).
    /// </summary>
    public class Traceability : DataRecord
    {
        public uint nNo;
        public string strName;
        public uint nBornNation;
        public uint nBredNation;
        public uint nSlaughtHouse;
        public uint nCuttingHall;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_TRACEABILITY_DATA;
        }
    }
}
