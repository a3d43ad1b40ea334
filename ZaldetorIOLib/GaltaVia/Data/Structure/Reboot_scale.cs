namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// Asks a scale to reboot.
    /// </summary>
    public class Reboot_scale : DataRecord
    {
        public int nNo;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_SCALE_REBOOTING;
        }
    }
}
