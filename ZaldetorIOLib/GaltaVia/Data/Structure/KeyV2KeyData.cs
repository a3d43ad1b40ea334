namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The key pad of a version-2 key download (CL7200).
    /// </summary>
    public class KeyV2KeyData : DataRecord
    {
        public SerializableKeyPadData.KeyPadData KeyData;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_EXTENDED_KEYBOARD_SETTING_DATA;
        }
    }
}
