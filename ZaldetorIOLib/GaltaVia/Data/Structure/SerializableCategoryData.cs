namespace SerializeableKeyPad
{
    /// <summary>
    /// One category of a version-2 key pad: name, image and its pages.
    /// </summary>
    public class SerializableCategoryData
    {
        public uint Code;
        public string Name;
        public bool Use;
        public string ImageName;
        public int DepartmentNo;
        public KeyPad.KeyPadLayout Keypad;
        public SerializeablePageData[] PageData;
    }
}
