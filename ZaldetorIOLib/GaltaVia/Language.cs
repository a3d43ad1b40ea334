/*
 * Builds, once per process, the static lookup data of Language: a list of Binder entries pairing a
 * numeric Code with a Name, the five-value list lstToneForVN, and three lists of BinderUCToCP rows
 * stored in lstUCToCPForVN, lstUCToCPForKZ and lstUCToCPForAM. Each row pairs a UCode value with a
 * CpCode value, both made by GetArrayByParam from two numbers. The three row lists start with an
 * identity run from (0, 0) upward and then diverge, so the same UCode can yield a different CpCode
 * depending on which list is searched. Each list is filled in a local variable and only then
 * stored in its field.
 */
using System.Collections.Generic;

namespace GaltaVia
{
    public partial class Language
    {
        /// <summary>
        /// Static constructor. The runtime runs it once, before the first access to a static member
        /// of Language or the first instance is created, so the five fields it sets are in place
        /// before other members of the class read them. The steps run top to bottom with no
        /// branches or loops, and every argument is a literal or a named constant, so the tables
        /// come out the same on every run. If any call in here throws, the runtime reports a
        /// TypeInitializationException and the class stays unusable for the rest of the process.
        /// </summary>
        static Language()
        {
            // Collects the Binder entries before they are published through lstBuffer. Entries are
            // appended in source order, so list position follows line order: CP_DEFAULT sits at
            // index 0 and CP_LTU at index 21, 22 entries in all. Code values repeat, but every
            // Name is different, so Name is the only field that picks out exactly one entry.
            List<Binder> binderBuffer = new List<Binder>();

            // The first two entries carry the small Codes 1 and 2; every other entry has 874 or
            // more. The list is not sorted by Code: it rises from 874 to 1258 up to CP_VNM, then
            // CP_KAZ drops back to 1251, CP_UTF8 jumps to 65001 and the last four fall back into
            // the 1251 to 1257 range, so a search by Code has to scan the list rather than bisect
            // it.
            binderBuffer.Add(new Binder { Code = 1, Name = "CP_DEFAULT" });
            binderBuffer.Add(new Binder { Code = 2, Name = "CP_LOCAL" });
            // The entries from CP_THA through CP_VNM form a strictly rising run of Codes, 874,
            // 932, 936, 949, 950 and then 1250 through 1258 with no gaps, one Name per value. All
            // repeated Codes come after this run.
            binderBuffer.Add(new Binder { Code = 874, Name = "CP_THA" });
            binderBuffer.Add(new Binder { Code = 932, Name = "CP_JPN" });
            binderBuffer.Add(new Binder { Code = 936, Name = "CP_CHN" });
            binderBuffer.Add(new Binder { Code = 949, Name = "CP_KOR" });
            binderBuffer.Add(new Binder { Code = 950, Name = "CP_TWN" });
            binderBuffer.Add(new Binder { Code = 1250, Name = "CP_CEU" });
            // CP_CYR at index 8 is the first of three entries with Code 1251; CP_KAZ and CP_UKR
            // below repeat it. A search that returns the first entry with a matching Code
            // therefore yields CP_CYR for 1251 and never reaches the other two, whereas a search
            // by Name reaches each of the three.
            binderBuffer.Add(new Binder { Code = 1251, Name = "CP_CYR" });
            // CP_WEU at index 9 holds 1252, which CP_ARM repeats at index 19, so going from Code
            // 1252 back to a Name is ambiguous in the same way as 1251: a first-match search gives
            // CP_WEU.
            binderBuffer.Add(new Binder { Code = 1252, Name = "CP_WEU" });
            binderBuffer.Add(new Binder { Code = 1253, Name = "CP_GRC" });
            binderBuffer.Add(new Binder { Code = 1254, Name = "CP_TUR" });
            binderBuffer.Add(new Binder { Code = 1255, Name = "CP_HBR" });
            // CP_ARB at index 13 holds 1256, later repeated by CP_IRN, and CP_BLT at index 14
            // holds 1257, later repeated by CP_LTU. In each pair the entry written first here
            // comes first in the list.
            binderBuffer.Add(new Binder { Code = 1256, Name = "CP_ARB" });
            binderBuffer.Add(new Binder { Code = 1257, Name = "CP_BLT" });
            // CP_VNM at index 15 closes the rising run with 1258, the highest Code below 65001. It
            // is the only entry with that Code, so both a Code search and a Name search land on
            // it.
            binderBuffer.Add(new Binder { Code = 1258, Name = "CP_VNM" });
            // CP_KAZ at index 16 reuses 1251 rather than carrying a Code of its own, so Code alone
            // cannot tell it apart from CP_CYR and CP_UKR; only its Name and its position separate
            // it.
            binderBuffer.Add(new Binder { Code = 1251, Name = "CP_KAZ" });
            // CP_UTF8 at index 17 carries the largest Code, 65001, and is the only entry whose
            // Code lies outside the range 1 to 1258.
            binderBuffer.Add(new Binder { Code = 65001, Name = "CP_UTF8" });
            // CP_UKR at index 18 is the third and last entry with Code 1251.
            binderBuffer.Add(new Binder { Code = 1251, Name = "CP_UKR" });
            // CP_ARM at index 19 shares 1252 with CP_WEU at index 9.
            binderBuffer.Add(new Binder { Code = 1252, Name = "CP_ARM" });
            // CP_IRN at index 20 shares 1256 with CP_ARB at index 13.
            binderBuffer.Add(new Binder { Code = 1256, Name = "CP_IRN" });
            // CP_LTU at index 21 closes the list and shares 1257 with CP_BLT at index 14. Of the
            // 22 entries only 17 distinct Codes remain: 1, 2, the five from 874 to 950, the nine
            // from 1250 to 1258, and 65001.
            binderBuffer.Add(new Binder { Code = 1257, Name = "CP_LTU" });

            // Publishes the finished list. The field refers to this same List object, not a copy,
            // and the local variable is not touched again, so from here on the list is reached
            // only through lstBuffer. Assigning after all 22 Add calls means the field never
            // refers to a partly filled list.
            lstBuffer = binderBuffer;

            // Builds the list stored in lstToneForVN. The same five numbers, 204, 210, 222, 236
            // and 242, reappear in lstUCToCPForVN below as the second number of every CpCode built
            // from two nonzero numbers, and as the lone CpCode of the five closing rows of that
            // table whose UCode starts with 3. Neither of the other two tables uses a two-number
            // CpCode.
            List<byte> toneForVN = new List<byte>();
            // Each value is cast to byte explicitly; all five lie between 0 and 255, so the casts
            // keep the numbers unchanged. They are added in ascending order, so index 0 holds 204
            // and index 4 holds 242.
            toneForVN.Add((byte)204);
            toneForVN.Add((byte)210);
            toneForVN.Add((byte)222);
            toneForVN.Add((byte)236);
            toneForVN.Add((byte)242);
            // Stored by reference in the same way as lstBuffer; nothing later in this constructor
            // changes the list.
            lstToneForVN = toneForVN;

            // Collects the rows of lstUCToCPForVN, which fall into five runs: identity rows for 0
            // to 127, a mapped run producing single bytes between 128 and 159, identity rows for
            // 160 to 191, the marked region from 192 upward whose CpCode is often a pair of
            // numbers, and five closing rows whose UCode starts with 3. Rows stay in source order;
            // nothing here sorts or indexes them.
            List<BinderUCToCP> uniCodeComBuffer = new List<BinderUCToCP>();

            // Start of the identity run: UCode and CpCode come from the same two arguments, (0,
            // n), so looking up any row of this run gives back its own input. The run covers n
            // from 0 to 127.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 0), CpCode = GetArrayByParam(0, 0) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 1), CpCode = GetArrayByParam(0, 1) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 2), CpCode = GetArrayByParam(0, 2) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 3), CpCode = GetArrayByParam(0, 3) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 4), CpCode = GetArrayByParam(0, 4) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 5), CpCode = GetArrayByParam(0, 5) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 6), CpCode = GetArrayByParam(0, 6) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 7), CpCode = GetArrayByParam(0, 7) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 8), CpCode = GetArrayByParam(0, 8) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 9), CpCode = GetArrayByParam(0, 9) });
            // From here the named constants GREEK through LITHUANIA stand in the second position.
            // Each row passes the same constant to both calls, so it is an identity row whatever
            // value the constant holds; these twelve rows sit between the literal 9 above and the
            // literal 22 below.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, GREEK), CpCode = GetArrayByParam(0, GREEK) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, TURKISH), CpCode = GetArrayByParam(0, TURKISH) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, HEBREW), CpCode = GetArrayByParam(0, HEBREW) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, ARABIC), CpCode = GetArrayByParam(0, ARABIC) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, BALTIC), CpCode = GetArrayByParam(0, BALTIC) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, VIETNAMESE), CpCode = GetArrayByParam(0, VIETNAMESE) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, KAZAKHSTAN), CpCode = GetArrayByParam(0, KAZAKHSTAN) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, GEORGIA), CpCode = GetArrayByParam(0, GEORGIA) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, UKRAINE), CpCode = GetArrayByParam(0, UKRAINE) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, ARMENIA), CpCode = GetArrayByParam(0, ARMENIA) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, IRAN), CpCode = GetArrayByParam(0, IRAN) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, LITHUANIA), CpCode = GetArrayByParam(0, LITHUANIA) });
            // Literal numbers resume at 22 and rise by one per row up to 127, all identity rows.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 22), CpCode = GetArrayByParam(0, 22) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 23), CpCode = GetArrayByParam(0, 23) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 24), CpCode = GetArrayByParam(0, 24) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 25), CpCode = GetArrayByParam(0, 25) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 26), CpCode = GetArrayByParam(0, 26) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 27), CpCode = GetArrayByParam(0, 27) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 28), CpCode = GetArrayByParam(0, 28) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 29), CpCode = GetArrayByParam(0, 29) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 30), CpCode = GetArrayByParam(0, 30) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 31), CpCode = GetArrayByParam(0, 31) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 32), CpCode = GetArrayByParam(0, 32) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 33), CpCode = GetArrayByParam(0, 33) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 34), CpCode = GetArrayByParam(0, 34) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 35), CpCode = GetArrayByParam(0, 35) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 36), CpCode = GetArrayByParam(0, 36) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 37), CpCode = GetArrayByParam(0, 37) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 38), CpCode = GetArrayByParam(0, 38) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 39), CpCode = GetArrayByParam(0, 39) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 40), CpCode = GetArrayByParam(0, 40) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 41), CpCode = GetArrayByParam(0, 41) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 42), CpCode = GetArrayByParam(0, 42) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 43), CpCode = GetArrayByParam(0, 43) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 44), CpCode = GetArrayByParam(0, 44) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 45), CpCode = GetArrayByParam(0, 45) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 46), CpCode = GetArrayByParam(0, 46) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 47), CpCode = GetArrayByParam(0, 47) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 48), CpCode = GetArrayByParam(0, 48) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 49), CpCode = GetArrayByParam(0, 49) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 50), CpCode = GetArrayByParam(0, 50) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 51), CpCode = GetArrayByParam(0, 51) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 52), CpCode = GetArrayByParam(0, 52) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 53), CpCode = GetArrayByParam(0, 53) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 54), CpCode = GetArrayByParam(0, 54) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 55), CpCode = GetArrayByParam(0, 55) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 56), CpCode = GetArrayByParam(0, 56) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 57), CpCode = GetArrayByParam(0, 57) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 58), CpCode = GetArrayByParam(0, 58) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 59), CpCode = GetArrayByParam(0, 59) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 60), CpCode = GetArrayByParam(0, 60) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 61), CpCode = GetArrayByParam(0, 61) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 62), CpCode = GetArrayByParam(0, 62) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 63), CpCode = GetArrayByParam(0, 63) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 64), CpCode = GetArrayByParam(0, 64) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 65), CpCode = GetArrayByParam(0, 65) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 66), CpCode = GetArrayByParam(0, 66) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 67), CpCode = GetArrayByParam(0, 67) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 68), CpCode = GetArrayByParam(0, 68) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 69), CpCode = GetArrayByParam(0, 69) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 70), CpCode = GetArrayByParam(0, 70) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 71), CpCode = GetArrayByParam(0, 71) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 72), CpCode = GetArrayByParam(0, 72) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 73), CpCode = GetArrayByParam(0, 73) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 74), CpCode = GetArrayByParam(0, 74) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 75), CpCode = GetArrayByParam(0, 75) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 76), CpCode = GetArrayByParam(0, 76) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 77), CpCode = GetArrayByParam(0, 77) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 78), CpCode = GetArrayByParam(0, 78) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 79), CpCode = GetArrayByParam(0, 79) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 80), CpCode = GetArrayByParam(0, 80) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 81), CpCode = GetArrayByParam(0, 81) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 82), CpCode = GetArrayByParam(0, 82) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 83), CpCode = GetArrayByParam(0, 83) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 84), CpCode = GetArrayByParam(0, 84) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 85), CpCode = GetArrayByParam(0, 85) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 86), CpCode = GetArrayByParam(0, 86) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 87), CpCode = GetArrayByParam(0, 87) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 88), CpCode = GetArrayByParam(0, 88) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 89), CpCode = GetArrayByParam(0, 89) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 90), CpCode = GetArrayByParam(0, 90) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 91), CpCode = GetArrayByParam(0, 91) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 92), CpCode = GetArrayByParam(0, 92) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 93), CpCode = GetArrayByParam(0, 93) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 94), CpCode = GetArrayByParam(0, 94) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 95), CpCode = GetArrayByParam(0, 95) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 96), CpCode = GetArrayByParam(0, 96) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 97), CpCode = GetArrayByParam(0, 97) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 98), CpCode = GetArrayByParam(0, 98) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 99), CpCode = GetArrayByParam(0, 99) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 100), CpCode = GetArrayByParam(0, 100) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 101), CpCode = GetArrayByParam(0, 101) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 102), CpCode = GetArrayByParam(0, 102) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 103), CpCode = GetArrayByParam(0, 103) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 104), CpCode = GetArrayByParam(0, 104) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 105), CpCode = GetArrayByParam(0, 105) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 106), CpCode = GetArrayByParam(0, 106) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 107), CpCode = GetArrayByParam(0, 107) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 108), CpCode = GetArrayByParam(0, 108) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 109), CpCode = GetArrayByParam(0, 109) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 110), CpCode = GetArrayByParam(0, 110) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 111), CpCode = GetArrayByParam(0, 111) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 112), CpCode = GetArrayByParam(0, 112) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 113), CpCode = GetArrayByParam(0, 113) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 114), CpCode = GetArrayByParam(0, 114) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 115), CpCode = GetArrayByParam(0, 115) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 116), CpCode = GetArrayByParam(0, 116) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 117), CpCode = GetArrayByParam(0, 117) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 118), CpCode = GetArrayByParam(0, 118) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 119), CpCode = GetArrayByParam(0, 119) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 120), CpCode = GetArrayByParam(0, 120) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 121), CpCode = GetArrayByParam(0, 121) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 122), CpCode = GetArrayByParam(0, 122) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 123), CpCode = GetArrayByParam(0, 123) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 124), CpCode = GetArrayByParam(0, 124) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 125), CpCode = GetArrayByParam(0, 125) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 126), CpCode = GetArrayByParam(0, 126) });
            // Last identity row of the first run. The ten literals 0 to 9, the twelve constant
            // rows and the 106 literals 22 to 127 make 128 rows before the mapped run begins.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 127), CpCode = GetArrayByParam(0, 127) });

            // Mapped run: up to the next blank line, each CpCode is (0, b) with b between 128 and
            // 159, rising row by row, while the UCode starts with 32, 1, 2 or 33. As a worked
            // case, (32, 172) gives 128 here, 136 in lstUCToCPForKZ and 128 in lstUCToCPForAM, so
            // the result depends on which table is searched.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 172), CpCode = GetArrayByParam(0, 128) });
            // (32, 26) gives 130 here and in lstUCToCPForKZ, but 171 in lstUCToCPForAM. Byte 129
            // has no row in this table: the outputs jump from 128 to 130.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 26), CpCode = GetArrayByParam(0, 130) });
            // Rows whose UCode starts with 1 or 2 are interleaved with the rows starting with 32;
            // the run is ordered by output byte, not by UCode, so the first numbers of the inputs
            // jump back and forth.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 146), CpCode = GetArrayByParam(0, 131) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 30), CpCode = GetArrayByParam(0, 132) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 38), CpCode = GetArrayByParam(0, 133) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 32), CpCode = GetArrayByParam(0, 134) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 33), CpCode = GetArrayByParam(0, 135) });
            // (2, 198) gives 136 here and in lstUCToCPForAM, while lstUCToCPForKZ produces 136
            // from (32, 172) instead; one output byte can come from different inputs in different
            // tables.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(2, 198), CpCode = GetArrayByParam(0, 136) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 48), CpCode = GetArrayByParam(0, 137) });
            // After 137 the run skips 138 and continues with 139; this table has no row producing
            // 138, although lstUCToCPForKZ fills it from (4, 9) and lstUCToCPForAM from (1, 96).
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 57), CpCode = GetArrayByParam(0, 139) });
            // (1, 82) gives 140, and the run then skips to 145. Byte 144 is supplied near the end
            // of this table by (33, 3), while 141, 142 and 143 stay without a row in
            // lstUCToCPForVN.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 82), CpCode = GetArrayByParam(0, 140) });
            // Bytes 145 to 151 come from (32, 24), (32, 25), (32, 28), (32, 29), (32, 34) and the
            // two constant-based rows below. These rows, like those for 132 to 135, 137, 139, 153
            // and 155, appear with the same UCode and the same output in all three tables, forming
            // a shared core of the 128 to 159 range.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 24), CpCode = GetArrayByParam(0, 145) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 25), CpCode = GetArrayByParam(0, 146) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 28), CpCode = GetArrayByParam(0, 147) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 29), CpCode = GetArrayByParam(0, 148) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 34), CpCode = GetArrayByParam(0, 149) });
            // ARMENIA and IRAN are used here as the second number after 32; whatever their values,
            // these two rows give 150 and 151, and the other two tables give the same outputs for
            // the same inputs.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, ARMENIA), CpCode = GetArrayByParam(0, 150) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, IRAN), CpCode = GetArrayByParam(0, 151) });
            // (2, 220) fills 152; lstUCToCPForAM produces 152 from the same input, and
            // lstUCToCPForKZ has no row for 152 at all.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(2, 220), CpCode = GetArrayByParam(0, 152) });
            // (33, 34) is the only input in this run that starts with 33 and gives 153, identical
            // in all three tables. The run then skips 154.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(33, 34), CpCode = GetArrayByParam(0, 153) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 58), CpCode = GetArrayByParam(0, 155) });
            // (1, 83) gives 156, as in lstUCToCPForAM; 157 and 158 get no row here.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 83), CpCode = GetArrayByParam(0, 156) });
            // (1, 120) closes the run at 159. The run holds 23 rows for the 32 bytes from 128 to
            // 159; the nine without a row are 129, 138, 141 to 144, 154, 157 and 158, and of these
            // only 144 is supplied later in this table.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 120), CpCode = GetArrayByParam(0, 159) });

            // Second identity run: (0, n) maps to itself for every n from 160 to 191, 32 rows with
            // no gaps. lstUCToCPForKZ keeps only 15 of these bytes unchanged, and lstUCToCPForAM
            // has no identity row above 126.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 160), CpCode = GetArrayByParam(0, 160) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 161), CpCode = GetArrayByParam(0, 161) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 162), CpCode = GetArrayByParam(0, 162) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 163), CpCode = GetArrayByParam(0, 163) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 164), CpCode = GetArrayByParam(0, 164) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 165), CpCode = GetArrayByParam(0, 165) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 166), CpCode = GetArrayByParam(0, 166) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 167), CpCode = GetArrayByParam(0, 167) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 168), CpCode = GetArrayByParam(0, 168) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 169), CpCode = GetArrayByParam(0, 169) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 170), CpCode = GetArrayByParam(0, 170) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 171), CpCode = GetArrayByParam(0, 171) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 172), CpCode = GetArrayByParam(0, 172) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 173), CpCode = GetArrayByParam(0, 173) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 174), CpCode = GetArrayByParam(0, 174) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 175), CpCode = GetArrayByParam(0, 175) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 176), CpCode = GetArrayByParam(0, 176) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 177), CpCode = GetArrayByParam(0, 177) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 178), CpCode = GetArrayByParam(0, 178) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 179), CpCode = GetArrayByParam(0, 179) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 180), CpCode = GetArrayByParam(0, 180) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 181), CpCode = GetArrayByParam(0, 181) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 182), CpCode = GetArrayByParam(0, 182) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 183), CpCode = GetArrayByParam(0, 183) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 184), CpCode = GetArrayByParam(0, 184) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 185), CpCode = GetArrayByParam(0, 185) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 186), CpCode = GetArrayByParam(0, 186) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 187), CpCode = GetArrayByParam(0, 187) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 188), CpCode = GetArrayByParam(0, 188) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 189), CpCode = GetArrayByParam(0, 189) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 190), CpCode = GetArrayByParam(0, 190) });
            // Last row of the second identity run, n = 191; from the next row on, an input (0, n)
            // does not always map to itself.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 191), CpCode = GetArrayByParam(0, 191) });

            #region Vietnamese Accent UCode to CP
            // First row whose CpCode has two nonzero numbers: (0, 192) becomes the pair (65, 204).
            // The second number is one of the five lstToneForVN values and the first is a byte
            // with its own identity row earlier, here 65, so the output is a base byte followed by
            // a tone byte. The next row, (0, 193), uses the same base with 236.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 192), CpCode = GetArrayByParam(65, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 193), CpCode = GetArrayByParam(65, 236) });
            // Some rows in this region stay identity rows: (0, 194) here, and likewise 202, 212,
            // 226, 234 and 244 further down. These kept bytes reappear as first numbers of pairs
            // in the rows starting with 30, for example (194, 236) from (30, 164).
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 194), CpCode = GetArrayByParam(0, 194) });
            // (0, 195) maps to (65, 222), so input 195 no longer yields itself; the single output
            // byte 195 comes instead from (1, 2) further below. From here on inputs and outputs no
            // longer line up, and each row must be read on both sides.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 195), CpCode = GetArrayByParam(65, 222) });
            // The inputs in this region are not contiguous: 196 to 199 are skipped, as are 203 and
            // 206 to 209, among others. An input with no row here has no entry in this table.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 200), CpCode = GetArrayByParam(69, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 201), CpCode = GetArrayByParam(69, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 202), CpCode = GetArrayByParam(0, 202) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 204), CpCode = GetArrayByParam(73, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 205), CpCode = GetArrayByParam(73, 236) });
            // The rows for base 79 follow the same pattern as those for base 65 above: pairs with
            // 204 and 236, an identity row for 212, and a 222 pair for 213.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 210), CpCode = GetArrayByParam(79, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 211), CpCode = GetArrayByParam(79, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 212), CpCode = GetArrayByParam(0, 212) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 213), CpCode = GetArrayByParam(79, 222) });
            // Bases 85 and 89 get fewer rows here: 217 and 218 map to the 204 and 236 pairs of 85,
            // and 221 maps only to (89, 236). Their remaining tone pairs come from the rows
            // starting with 1 and 30 below.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 217), CpCode = GetArrayByParam(85, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 218), CpCode = GetArrayByParam(85, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 221), CpCode = GetArrayByParam(89, 236) });
            // From 224 upward the layout of 192 to 221 repeats 32 higher: every row has a
            // counterpart whose input is 32 larger and whose base or kept byte is also 32 larger,
            // so 65, 69, 73, 79, 85 and 89 become 97, 101, 105, 111, 117 and 121. For example (0,
            // 192) → (65, 204) pairs with (0, 224) → (97, 204).
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 224), CpCode = GetArrayByParam(97, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 225), CpCode = GetArrayByParam(97, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 226), CpCode = GetArrayByParam(0, 226) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 227), CpCode = GetArrayByParam(97, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 232), CpCode = GetArrayByParam(101, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 233), CpCode = GetArrayByParam(101, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 234), CpCode = GetArrayByParam(0, 234) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 236), CpCode = GetArrayByParam(105, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 237), CpCode = GetArrayByParam(105, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 242), CpCode = GetArrayByParam(111, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 243), CpCode = GetArrayByParam(111, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 244), CpCode = GetArrayByParam(0, 244) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 245), CpCode = GetArrayByParam(111, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 249), CpCode = GetArrayByParam(117, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 250), CpCode = GetArrayByParam(117, 236) });
            // (0, 253) maps to (121, 236), mirroring (0, 221) → (89, 236); it is the last row in
            // this table whose input starts with 0.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 253), CpCode = GetArrayByParam(121, 236) });
            // Rows whose input starts with 1 map to a single byte: (1, 2) to 195 and (1, 3) to
            // 227. Those bytes then serve as bases of pairs in the rows starting with 30, such as
            // (195, 236), so a pair's base is not always a byte with its own identity row.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 2), CpCode = GetArrayByParam(0, 195) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 3), CpCode = GetArrayByParam(0, 227) });
            // KAZAKHSTAN and GEORGIA serve as plain second numbers after 1 here, giving the single
            // bytes 208 and 240; no other row in this table produces 208 or 240.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, KAZAKHSTAN), CpCode = GetArrayByParam(0, 208) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, GEORGIA), CpCode = GetArrayByParam(0, 240) });
            // (1, 40) and (1, 41) give the 222 pairs for bases 73 and 105, and (1, 104) and (1,
            // 105) those for 85 and 117; they fill the 222 slot that the rows starting with 0
            // leave open for these four bases.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 40), CpCode = GetArrayByParam(73, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 41), CpCode = GetArrayByParam(105, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 104), CpCode = GetArrayByParam(85, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 105), CpCode = GetArrayByParam(117, 222) });
            // (1, 160), (1, 161), (1, 175) and (1, 176) map to the single bytes 213, 245, 221 and
            // 253. Each of these four bytes is then used as a pair base in the rows starting with
            // 30, just as 195 and 227 are.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 160), CpCode = GetArrayByParam(0, 213) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 161), CpCode = GetArrayByParam(0, 245) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 175), CpCode = GetArrayByParam(0, 221) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 176), CpCode = GetArrayByParam(0, 253) });
            // Rows whose input starts with 30 run from (30, 160) to (30, 249) with no gaps, 90
            // rows. Even second numbers use a base and the following odd one the base 32 above it,
            // so (30, 160) → (65, 242) is followed by (30, 161) → (97, 242). Every output here is
            // a pair ending in one of the lstToneForVN values.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 160), CpCode = GetArrayByParam(65, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 161), CpCode = GetArrayByParam(97, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 162), CpCode = GetArrayByParam(65, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 163), CpCode = GetArrayByParam(97, 210) });
            // (30, 164) to (30, 173) cover bases 194 and 226, the bytes kept as identity rows
            // earlier in this region, with all five tones in the order 236, 204, 210, 222, 242,
            // ten rows in all.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 164), CpCode = GetArrayByParam(194, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 165), CpCode = GetArrayByParam(226, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 166), CpCode = GetArrayByParam(194, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 167), CpCode = GetArrayByParam(226, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 168), CpCode = GetArrayByParam(194, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 169), CpCode = GetArrayByParam(226, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 170), CpCode = GetArrayByParam(194, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 171), CpCode = GetArrayByParam(226, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 172), CpCode = GetArrayByParam(194, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 173), CpCode = GetArrayByParam(226, 242) });
            // (30, 174) to (30, 183) repeat the same five-tone order for bases 195 and 227, the
            // single-byte outputs of (1, 2) and (1, 3).
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 174), CpCode = GetArrayByParam(195, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 175), CpCode = GetArrayByParam(227, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 176), CpCode = GetArrayByParam(195, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 177), CpCode = GetArrayByParam(227, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 178), CpCode = GetArrayByParam(195, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 179), CpCode = GetArrayByParam(227, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 180), CpCode = GetArrayByParam(195, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 181), CpCode = GetArrayByParam(227, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 182), CpCode = GetArrayByParam(195, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 183), CpCode = GetArrayByParam(227, 242) });
            // (30, 184) to (30, 189) give bases 69 and 101 only their 242, 210 and 222 pairs;
            // their 204 and 236 pairs come from (0, 200), (0, 201), (0, 232) and (0, 233) above.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 184), CpCode = GetArrayByParam(69, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 185), CpCode = GetArrayByParam(101, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 186), CpCode = GetArrayByParam(69, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 187), CpCode = GetArrayByParam(101, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 188), CpCode = GetArrayByParam(69, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 189), CpCode = GetArrayByParam(101, 222) });
            // (30, 190) to (30, 199) give all five tone pairs to bases 202 and 234, in the order
            // 236, 204, 210, 222, 242.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 190), CpCode = GetArrayByParam(202, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 191), CpCode = GetArrayByParam(234, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 192), CpCode = GetArrayByParam(202, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 193), CpCode = GetArrayByParam(234, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 194), CpCode = GetArrayByParam(202, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 195), CpCode = GetArrayByParam(234, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 196), CpCode = GetArrayByParam(202, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 197), CpCode = GetArrayByParam(234, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 198), CpCode = GetArrayByParam(202, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 199), CpCode = GetArrayByParam(234, 242) });
            // (30, 200) to (30, 203) give bases 73 and 105 their 210 and 242 pairs; together with
            // the 204 and 236 pairs from rows starting with 0 and the 222 pairs from rows starting
            // with 1, all five tones are covered for both.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 200), CpCode = GetArrayByParam(73, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 201), CpCode = GetArrayByParam(105, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 202), CpCode = GetArrayByParam(73, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 203), CpCode = GetArrayByParam(105, 242) });
            // (30, 204) to (30, 207) give bases 79 and 111 their 242 and 210 pairs; the other
            // three tones for these bases come from rows starting with 0.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 204), CpCode = GetArrayByParam(79, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 205), CpCode = GetArrayByParam(111, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 206), CpCode = GetArrayByParam(79, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 207), CpCode = GetArrayByParam(111, 210) });
            // (30, 208) to (30, 217) give bases 212 and 244 all five tones in the same order as
            // for 194, 195 and 202.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 208), CpCode = GetArrayByParam(212, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 209), CpCode = GetArrayByParam(244, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 210), CpCode = GetArrayByParam(212, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 211), CpCode = GetArrayByParam(244, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 212), CpCode = GetArrayByParam(212, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 213), CpCode = GetArrayByParam(244, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 214), CpCode = GetArrayByParam(212, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 215), CpCode = GetArrayByParam(244, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 216), CpCode = GetArrayByParam(212, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 217), CpCode = GetArrayByParam(244, 242) });
            // (30, 218) to (30, 227) do the same for 213 and 245, the single-byte outputs of (1,
            // 160) and (1, 161).
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 218), CpCode = GetArrayByParam(213, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 219), CpCode = GetArrayByParam(245, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 220), CpCode = GetArrayByParam(213, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 221), CpCode = GetArrayByParam(245, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 222), CpCode = GetArrayByParam(213, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 223), CpCode = GetArrayByParam(245, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 224), CpCode = GetArrayByParam(213, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 225), CpCode = GetArrayByParam(245, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 226), CpCode = GetArrayByParam(213, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 227), CpCode = GetArrayByParam(245, 242) });
            // (30, 228) to (30, 231) give bases 85 and 117 their 242 and 210 pairs, completing
            // them together with the 204, 236 and 222 pairs from earlier rows.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 228), CpCode = GetArrayByParam(85, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 229), CpCode = GetArrayByParam(117, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 230), CpCode = GetArrayByParam(85, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 231), CpCode = GetArrayByParam(117, 210) });
            // (30, 232) to (30, 241) give all five tones to bases 221 and 253, the single-byte
            // outputs of (1, 175) and (1, 176).
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 232), CpCode = GetArrayByParam(221, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 233), CpCode = GetArrayByParam(253, 236) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 234), CpCode = GetArrayByParam(221, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 235), CpCode = GetArrayByParam(253, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 236), CpCode = GetArrayByParam(221, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 237), CpCode = GetArrayByParam(253, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 238), CpCode = GetArrayByParam(221, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 239), CpCode = GetArrayByParam(253, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 240), CpCode = GetArrayByParam(221, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 241), CpCode = GetArrayByParam(253, 242) });
            // (30, 242) to (30, 249) give bases 89 and 121 their 204, 242, 210 and 222 pairs; with
            // (0, 221) and (0, 253) supplying 236, this last row completes all five tones for 121.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 242), CpCode = GetArrayByParam(89, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 243), CpCode = GetArrayByParam(121, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 244), CpCode = GetArrayByParam(89, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 245), CpCode = GetArrayByParam(121, 242) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 246), CpCode = GetArrayByParam(89, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 247), CpCode = GetArrayByParam(121, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 248), CpCode = GetArrayByParam(89, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(30, 249), CpCode = GetArrayByParam(121, 222) });
            // (33, 3) fills byte 144, left open in the run of outputs from 128 to 159; it sits
            // after the rows starting with 30 rather than in output order, so outputs are not in
            // ascending order across the whole table.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(33, 3), CpCode = GetArrayByParam(0, 144) });
            // The five closing rows, whose input starts with 3, map to single bytes that are
            // exactly the five lstToneForVN values: (3, 0) to 204, (3, 9) to 210, (3, 3) to 222,
            // (3, 1) to 236 and (3, 35) to 242. They are listed in ascending output order, which
            // leaves their inputs' second numbers out of order.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(3, 0), CpCode = GetArrayByParam(0, 204) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(3, 9), CpCode = GetArrayByParam(0, 210) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(3, 3), CpCode = GetArrayByParam(0, 222) });
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(3, 1), CpCode = GetArrayByParam(0, 236) });
            // Last row of the marked region, giving the highest lstToneForVN value, 242, on its
            // own.
            uniCodeComBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(3, 35), CpCode = GetArrayByParam(0, 242) });
            #endregion
            // Publishes the finished table by reference. It holds 128 identity rows, 23 mapped
            // rows, 32 more identity rows and the 140 rows of the marked region, 323 rows in all.
            lstUCToCPForVN = uniCodeComBuffer;

            // Collects the rows of lstUCToCPForKZ: 128 identity rows for 0 to 127, then the marked
            // region, where every output is a single byte (0, b) with b rising from 128 to 255 and
            // only 152 skipped. Because outputs are in strictly ascending order, each region row
            // can be read as the one input that produces byte b.
            List<BinderUCToCP> uniCodeToCPForKZBuffer = new List<BinderUCToCP>();

            // Identity run with the same layout as in lstUCToCPForVN: (0, n) maps to itself for n
            // from 0 to 127.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 0), CpCode = GetArrayByParam(0, 0) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 1), CpCode = GetArrayByParam(0, 1) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 2), CpCode = GetArrayByParam(0, 2) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 3), CpCode = GetArrayByParam(0, 3) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 4), CpCode = GetArrayByParam(0, 4) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 5), CpCode = GetArrayByParam(0, 5) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 6), CpCode = GetArrayByParam(0, 6) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 7), CpCode = GetArrayByParam(0, 7) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 8), CpCode = GetArrayByParam(0, 8) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 9), CpCode = GetArrayByParam(0, 9) });
            // The same twelve constant-based rows as in lstUCToCPForVN, identity rows whatever the
            // constants hold.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, GREEK), CpCode = GetArrayByParam(0, GREEK) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, TURKISH), CpCode = GetArrayByParam(0, TURKISH) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, HEBREW), CpCode = GetArrayByParam(0, HEBREW) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, ARABIC), CpCode = GetArrayByParam(0, ARABIC) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, BALTIC), CpCode = GetArrayByParam(0, BALTIC) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, VIETNAMESE), CpCode = GetArrayByParam(0, VIETNAMESE) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, KAZAKHSTAN), CpCode = GetArrayByParam(0, KAZAKHSTAN) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, GEORGIA), CpCode = GetArrayByParam(0, GEORGIA) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, UKRAINE), CpCode = GetArrayByParam(0, UKRAINE) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, ARMENIA), CpCode = GetArrayByParam(0, ARMENIA) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, IRAN), CpCode = GetArrayByParam(0, IRAN) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, LITHUANIA), CpCode = GetArrayByParam(0, LITHUANIA) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 22), CpCode = GetArrayByParam(0, 22) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 23), CpCode = GetArrayByParam(0, 23) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 24), CpCode = GetArrayByParam(0, 24) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 25), CpCode = GetArrayByParam(0, 25) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 26), CpCode = GetArrayByParam(0, 26) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 27), CpCode = GetArrayByParam(0, 27) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 28), CpCode = GetArrayByParam(0, 28) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 29), CpCode = GetArrayByParam(0, 29) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 30), CpCode = GetArrayByParam(0, 30) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 31), CpCode = GetArrayByParam(0, 31) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 32), CpCode = GetArrayByParam(0, 32) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 33), CpCode = GetArrayByParam(0, 33) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 34), CpCode = GetArrayByParam(0, 34) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 35), CpCode = GetArrayByParam(0, 35) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 36), CpCode = GetArrayByParam(0, 36) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 37), CpCode = GetArrayByParam(0, 37) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 38), CpCode = GetArrayByParam(0, 38) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 39), CpCode = GetArrayByParam(0, 39) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 40), CpCode = GetArrayByParam(0, 40) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 41), CpCode = GetArrayByParam(0, 41) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 42), CpCode = GetArrayByParam(0, 42) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 43), CpCode = GetArrayByParam(0, 43) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 44), CpCode = GetArrayByParam(0, 44) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 45), CpCode = GetArrayByParam(0, 45) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 46), CpCode = GetArrayByParam(0, 46) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 47), CpCode = GetArrayByParam(0, 47) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 48), CpCode = GetArrayByParam(0, 48) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 49), CpCode = GetArrayByParam(0, 49) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 50), CpCode = GetArrayByParam(0, 50) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 51), CpCode = GetArrayByParam(0, 51) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 52), CpCode = GetArrayByParam(0, 52) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 53), CpCode = GetArrayByParam(0, 53) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 54), CpCode = GetArrayByParam(0, 54) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 55), CpCode = GetArrayByParam(0, 55) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 56), CpCode = GetArrayByParam(0, 56) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 57), CpCode = GetArrayByParam(0, 57) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 58), CpCode = GetArrayByParam(0, 58) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 59), CpCode = GetArrayByParam(0, 59) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 60), CpCode = GetArrayByParam(0, 60) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 61), CpCode = GetArrayByParam(0, 61) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 62), CpCode = GetArrayByParam(0, 62) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 63), CpCode = GetArrayByParam(0, 63) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 64), CpCode = GetArrayByParam(0, 64) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 65), CpCode = GetArrayByParam(0, 65) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 66), CpCode = GetArrayByParam(0, 66) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 67), CpCode = GetArrayByParam(0, 67) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 68), CpCode = GetArrayByParam(0, 68) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 69), CpCode = GetArrayByParam(0, 69) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 70), CpCode = GetArrayByParam(0, 70) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 71), CpCode = GetArrayByParam(0, 71) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 72), CpCode = GetArrayByParam(0, 72) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 73), CpCode = GetArrayByParam(0, 73) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 74), CpCode = GetArrayByParam(0, 74) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 75), CpCode = GetArrayByParam(0, 75) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 76), CpCode = GetArrayByParam(0, 76) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 77), CpCode = GetArrayByParam(0, 77) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 78), CpCode = GetArrayByParam(0, 78) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 79), CpCode = GetArrayByParam(0, 79) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 80), CpCode = GetArrayByParam(0, 80) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 81), CpCode = GetArrayByParam(0, 81) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 82), CpCode = GetArrayByParam(0, 82) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 83), CpCode = GetArrayByParam(0, 83) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 84), CpCode = GetArrayByParam(0, 84) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 85), CpCode = GetArrayByParam(0, 85) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 86), CpCode = GetArrayByParam(0, 86) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 87), CpCode = GetArrayByParam(0, 87) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 88), CpCode = GetArrayByParam(0, 88) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 89), CpCode = GetArrayByParam(0, 89) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 90), CpCode = GetArrayByParam(0, 90) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 91), CpCode = GetArrayByParam(0, 91) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 92), CpCode = GetArrayByParam(0, 92) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 93), CpCode = GetArrayByParam(0, 93) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 94), CpCode = GetArrayByParam(0, 94) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 95), CpCode = GetArrayByParam(0, 95) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 96), CpCode = GetArrayByParam(0, 96) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 97), CpCode = GetArrayByParam(0, 97) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 98), CpCode = GetArrayByParam(0, 98) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 99), CpCode = GetArrayByParam(0, 99) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 100), CpCode = GetArrayByParam(0, 100) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 101), CpCode = GetArrayByParam(0, 101) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 102), CpCode = GetArrayByParam(0, 102) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 103), CpCode = GetArrayByParam(0, 103) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 104), CpCode = GetArrayByParam(0, 104) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 105), CpCode = GetArrayByParam(0, 105) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 106), CpCode = GetArrayByParam(0, 106) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 107), CpCode = GetArrayByParam(0, 107) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 108), CpCode = GetArrayByParam(0, 108) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 109), CpCode = GetArrayByParam(0, 109) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 110), CpCode = GetArrayByParam(0, 110) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 111), CpCode = GetArrayByParam(0, 111) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 112), CpCode = GetArrayByParam(0, 112) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 113), CpCode = GetArrayByParam(0, 113) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 114), CpCode = GetArrayByParam(0, 114) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 115), CpCode = GetArrayByParam(0, 115) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 116), CpCode = GetArrayByParam(0, 116) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 117), CpCode = GetArrayByParam(0, 117) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 118), CpCode = GetArrayByParam(0, 118) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 119), CpCode = GetArrayByParam(0, 119) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 120), CpCode = GetArrayByParam(0, 120) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 121), CpCode = GetArrayByParam(0, 121) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 122), CpCode = GetArrayByParam(0, 122) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 123), CpCode = GetArrayByParam(0, 123) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 124), CpCode = GetArrayByParam(0, 124) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 125), CpCode = GetArrayByParam(0, 125) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 126), CpCode = GetArrayByParam(0, 126) });
            // The identity run ends at 127 with 128 rows, the same count as in lstUCToCPForVN.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 127), CpCode = GetArrayByParam(0, 127) });

            #region Kzakhstan UniCode TO CP
            // Region start: inputs mostly begin with 4, with some starting with 32 or 33. Byte 128
            // comes from (4, 2) and 129 from (4, 3); byte 129 comes from (0, 200) in
            // lstUCToCPForAM and from no row in lstUCToCPForVN.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 2), CpCode = GetArrayByParam(0, 128) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 3), CpCode = GetArrayByParam(0, 129) });
            // (32, 26) gives 130, as in lstUCToCPForVN; the rows starting with 32 here are
            // interleaved with rows starting with 4 by output byte.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 26), CpCode = GetArrayByParam(0, 130) });
            // (4, 83) fills 131, where the other two tables use (1, 146); the same output comes
            // from a different input.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 83), CpCode = GetArrayByParam(0, 131) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 30), CpCode = GetArrayByParam(0, 132) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 38), CpCode = GetArrayByParam(0, 133) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 32), CpCode = GetArrayByParam(0, 134) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 33), CpCode = GetArrayByParam(0, 135) });
            // (32, 172) gives 136 here, whereas the other two tables send it to 128; in this table
            // 128 comes from (4, 2) instead.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 172), CpCode = GetArrayByParam(0, 136) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 48), CpCode = GetArrayByParam(0, 137) });
            // (4, 9) fills 138, the byte that lstUCToCPForVN leaves without a row.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 9), CpCode = GetArrayByParam(0, 138) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 57), CpCode = GetArrayByParam(0, 139) });
            // GREEK serves here as the second number after 4 and gives 140; in the identity run
            // above the same constant maps to itself. VIETNAMESE is used the same way below and
            // gives 143.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, GREEK), CpCode = GetArrayByParam(0, 140) });
            // (4, 154) and (4, 186) give 141 and 142; with 140 and 143 they fill the bytes that
            // lstUCToCPForVN leaves without rows.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 154), CpCode = GetArrayByParam(0, 141) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 186), CpCode = GetArrayByParam(0, 142) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, VIETNAMESE), CpCode = GetArrayByParam(0, 143) });
            // (4, 82) fills 144; the same byte comes from (33, 3) in lstUCToCPForVN and from (0,
            // 210) in lstUCToCPForAM.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 82), CpCode = GetArrayByParam(0, 144) });
            // From 145 to 151 this table repeats the shared core found in the other two tables, so
            // these inputs give the same byte in all three.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 24), CpCode = GetArrayByParam(0, 145) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 25), CpCode = GetArrayByParam(0, 146) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 28), CpCode = GetArrayByParam(0, 147) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 29), CpCode = GetArrayByParam(0, 148) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 34), CpCode = GetArrayByParam(0, 149) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, ARMENIA), CpCode = GetArrayByParam(0, 150) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, IRAN), CpCode = GetArrayByParam(0, 151) });
            // (33, 34) gives 153; there is no row producing 152, so the outputs jump from 151 to
            // 153, and this is the only gap in the region.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(33, 34), CpCode = GetArrayByParam(0, 153) });
            // (4, 89), (4, 90), (4, 155), (4, 187) and (4, 95) fill 154, 156, 157, 158 and 159,
            // around the shared (32, 58) → 155 row.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 89), CpCode = GetArrayByParam(0, 154) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 58), CpCode = GetArrayByParam(0, 155) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 90), CpCode = GetArrayByParam(0, 156) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 155), CpCode = GetArrayByParam(0, 157) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 187), CpCode = GetArrayByParam(0, 158) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 95), CpCode = GetArrayByParam(0, 159) });
            // In the 160 to 191 range identity rows such as (0, 160) alternate with remapped rows
            // such as (4, 176) → 161; only 15 of these 32 bytes stay as themselves: 160, 164, 166,
            // 167, 169, 171 to 174, 176, 177, 181 to 183 and 187.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 160), CpCode = GetArrayByParam(0, 160) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 176), CpCode = GetArrayByParam(0, 161) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 177), CpCode = GetArrayByParam(0, 162) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 216), CpCode = GetArrayByParam(0, 163) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 164), CpCode = GetArrayByParam(0, 164) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 232), CpCode = GetArrayByParam(0, 165) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 166), CpCode = GetArrayByParam(0, 166) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 167), CpCode = GetArrayByParam(0, 167) });
            // (4, 1) gives 168 while (4, 6) further down gives 178; inputs sharing a first number
            // are not in ascending order, since rows follow output order.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 1), CpCode = GetArrayByParam(0, 168) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 169), CpCode = GetArrayByParam(0, 169) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 146), CpCode = GetArrayByParam(0, 170) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 171), CpCode = GetArrayByParam(0, 171) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 172), CpCode = GetArrayByParam(0, 172) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 173), CpCode = GetArrayByParam(0, 173) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 174), CpCode = GetArrayByParam(0, 174) });
            // (4, 174) gives 175 while (4, 175) gives 191, so neighbouring inputs can land far
            // apart.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 174), CpCode = GetArrayByParam(0, 175) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 176), CpCode = GetArrayByParam(0, 176) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 177), CpCode = GetArrayByParam(0, 177) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 6), CpCode = GetArrayByParam(0, 178) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 86), CpCode = GetArrayByParam(0, 179) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 233), CpCode = GetArrayByParam(0, 180) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 181), CpCode = GetArrayByParam(0, 181) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 182), CpCode = GetArrayByParam(0, 182) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 183), CpCode = GetArrayByParam(0, 183) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 81), CpCode = GetArrayByParam(0, 184) });
            // (33, 22) gives 185; it is the second input starting with 33 in this table, after
            // (33, 34).
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(33, 22), CpCode = GetArrayByParam(0, 185) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 147), CpCode = GetArrayByParam(0, 186) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 187), CpCode = GetArrayByParam(0, 187) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 217), CpCode = GetArrayByParam(0, 188) });
            // (4, 162) and (4, 163) give 189 and 190, consecutive inputs to consecutive outputs.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 162), CpCode = GetArrayByParam(0, 189) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 163), CpCode = GetArrayByParam(0, 190) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 175), CpCode = GetArrayByParam(0, 191) });
            // From 192 to 197 the inputs use the constants KAZAKHSTAN through LITHUANIA as second
            // numbers after 4; the literal rows that follow continue with (4, 22) → 198.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, KAZAKHSTAN), CpCode = GetArrayByParam(0, 192) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, GEORGIA), CpCode = GetArrayByParam(0, 193) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, UKRAINE), CpCode = GetArrayByParam(0, 194) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, ARMENIA), CpCode = GetArrayByParam(0, 195) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, IRAN), CpCode = GetArrayByParam(0, 196) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, LITHUANIA), CpCode = GetArrayByParam(0, 197) });
            // From (4, 22) to (4, 79) the mapping is contiguous: the output byte equals the
            // input's second number plus 176. For example (4, 22) gives 22 + 176 = 198 and (4, 79)
            // gives 79 + 176 = 255.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 22), CpCode = GetArrayByParam(0, 198) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 23), CpCode = GetArrayByParam(0, 199) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 24), CpCode = GetArrayByParam(0, 200) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 25), CpCode = GetArrayByParam(0, 201) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 26), CpCode = GetArrayByParam(0, 202) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 27), CpCode = GetArrayByParam(0, 203) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 28), CpCode = GetArrayByParam(0, 204) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 29), CpCode = GetArrayByParam(0, 205) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 30), CpCode = GetArrayByParam(0, 206) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 31), CpCode = GetArrayByParam(0, 207) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 32), CpCode = GetArrayByParam(0, 208) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 33), CpCode = GetArrayByParam(0, 209) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 34), CpCode = GetArrayByParam(0, 210) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 35), CpCode = GetArrayByParam(0, 211) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 36), CpCode = GetArrayByParam(0, 212) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 37), CpCode = GetArrayByParam(0, 213) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 38), CpCode = GetArrayByParam(0, 214) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 39), CpCode = GetArrayByParam(0, 215) });
            // Worked case inside the contiguous run: (4, 40) gives 40 + 176 = 216, matching the
            // listed output (0, 216).
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 40), CpCode = GetArrayByParam(0, 216) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 41), CpCode = GetArrayByParam(0, 217) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 42), CpCode = GetArrayByParam(0, 218) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 43), CpCode = GetArrayByParam(0, 219) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 44), CpCode = GetArrayByParam(0, 220) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 45), CpCode = GetArrayByParam(0, 221) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 46), CpCode = GetArrayByParam(0, 222) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 47), CpCode = GetArrayByParam(0, 223) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 48), CpCode = GetArrayByParam(0, 224) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 49), CpCode = GetArrayByParam(0, 225) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 50), CpCode = GetArrayByParam(0, 226) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 51), CpCode = GetArrayByParam(0, 227) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 52), CpCode = GetArrayByParam(0, 228) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 53), CpCode = GetArrayByParam(0, 229) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 54), CpCode = GetArrayByParam(0, 230) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 55), CpCode = GetArrayByParam(0, 231) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 56), CpCode = GetArrayByParam(0, 232) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 57), CpCode = GetArrayByParam(0, 233) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 58), CpCode = GetArrayByParam(0, 234) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 59), CpCode = GetArrayByParam(0, 235) });
            // (4, 60) gives 236 here; in lstUCToCPForVN the single byte 236 is the lstToneForVN
            // value produced by (3, 1), so the same byte comes from unrelated inputs in the two
            // tables.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 60), CpCode = GetArrayByParam(0, 236) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 61), CpCode = GetArrayByParam(0, 237) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 62), CpCode = GetArrayByParam(0, 238) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 63), CpCode = GetArrayByParam(0, 239) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 64), CpCode = GetArrayByParam(0, 240) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 65), CpCode = GetArrayByParam(0, 241) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 66), CpCode = GetArrayByParam(0, 242) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 67), CpCode = GetArrayByParam(0, 243) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 68), CpCode = GetArrayByParam(0, 244) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 69), CpCode = GetArrayByParam(0, 245) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 70), CpCode = GetArrayByParam(0, 246) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 71), CpCode = GetArrayByParam(0, 247) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 72), CpCode = GetArrayByParam(0, 248) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 73), CpCode = GetArrayByParam(0, 249) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 74), CpCode = GetArrayByParam(0, 250) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 75), CpCode = GetArrayByParam(0, 251) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 76), CpCode = GetArrayByParam(0, 252) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 77), CpCode = GetArrayByParam(0, 253) });
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 78), CpCode = GetArrayByParam(0, 254) });
            // (4, 79) → 255 closes the table; 128 identity rows and 127 region rows make 255 rows,
            // one for every output byte from 0 to 255 except 152.
            uniCodeToCPForKZBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(4, 79), CpCode = GetArrayByParam(0, 255) });
            #endregion
            // The field refers to this same list; the local variable is not used again, so the
            // table is reached only through lstUCToCPForKZ from here on.
            lstUCToCPForKZ = uniCodeToCPForKZBuffer;


            // Collects the rows of lstUCToCPForAM. Its identity run stops at 126, one row shorter
            // than in the other two tables, and the region then maps a mix of inputs onto bytes
            // 127 to 254 in ascending output order, skipping 130 and 174 and never producing 255.
            List<BinderUCToCP> uniCodeToCPForAMBuffer = new List<BinderUCToCP>();

            // Identity run with the same layout as in the other two tables, (0, n) to itself.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 0), CpCode = GetArrayByParam(0, 0) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 1), CpCode = GetArrayByParam(0, 1) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 2), CpCode = GetArrayByParam(0, 2) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 3), CpCode = GetArrayByParam(0, 3) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 4), CpCode = GetArrayByParam(0, 4) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 5), CpCode = GetArrayByParam(0, 5) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 6), CpCode = GetArrayByParam(0, 6) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 7), CpCode = GetArrayByParam(0, 7) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 8), CpCode = GetArrayByParam(0, 8) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 9), CpCode = GetArrayByParam(0, 9) });
            // The same twelve constant-based identity rows as in the other two tables.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, GREEK), CpCode = GetArrayByParam(0, GREEK) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, TURKISH), CpCode = GetArrayByParam(0, TURKISH) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, HEBREW), CpCode = GetArrayByParam(0, HEBREW) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, ARABIC), CpCode = GetArrayByParam(0, ARABIC) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, BALTIC), CpCode = GetArrayByParam(0, BALTIC) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, VIETNAMESE), CpCode = GetArrayByParam(0, VIETNAMESE) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, KAZAKHSTAN), CpCode = GetArrayByParam(0, KAZAKHSTAN) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, GEORGIA), CpCode = GetArrayByParam(0, GEORGIA) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, UKRAINE), CpCode = GetArrayByParam(0, UKRAINE) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, ARMENIA), CpCode = GetArrayByParam(0, ARMENIA) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, IRAN), CpCode = GetArrayByParam(0, IRAN) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, LITHUANIA), CpCode = GetArrayByParam(0, LITHUANIA) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 22), CpCode = GetArrayByParam(0, 22) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 23), CpCode = GetArrayByParam(0, 23) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 24), CpCode = GetArrayByParam(0, 24) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 25), CpCode = GetArrayByParam(0, 25) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 26), CpCode = GetArrayByParam(0, 26) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 27), CpCode = GetArrayByParam(0, 27) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 28), CpCode = GetArrayByParam(0, 28) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 29), CpCode = GetArrayByParam(0, 29) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 30), CpCode = GetArrayByParam(0, 30) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 31), CpCode = GetArrayByParam(0, 31) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 32), CpCode = GetArrayByParam(0, 32) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 33), CpCode = GetArrayByParam(0, 33) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 34), CpCode = GetArrayByParam(0, 34) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 35), CpCode = GetArrayByParam(0, 35) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 36), CpCode = GetArrayByParam(0, 36) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 37), CpCode = GetArrayByParam(0, 37) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 38), CpCode = GetArrayByParam(0, 38) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 39), CpCode = GetArrayByParam(0, 39) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 40), CpCode = GetArrayByParam(0, 40) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 41), CpCode = GetArrayByParam(0, 41) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 42), CpCode = GetArrayByParam(0, 42) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 43), CpCode = GetArrayByParam(0, 43) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 44), CpCode = GetArrayByParam(0, 44) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 45), CpCode = GetArrayByParam(0, 45) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 46), CpCode = GetArrayByParam(0, 46) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 47), CpCode = GetArrayByParam(0, 47) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 48), CpCode = GetArrayByParam(0, 48) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 49), CpCode = GetArrayByParam(0, 49) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 50), CpCode = GetArrayByParam(0, 50) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 51), CpCode = GetArrayByParam(0, 51) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 52), CpCode = GetArrayByParam(0, 52) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 53), CpCode = GetArrayByParam(0, 53) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 54), CpCode = GetArrayByParam(0, 54) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 55), CpCode = GetArrayByParam(0, 55) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 56), CpCode = GetArrayByParam(0, 56) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 57), CpCode = GetArrayByParam(0, 57) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 58), CpCode = GetArrayByParam(0, 58) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 59), CpCode = GetArrayByParam(0, 59) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 60), CpCode = GetArrayByParam(0, 60) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 61), CpCode = GetArrayByParam(0, 61) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 62), CpCode = GetArrayByParam(0, 62) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 63), CpCode = GetArrayByParam(0, 63) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 64), CpCode = GetArrayByParam(0, 64) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 65), CpCode = GetArrayByParam(0, 65) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 66), CpCode = GetArrayByParam(0, 66) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 67), CpCode = GetArrayByParam(0, 67) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 68), CpCode = GetArrayByParam(0, 68) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 69), CpCode = GetArrayByParam(0, 69) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 70), CpCode = GetArrayByParam(0, 70) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 71), CpCode = GetArrayByParam(0, 71) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 72), CpCode = GetArrayByParam(0, 72) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 73), CpCode = GetArrayByParam(0, 73) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 74), CpCode = GetArrayByParam(0, 74) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 75), CpCode = GetArrayByParam(0, 75) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 76), CpCode = GetArrayByParam(0, 76) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 77), CpCode = GetArrayByParam(0, 77) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 78), CpCode = GetArrayByParam(0, 78) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 79), CpCode = GetArrayByParam(0, 79) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 80), CpCode = GetArrayByParam(0, 80) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 81), CpCode = GetArrayByParam(0, 81) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 82), CpCode = GetArrayByParam(0, 82) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 83), CpCode = GetArrayByParam(0, 83) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 84), CpCode = GetArrayByParam(0, 84) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 85), CpCode = GetArrayByParam(0, 85) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 86), CpCode = GetArrayByParam(0, 86) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 87), CpCode = GetArrayByParam(0, 87) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 88), CpCode = GetArrayByParam(0, 88) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 89), CpCode = GetArrayByParam(0, 89) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 90), CpCode = GetArrayByParam(0, 90) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 91), CpCode = GetArrayByParam(0, 91) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 92), CpCode = GetArrayByParam(0, 92) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 93), CpCode = GetArrayByParam(0, 93) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 94), CpCode = GetArrayByParam(0, 94) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 95), CpCode = GetArrayByParam(0, 95) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 96), CpCode = GetArrayByParam(0, 96) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 97), CpCode = GetArrayByParam(0, 97) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 98), CpCode = GetArrayByParam(0, 98) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 99), CpCode = GetArrayByParam(0, 99) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 100), CpCode = GetArrayByParam(0, 100) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 101), CpCode = GetArrayByParam(0, 101) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 102), CpCode = GetArrayByParam(0, 102) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 103), CpCode = GetArrayByParam(0, 103) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 104), CpCode = GetArrayByParam(0, 104) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 105), CpCode = GetArrayByParam(0, 105) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 106), CpCode = GetArrayByParam(0, 106) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 107), CpCode = GetArrayByParam(0, 107) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 108), CpCode = GetArrayByParam(0, 108) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 109), CpCode = GetArrayByParam(0, 109) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 110), CpCode = GetArrayByParam(0, 110) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 111), CpCode = GetArrayByParam(0, 111) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 112), CpCode = GetArrayByParam(0, 112) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 113), CpCode = GetArrayByParam(0, 113) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 114), CpCode = GetArrayByParam(0, 114) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 115), CpCode = GetArrayByParam(0, 115) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 116), CpCode = GetArrayByParam(0, 116) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 117), CpCode = GetArrayByParam(0, 117) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 118), CpCode = GetArrayByParam(0, 118) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 119), CpCode = GetArrayByParam(0, 119) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 120), CpCode = GetArrayByParam(0, 120) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 121), CpCode = GetArrayByParam(0, 121) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 122), CpCode = GetArrayByParam(0, 122) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 123), CpCode = GetArrayByParam(0, 123) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 124), CpCode = GetArrayByParam(0, 124) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 125), CpCode = GetArrayByParam(0, 125) });
            // The identity run ends at 126 with 127 rows: this table has no (0, 127) row, so input
            // 127 has no entry, while output byte 127 comes from (0, 192) just below.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 126), CpCode = GetArrayByParam(0, 126) });

            #region ARM CP
            // First region row: (0, 192) maps to 127. Inputs starting with 0 above 126 appear
            // throughout this region, but none maps to itself; for example (0, 200) gives 129 and
            // (0, 220) gives 160.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 192), CpCode = GetArrayByParam(0, 127) });
            // (32, 172) gives 128, as in lstUCToCPForVN; lstUCToCPForKZ sends it to 136.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 172), CpCode = GetArrayByParam(0, 128) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 200), CpCode = GetArrayByParam(0, 129) });
            // (1, 146) gives 131; byte 130 has no row in this table, while the other two fill it
            // from (32, 26), which gives 171 here.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 146), CpCode = GetArrayByParam(0, 131) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 30), CpCode = GetArrayByParam(0, 132) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 38), CpCode = GetArrayByParam(0, 133) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 32), CpCode = GetArrayByParam(0, 134) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 33), CpCode = GetArrayByParam(0, 135) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(2, 198), CpCode = GetArrayByParam(0, 136) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 48), CpCode = GetArrayByParam(0, 137) });
            // (1, 96) fills 138 and (1, 97) further down fills 154, the two bytes that
            // lstUCToCPForVN leaves without rows.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 96), CpCode = GetArrayByParam(0, 138) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 57), CpCode = GetArrayByParam(0, 139) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 82), CpCode = GetArrayByParam(0, 140) });
            // (0, 204), (1, 125), (0, 209) and (0, 210) fill 141 to 144. In lstUCToCPForVN the
            // inputs (0, 204) and (0, 210) give the pairs (73, 204) and (79, 204) instead.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 204), CpCode = GetArrayByParam(0, 141) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 125), CpCode = GetArrayByParam(0, 142) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 209), CpCode = GetArrayByParam(0, 143) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 210), CpCode = GetArrayByParam(0, 144) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 24), CpCode = GetArrayByParam(0, 145) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 25), CpCode = GetArrayByParam(0, 146) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 28), CpCode = GetArrayByParam(0, 147) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 29), CpCode = GetArrayByParam(0, 148) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 34), CpCode = GetArrayByParam(0, 149) });
            // These two constant-based rows give 150 and 151, as in both other tables.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, ARMENIA), CpCode = GetArrayByParam(0, 150) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, IRAN), CpCode = GetArrayByParam(0, 151) });
            // (2, 220) gives 152, as in lstUCToCPForVN; lstUCToCPForKZ has no row producing 152.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(2, 220), CpCode = GetArrayByParam(0, 152) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(33, 34), CpCode = GetArrayByParam(0, 153) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 97), CpCode = GetArrayByParam(0, 154) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 58), CpCode = GetArrayByParam(0, 155) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 83), CpCode = GetArrayByParam(0, 156) });
            // (0, 217) gives 157 and (1, 126) gives 158, and (1, 120) then gives 159 as in
            // lstUCToCPForVN.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 217), CpCode = GetArrayByParam(0, 157) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 126), CpCode = GetArrayByParam(0, 158) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(1, 120), CpCode = GetArrayByParam(0, 159) });
            // (0, 220) gives 160; lstUCToCPForVN keeps the whole range 160 to 191 unchanged, while
            // this table remaps it.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 220), CpCode = GetArrayByParam(0, 160) });
            // Rows starting with 5 begin here, mixed with rows starting with 0 and 32; (5, 142)
            // gives 161 and (5, 137) gives 163.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 142), CpCode = GetArrayByParam(0, 161) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 167), CpCode = GetArrayByParam(0, 162) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 137), CpCode = GetArrayByParam(0, 163) });
            // (255, 9) and (255, 8) give 164 and 165; they are the only inputs in the three tables
            // whose first number is 255, and their second numbers run backwards relative to their
            // outputs.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(255, 9), CpCode = GetArrayByParam(0, 164) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(255, 8), CpCode = GetArrayByParam(0, 165) });
            // (0, 187) and (0, 171) give 166 and 167, so input 187 maps lower than input 171 here;
            // in lstUCToCPForVN both are identity rows.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 187), CpCode = GetArrayByParam(0, 166) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 171), CpCode = GetArrayByParam(0, 167) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 135), CpCode = GetArrayByParam(0, 168) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(0, 183), CpCode = GetArrayByParam(0, 169) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 93), CpCode = GetArrayByParam(0, 170) });
            // (32, 26) gives 171 in this table, though 130 in the other two.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, 26), CpCode = GetArrayByParam(0, 171) });
            // KAZAKHSTAN serves as a second number after 32 and gives 172, in the same way ARMENIA
            // and IRAN give 150 and 151.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(32, KAZAKHSTAN), CpCode = GetArrayByParam(0, 172) });
            // (5, 138) gives 173; no row produces 174, so the next output is 175.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 138), CpCode = GetArrayByParam(0, 173) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 92), CpCode = GetArrayByParam(0, 175) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 91), CpCode = GetArrayByParam(0, 176) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 94), CpCode = GetArrayByParam(0, 177) });
            // From 178 to 253 the rows alternate strictly: (5, n) gives an even byte and (5, n +
            // 48) the following odd byte, with n running from 49 to 86. The even byte equals 178 +
            // 2 × (n − 49); for n = 49 that is 178, and (5, 97) gives 179.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 49), CpCode = GetArrayByParam(0, 178) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 97), CpCode = GetArrayByParam(0, 179) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 50), CpCode = GetArrayByParam(0, 180) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 98), CpCode = GetArrayByParam(0, 181) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 51), CpCode = GetArrayByParam(0, 182) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 99), CpCode = GetArrayByParam(0, 183) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 52), CpCode = GetArrayByParam(0, 184) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 100), CpCode = GetArrayByParam(0, 185) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 53), CpCode = GetArrayByParam(0, 186) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 101), CpCode = GetArrayByParam(0, 187) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 54), CpCode = GetArrayByParam(0, 188) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 102), CpCode = GetArrayByParam(0, 189) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 55), CpCode = GetArrayByParam(0, 190) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 103), CpCode = GetArrayByParam(0, 191) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 56), CpCode = GetArrayByParam(0, 192) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 104), CpCode = GetArrayByParam(0, 193) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 57), CpCode = GetArrayByParam(0, 194) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 105), CpCode = GetArrayByParam(0, 195) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 58), CpCode = GetArrayByParam(0, 196) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 106), CpCode = GetArrayByParam(0, 197) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 59), CpCode = GetArrayByParam(0, 198) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 107), CpCode = GetArrayByParam(0, 199) });
            // Worked case of the alternation: n = 60 gives 178 + 2 × 11 = 200, and (5, 108), which
            // is 60 + 48, gives 201.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 60), CpCode = GetArrayByParam(0, 200) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 108), CpCode = GetArrayByParam(0, 201) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 61), CpCode = GetArrayByParam(0, 202) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 109), CpCode = GetArrayByParam(0, 203) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 62), CpCode = GetArrayByParam(0, 204) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 110), CpCode = GetArrayByParam(0, 205) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 63), CpCode = GetArrayByParam(0, 206) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 111), CpCode = GetArrayByParam(0, 207) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 64), CpCode = GetArrayByParam(0, 208) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 112), CpCode = GetArrayByParam(0, 209) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 65), CpCode = GetArrayByParam(0, 210) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 113), CpCode = GetArrayByParam(0, 211) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 66), CpCode = GetArrayByParam(0, 212) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 114), CpCode = GetArrayByParam(0, 213) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 67), CpCode = GetArrayByParam(0, 214) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 115), CpCode = GetArrayByParam(0, 215) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 68), CpCode = GetArrayByParam(0, 216) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 116), CpCode = GetArrayByParam(0, 217) });
            // (5, 69) gives 178 + 2 × 20 = 218 and (5, 117) gives 219, again as the formula
            // predicts.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 69), CpCode = GetArrayByParam(0, 218) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 117), CpCode = GetArrayByParam(0, 219) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 70), CpCode = GetArrayByParam(0, 220) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 118), CpCode = GetArrayByParam(0, 221) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 71), CpCode = GetArrayByParam(0, 222) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 119), CpCode = GetArrayByParam(0, 223) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 72), CpCode = GetArrayByParam(0, 224) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 120), CpCode = GetArrayByParam(0, 225) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 73), CpCode = GetArrayByParam(0, 226) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 121), CpCode = GetArrayByParam(0, 227) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 74), CpCode = GetArrayByParam(0, 228) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 122), CpCode = GetArrayByParam(0, 229) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 75), CpCode = GetArrayByParam(0, 230) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 123), CpCode = GetArrayByParam(0, 231) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 76), CpCode = GetArrayByParam(0, 232) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 124), CpCode = GetArrayByParam(0, 233) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 77), CpCode = GetArrayByParam(0, 234) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 125), CpCode = GetArrayByParam(0, 235) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 78), CpCode = GetArrayByParam(0, 236) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 126), CpCode = GetArrayByParam(0, 237) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 79), CpCode = GetArrayByParam(0, 238) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 127), CpCode = GetArrayByParam(0, 239) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 80), CpCode = GetArrayByParam(0, 240) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 128), CpCode = GetArrayByParam(0, 241) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 81), CpCode = GetArrayByParam(0, 242) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 129), CpCode = GetArrayByParam(0, 243) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 82), CpCode = GetArrayByParam(0, 244) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 130), CpCode = GetArrayByParam(0, 245) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 83), CpCode = GetArrayByParam(0, 246) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 131), CpCode = GetArrayByParam(0, 247) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 84), CpCode = GetArrayByParam(0, 248) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 132), CpCode = GetArrayByParam(0, 249) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 85), CpCode = GetArrayByParam(0, 250) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 133), CpCode = GetArrayByParam(0, 251) });
            // Last pair of the alternation, n = 86: (5, 86) gives 252 and (5, 134) gives 253.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 86), CpCode = GetArrayByParam(0, 252) });
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 134), CpCode = GetArrayByParam(0, 253) });
            // (5, 90) gives 254 and breaks the alternation, since 87, 88 and 89 have no rows after
            // 5; no row yields 255, so 254 is the highest output of this table.
            uniCodeToCPForAMBuffer.Add(new BinderUCToCP { UCode = GetArrayByParam(5, 90), CpCode = GetArrayByParam(0, 254) });
            #endregion
            // The finished table, 127 identity rows plus 126 region rows, 253 in all, is published
            // by reference; it is the last field this constructor sets.
            lstUCToCPForAM = uniCodeToCPForAMBuffer;

        }



    }
}
