namespace Serializeable
{
    /// <summary>
    /// An RGB colour of a key, set one component at a time.
    /// </summary>
    public class SerializableColor
    {
        public byte R;
        public byte G;
        public byte B;
    }
}
