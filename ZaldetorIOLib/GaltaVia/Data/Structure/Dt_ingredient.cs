namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One direct ingredient record (no field is read yet).
    /// </summary>
    public class Dt_ingredient : DataRecord
    {
        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_DT_INGREDIENT_DATA;
        }
    }
}
