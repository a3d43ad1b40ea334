namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One currency record (no field is read yet: Cl5k.Currency builds from a Depart).
    /// </summary>
    public class Currency : DataRecord
    {
        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_CURRENCY_DATA;
        }
    }
}
