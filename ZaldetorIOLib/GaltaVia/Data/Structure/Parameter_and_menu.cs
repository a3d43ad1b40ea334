namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One scale parameter or menu key setting.
    /// </summary>
    public class Parameter_and_menu : DataRecord
    {
        public uint nNo;
        public object obValue;
        public bool blRebootScale;
        /// <summary>
        /// True when the value held for the parameter is text.
        /// </summary>
        public bool IsStringTypeParam(uint nKey)
        {
            return obValue is string;
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_PARAMETER;
        }
    }
}
