namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One nutrition facts record; the sub data carries the send step.
    /// </summary>
    public class Nutrition : DataRecord
    {
        public uint nNo;
        public string strName;
        public string strServingSize;
        public string strServingPer;
        public ushort nType;
        public uint[] arrValue;
        public uint nServingUnit;
        public uint nServingSize;
        public uint nBaseSize;
        public Nutrition()
        {
            arrValue = new uint[20];
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_NUTRITION_DATA;
        }
    }
}
