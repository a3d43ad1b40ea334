namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The image file name kept on the scale for one PLU of one department.
    /// </summary>
    public class Plu_ImageName : DataRecord
    {
        public uint nPLU;
        public string strPictureFile;
        public ushort nDepart;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_PLU_IMAGE_NAME_DATA;
        }
    }
}
