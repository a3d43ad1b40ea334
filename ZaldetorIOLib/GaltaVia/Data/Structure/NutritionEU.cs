namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One EU nutrition record; the sub data carries the send step.
    /// </summary>
    public class NutritionEU : IData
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

        private int m_nSubData;

        public NutritionEU()
        {
            arrValue = new uint[39];
        }

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_NUTRITION_EU_DATA;
        }

        public int GetSubData()
        {
            return m_nSubData;
        }

        public void SetSubData(int nSubData)
        {
            m_nSubData = nSubData;
        }
    }
}
