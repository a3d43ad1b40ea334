/*
 * Gives each PLU field a fixed integer code as compile-time constants, so code that reads or
 * writes PLU fields can name a field instead of its bare number. The constants are listed
 * alphabetically, not by value, and the values run unevenly from 1 to 126. Each value appears only
 * once. Keep new codes distinct from every existing one, because two fields sharing a code could
 * no longer be told apart.
 */
namespace GaltaVia
{
    /// <summary>
    /// PLU field codes as Cl5k.Plu's parser writes them (GaltaVia.Plu.X), the values of Cl5k.PLUField.
    /// </summary>
    internal static class Plu
    {
        /// <summary>
        /// The two barcode codes sit next to each other at 85 and 86, while BARCODEEX is far away
        /// at 49. The order of this list says nothing about numeric order, so search by value
        /// before adding a code.
        /// </summary>
        public const int BARCODE1 = 85;
        public const int BARCODE2 = 86;
        public const int BARCODEEX = 49;
        public const int BONUS = 50;
        public const int COOKDATE = 22;
        public const int COUPLEPLUDEPT = 64;
        public const int COUPLEPLUNO = 68;
        public const int DEPARTMENT = 1;
        /// <summary>
        /// DIRECTINGREDIENT (99) and its length code DIRECTINGREDIENT_LEN (98) are separate codes,
        /// and the length code comes first numerically.
        /// </summary>
        public const int DIRECTINGREDIENT = 99;
        public const int DIRECTINGREDIENT_LEN = 98;
        public const int FIXEDWEIGHT = 100;
        public const int GROUPNO = 9;
        public const int GTIN = 122;
        public const int GTINTYPE = 121;
        public const int INGREDIENT = 25;
        public const int ITEMCODE = 11;
        public const int LABEL1 = 80;
        public const int LABEL2 = 81;
        public const int LINKEDPLUCOUNET = 60;
        public const int LINKEDPLUDEPT1 = 61;
        public const int LINKEDPLUDEPT2 = 62;
        public const int LINKEDPLUNO1 = 65;
        public const int LINKEDPLUNO2 = 66;
        public const int LOTNO = 125;
        public const int MSG = 90;
        /// <summary>
        /// The eight name codes are not contiguous: 10, 30 and 31, then 92 to 96. Computing NAME1
        /// plus an offset would land on unrelated fields.
        /// </summary>
        public const int NAME1 = 10;
        public const int NAME2 = 30;
        public const int NAME3 = 31;
        public const int NAME4 = 92;
        public const int NAME5 = 93;
        public const int NAME6 = 94;
        public const int NAME7 = 95;
        public const int NAME8 = 96;
        /// <summary>
        /// Unlike the names, the font size codes run contiguously from 39 to 46. So NAMEFONTSIZE1 +
        /// (n - 1) is the code for name n; for example, n = 3 gives 41, which is NAMEFONTSIZE3.
        /// </summary>
        public const int NAMEFONTSIZE1 = 39;
        public const int NAMEFONTSIZE2 = 40;
        public const int NAMEFONTSIZE3 = 41;
        public const int NAMEFONTSIZE4 = 42;
        public const int NAMEFONTSIZE5 = 43;
        public const int NAMEFONTSIZE6 = 44;
        public const int NAMEFONTSIZE7 = 45;
        public const int NAMEFONTSIZE8 = 46;
        public const int NETWEIGHTDECIMAL = 123;
        public const int NUTRIFACT = 70;
        public const int ORIGIN = 55;
        public const int PACKDATE = 18;
        public const int PACKEDDATEFLAG = 78;
        public const int PACKEDTIMEFLAG = 79;
        public const int PACKTIME = 19;
        public const int PERTARE = 24;
        public const int PICTURE = 36;
        public const int PICTUREFILE = 101;
        public const int PIECE = 14;
        public const int PLUTYPE = 4;
        public const int PREFIX = 3;
        public const int PRODUCEDATE = 20;
        public const int QTSYMBOL = 15;
        public const int REFPLUDEPT = 71;
        public const int REFPLUNO = 69;
        public const int SELLBYDATEFLAG = 76;
        public const int SELLBYTIMEFLAG = 77;
        public const int SELLDATE = 16;
        public const int SELLTIME = 17;
        public const int SERIAL_NUMBER = 126;
        public const int SPECIALINFO = 26;
        public const int SPECIALPRICE = 91;
        public const int TARE = 13;
        public const int TARELIMIT = 23;
        public const int TARENO = 12;
        public const int TAXNO = 8;
        public const int TRACE = 35;
        public const int TRACE_ITEM_FLAG = 51;
        public const int UNITCONTAINED = 124;
        public const int UNITPRICE = 6;
        public const int WEIGHTUNIT = 5;
    }
}
