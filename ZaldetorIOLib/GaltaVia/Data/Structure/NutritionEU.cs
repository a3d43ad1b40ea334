namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One EU nutrition record; the sub data carries the send step.
    /// </summary>
    public class NutritionEU : DataRecord
    {
        public uint nNo;
        public string strName;
        public string strServingSize;
        public string strServingPer;
        public ushort nType;
        public uint nServingUnit;
        public uint nServingSize;
        public uint nBaseSize;
        public uint[] arrValue;
        public NutritionEU()
        {
            arrValue = new uint[39];
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_NUTRITION_EU_DATA;
        }
    }
}
