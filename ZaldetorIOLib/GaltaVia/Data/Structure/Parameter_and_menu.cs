namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One scale parameter or menu key setting.
    /// </summary>
    public class Parameter_and_menu : IData
    {
        public uint nNo;
        public object obValue;
        public bool blRebootScale;

        private int m_nSubData;

        /// <summary>
        /// True when the value held for the parameter is text.
        /// </summary>
        public bool IsStringTypeParam(uint nKey)
        {
            return obValue is string;
        }

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_PARAMETER;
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
