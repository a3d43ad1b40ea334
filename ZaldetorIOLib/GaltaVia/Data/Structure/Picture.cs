namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One picture record (no field is read yet: Cl5k.Picture builds nothing).
    /// </summary>
    public class Picture : DataRecord
    {
        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_PICTURE_DATA;
        }
    }
}
