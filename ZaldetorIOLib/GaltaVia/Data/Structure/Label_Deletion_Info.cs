namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// Which label form to delete on the scale, or all of them.
    /// </summary>
    public class Label_Deletion_Info : DataRecord
    {
        public int nNo;
        public bool blAllDelete;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_LABEL_DELETION;
        }
    }
}
