namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The key pad of a version-2 key download (CL7200).
    /// </summary>
    public class KeyV2KeyData : IData
    {
        public SerializableKeyPadData.KeyPadData KeyData;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_EXTENDED_KEYBOARD_SETTING_DATA;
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
