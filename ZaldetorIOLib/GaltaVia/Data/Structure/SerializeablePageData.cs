namespace SerializeableKeyPad
{
    /// <summary>
    /// One page of a version-2 key pad category and its keys.
    /// </summary>
    public class SerializeablePageData
    {
        public SerializableCategoryData Category;
        public SerializableKeyData[] KeyData;
        public string Name;
        public uint Code;
    }
}
