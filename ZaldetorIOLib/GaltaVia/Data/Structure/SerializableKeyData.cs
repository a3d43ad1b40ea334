namespace SerializeableKeyPad
{
    /// <summary>
    /// One key of a version-2 key pad page: what the key does, how it looks, and the page it is on.
    /// </summary>
    public class SerializableKeyData
    {
        public SerializeablePageData Page;
        public byte KeyID;
        public byte KeyType;
        public int KeyValue;
        public byte FontSize;
        public byte KeySize;
        public byte FontColor;
        public byte BackGroundColor;
        public Serializeable.SerializableColor FontColorRGB;
        public Serializeable.SerializableColor BackGroundColorRGB;
        public string SpeedKeyName;
        public ushort ProductNo;

        public SerializableKeyData(byte nKeyID)
        {
            KeyID = nKeyID;
            FontColorRGB = new Serializeable.SerializableColor();
            BackGroundColorRGB = new Serializeable.SerializableColor();
        }
    }
}
