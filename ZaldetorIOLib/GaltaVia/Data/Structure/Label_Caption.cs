namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One label caption record of the 5010 family.
    /// </summary>
    public class Label_Caption : DataRecord
    {
        public uint nNo;
        public string strName;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_LABEL_CAPTION_DATA;
        }
    }
}
