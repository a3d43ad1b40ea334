// Protocol characters, sizes, library kinds and frame kinds used by LibCl5k and LibCl5kServer.
namespace Zaldetor.Interpreter
{
    /// <summary>
    /// Single-byte protocol characters plus a buffer size of one. Casting each char literal to byte
    /// gives its ASCII code, since every character here is ASCII.
    /// </summary>
    internal static class Cl5kCONSTANT
    {
        public const int BUFSZ_SINGLE = 1;
        public const byte COMMA = (byte)',';
        public const byte HEXADECIMAL_F = (byte)'F';
        public const byte HEXADECIMAL_L = (byte)'L';
        public const byte COM_LCHAR_COLON = (byte)':';
        public const byte COM_LCHAR_E = (byte)'E';
        public const byte COM_LCHAR_I = (byte)'I';
        public const byte COM_LCHAR_QUESTION = (byte)'?';
        public const byte COM_LCHAR_R = (byte)'R';
        public const byte COM_LCHAR_W = (byte)'W';
        /// <summary>
        /// The lowercase letters are different bytes from their uppercase partners above ('i' is
        /// 0x69, 'I' is 0x49), so a comparison against one never matches the other.
        /// </summary>
        public const byte COM_LCHAR_i = (byte)'i';
        public const byte COM_LCHAR_r = (byte)'r';
    }

    internal enum CL5KTYPE
    {
        WP_VERIFY = 0,
        WP_LABEL = 1,
    }

    internal enum CL5KCOMMAND
    {
        DATA_CHECKIN_DATA = 0x34,
    }

    /// <summary>
    /// The members have no explicit values, so NONE is 0 and END is 6. Inserting or reordering a
    /// member shifts the value of every member after it.
    /// </summary>
    internal enum INTERKIND
    {
        NONE,
        READ,
        WRITE,
        INSERT,
        REQUEST,
        EXTENDINSERT,
        END,
    }

    internal static class ZALDETORLibEnums
    {
        public const int DEVICE_SCALE_ETHERNET = 1;
        public const int DEVICE_SCALE_SERIAL = 2;
    }
}
