using System.Collections.Generic;
using System.Linq;

namespace Cl5k
{
    /// <summary>
    /// Hardware key position of each key index of a key layout, for the classic key table (256 words: a page
    /// of 128 positions and its shifted page). The code fixes no table, so position = index + 1 (0 is no key).
    /// </summary>
    internal static class KeyHardMap
    {
        public static readonly ushort[] SELF100_KEY_HARDMAP = Sequential(100);
        public static readonly ushort[] CL5200_BENCH_KEY_HARDMAP = Sequential(54);
        public static readonly ushort[] BENCH_KEY_HARDMAP = Sequential(48);
        public static readonly ushort[] POLE_KEY_HARDMAP = Sequential(72);
        public static readonly ushort[] HANGING_KEY_HARDMAP = Sequential(72);
        public static readonly ushort[] DOUBLE_KEY_HARDMAP = Sequential(72 + 10);

        private static ushort[] Sequential(int nCount)
        {
            return Enumerable.Range(1, nCount).Select(i => (ushort)i).ToArray();
        }
    }

    /// <summary>
    /// Discount type and PLU type to the scale's discount code and back: code = PLU type in the high byte, discount type in the low byte.
    /// </summary>
    internal static class DiscountDefine
    {
        public class DiscTypeInfo
        {
            public int DiscType;
            public int PluType;
            public int CL5xCode;
        }

        public static readonly List<DiscTypeInfo> mapDiscTypeInfo =
            (from p in Enumerable.Range(1, 3)
             from d in Enumerable.Range(1, 15)
             select new DiscTypeInfo { DiscType = d, PluType = p, CL5xCode = (p << 8) | d }).ToList();
    }

    /// <summary>
    /// The scale type and key layout sent with a V2 key pad: the layout's type, and layout 0.
    /// </summary>
    internal static class KeyV2SendData
    {
        public static int GetScaleType(KeyPad.KeyPadLayout keypad)
        {
            return keypad == null ? 0 : keypad.Type;
        }

        public static byte GetKeyLayout(KeyPad.KeyPadLayout keypad)
        {
            return 0;
        }
    }

    internal static class Function
    {
        public static T[] MergeArrays<T>(T[] arrFirst, T[] arrSecond)
        {
            return (arrFirst ?? new T[0]).Concat(arrSecond ?? new T[0]).ToArray();
        }
    }
}
