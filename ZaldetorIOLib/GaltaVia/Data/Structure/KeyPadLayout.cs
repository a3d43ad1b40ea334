namespace KeyPad
{
    /// <summary>
    /// A version-2 key pad: its type (KeyParam.KEY_METRIC_*) and its categories, where category
    /// code N is at index N - 1.
    /// </summary>
    public class KeyPadLayout
    {
        public int Type;
        public SerializeableKeyPad.SerializableCategoryData[] CategoryData;
    }
}
