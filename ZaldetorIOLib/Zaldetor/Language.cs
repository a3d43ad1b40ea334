/*
 * Converts between byte buffers in legacy code pages and .NET strings, and looks up names and
 * codes in a shared table. GetUnicodStringOfBuffer and GetBufferFromUniCode are the entry points.
 * For a code page above 100, they compare it with the codes stored under CP_VNM, CP_KAZ, CP_ARM
 * and CP_CYR, and check the nation value where a branch requires one. A match picks a table-driven
 * decoder or encoder, a Cyrillic character swap, or the framework encoding for that page; anything
 * else uses Encoding.Default. The table-driven paths turn static lists into fresh dictionaries on
 * every conversion, so lstBuffer, the three BinderUCToCP lists and lstToneForVN must be filled
 * before a conversion runs; the methods here only read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GaltaVia
{
        public partial class Language
        {
            /// <summary>
            /// Name and code pairs searched by GetISOCode and GetISOName. The conversion entry
            /// points look up the CP_ names here on every call, so while this list is null every
            /// conversion with a page above 100 throws.
            /// </summary>
            static List<Binder> lstBuffer;

            /// <summary>
            /// Index constants numbered 0 through 21. Of these, the conversion methods read only
            /// TURKISH, as the nation value that unlocks the Armenian table.
            /// </summary>
            public const int DEFAULT = 0;
            public const int LOCAL = 1;
            public const int THAI = 2;
            public const int JAPANESE = 3;
            public const int SIMPLIFIED_CHINESE = 4;
            public const int KOREA = 5;
            public const int TRADITIONAL_CHINESE = 6;
            public const int CENTRAL_EUROPEAN = 7;
            public const int CYRILLIC = 8;
            public const int WESTERN_EUROPEAN = 9;
            public const int GREEK = 10;
            public const int TURKISH = 11;
            public const int HEBREW = 12;
            public const int ARABIC = 13;
            public const int BALTIC = 14;
            public const int VIETNAMESE = 15;
            public const int KAZAKHSTAN = 16;
            public const int GEORGIA = 17;
            public const int UKRAINE = 18;
            public const int ARMENIA = 19;
            public const int IRAN = 20;
            public const int LITHUANIA = 21;

            /// <summary>
            /// Returns the two bytes in the order given, with no packing.
            /// </summary>
            private static byte[] GetArrayByParam2(byte value1, byte value2)
            {
                byte[] a = { value1, value2 };
                return a;
            }

            /// <summary>
            /// Packs value1 into the high byte and value2 into the low byte on a little-endian
            /// machine: (0x61, 0xEC) gives 0x61EC, the same key form the Vietnamese decoder builds.
            /// </summary>
            private static ushort GetArrayByParam(byte value1, byte value2)
            {
                // The array starts as {0, value1} and the next line overwrites the zero, so the
                // final layout is {value2, value1}.
                byte[] result = { 0, value1 };
                result[0] = value2;
                return BitConverter.ToUInt16(result, 0);
            }

            /// <summary>
            /// Bytes that attach to the byte before them in the Vietnamese page. The decoder merges
            /// each such byte with its predecessor into one two-byte key and never looks it up
            /// alone.
            /// </summary>
            static List<byte> lstToneForVN;
            /// <summary>
            /// Pairs of a Unicode value (UCode) and a code-page value (CpCode); each list serves
            /// both directions of its page. For Vietnamese, a CpCode above 255 stands for a byte
            /// pair, high byte first.
            /// </summary>
            static List<BinderUCToCP> lstUCToCPForVN;
            /// <summary>
            /// Kazakh pairs. The decoder looks up one byte at a time, so only entries with a CpCode
            /// up to 255 can be decoded, while the encoder writes larger ones as two bytes.
            /// </summary>
            static List<BinderUCToCP> lstUCToCPForKZ;
            /// <summary>
            /// Armenian pairs, decoded under the same one-byte rule as the Kazakh table.
            /// </summary>
            static List<BinderUCToCP> lstUCToCPForAM;

            /// <summary>
            /// Builds a new dictionary on every call. A duplicate code in the table makes Add
            /// throw, so each Unicode value and each code-page value must appear only once.
            /// </summary>
            public static Dictionary<ushort, ushort> GetmapUcToCpForVN()
            {
                Dictionary<ushort, ushort> map = new Dictionary<ushort, ushort>();
                for (int i = 0; i < lstUCToCPForVN.Count; i++)
                {
                    BinderUCToCP tempBind = lstUCToCPForVN[i];
                    map.Add(tempBind.UCode, tempBind.CpCode);
                }
                return map;
            }
            /// <summary>
            /// Reverse of GetmapUcToCpForVN, keyed on CpCode. Two entries sharing a CpCode make Add
            /// throw ArgumentException here even if their UCode values differ. The Vietnamese
            /// decoder calls this once per buffer.
            /// </summary>
            public static Dictionary<ushort, ushort> GetmapCpToUcForVN()
            {
                Dictionary<ushort, ushort> map = new Dictionary<ushort, ushort>();
                for (int i = 0; i < lstUCToCPForVN.Count; i++)
                {
                    BinderUCToCP tempBind = lstUCToCPForVN[i];
                    map.Add(tempBind.CpCode, tempBind.UCode);
                }
                return map;
            }
            /// <summary>
            /// Kazakh forward map, rebuilt on each call and read by GetBufferForKazakhstanCodePage.
            /// </summary>
            public static Dictionary<ushort, ushort> GetmapUcToCpForKZ()
            {
                Dictionary<ushort, ushort> map = new Dictionary<ushort, ushort>();
                for (int i = 0; i < lstUCToCPForKZ.Count; i++)
                {
                    BinderUCToCP tempBind = lstUCToCPForKZ[i];
                    map.Add(tempBind.UCode, tempBind.CpCode);
                }
                return map;
            }

            /// <summary>
            /// Kazakh reverse map. Entries whose CpCode is above 255 are stored in it, but no
            /// single-byte key can reach them.
            /// </summary>
            public static Dictionary<ushort, ushort> GetmapCpToUcForKZ()
            {
                Dictionary<ushort, ushort> map = new Dictionary<ushort, ushort>();
                for (int i = 0; i < lstUCToCPForKZ.Count; i++)
                {
                    BinderUCToCP tempBind = lstUCToCPForKZ[i];
                    map.Add(tempBind.CpCode, tempBind.UCode);
                }
                return map;
            }

            /// <summary>
            /// Armenian forward map, built the same way; a repeated UCode throws from Add.
            /// </summary>
            public static Dictionary<ushort, ushort> GetmapUcToCpForAM()
            {
                Dictionary<ushort, ushort> map = new Dictionary<ushort, ushort>();
                for (int i = 0; i < lstUCToCPForAM.Count; i++)
                {
                    BinderUCToCP tempBind = lstUCToCPForAM[i];
                    map.Add(tempBind.UCode, tempBind.CpCode);
                }
                return map;
            }

            /// <summary>
            /// Armenian reverse map, read by GetStringForArmeniaCodePage once per decoded buffer.
            /// </summary>
            public static Dictionary<ushort, ushort> GetmapCpToUcForAM()
            {
                Dictionary<ushort, ushort> map = new Dictionary<ushort, ushort>();
                for (int i = 0; i < lstUCToCPForAM.Count; i++)
                {
                    BinderUCToCP tempBind = lstUCToCPForAM[i];
                    map.Add(tempBind.CpCode, tempBind.UCode);
                }
                return map;
            }

            /// <summary>
            /// Returns 0 for an index out of range, so 0 means "not found".
            /// </summary>
            public static int GetISOCode(int nIndex)
            {
                int nResult = 0;
                // nIndex is a position in lstBuffer, not a code: index 2 returns the Code of the
                // third entry.
                if (nIndex > -1 && nIndex < lstBuffer.Count)
                {
                    nResult = lstBuffer[nIndex].Code;
                }
                return nResult;
            }
            /// <summary>
            /// Returns the first entry whose name matches exactly, using a case-sensitive
            /// comparison; an empty name returns 0.
            /// </summary>
            public static int GetISOCode(string strName)
            {
                int nResult = 0;
                // A null name throws NullReferenceException here rather than returning 0.
                if (strName.Length < 1)
                {
                    return nResult;
                }
                for (int i = 0; i < lstBuffer.Count; i++)
                {
                    Binder info = lstBuffer[i];
                    // The break means that when two entries share a name, the first in list order
                    // wins.
                    if (info.Name.Equals(strName))
                    {
                        nResult = info.Code;
                        break;
                    }
                }
                return nResult;
            }
            public static string GetISOName(int nIndex)
            {
                string strResult = "";
                // Out-of-range positions, negatives included, give an empty string, the same
                // result as an entry whose Name is empty.
                if (nIndex > -1 && nIndex < lstBuffer.Count)
                {
                    strResult = lstBuffer[nIndex].Name;
                }
                return strResult;
            }
            /// <summary>
            /// An empty string searches for code 0. Text that is not a number in the ushort range
            /// throws from Convert.ToUInt16.
            /// </summary>
            public static string GetISOName(string strCode)
            {
                string strResult = "";
                int nCode = 0;
                if (strCode.Length > 0)
                {
                    // For example, "65001" gives 65001, and the loop returns the Name of the first
                    // entry with that Code; "-1" and "70000" throw OverflowException. A null
                    // strCode throws at the Length check above.
                    nCode = System.Convert.ToUInt16(strCode);
                }
                // With no matching entry, strResult keeps its empty initial value.
                for (int i = 0; i < lstBuffer.Count; i++)
                {
                    Binder info = lstBuffer[i];
                    if (info.Code.Equals(nCode))
                    {
                        strResult = info.Name;
                        break;
                    }
                }
                return strResult;
            }
            /// <summary>
            /// Null or empty input gives an empty array rather than null. Characters that the page
            /// cannot encode are replaced by the encoder's fallback.
            /// </summary>
            public static byte[] GetBufferAsCodePage(string strSrc)
            {
                // Encoding.Default is chosen by the runtime and machine, so the same string can
                // yield different bytes on different hosts.
                byte[] btResult = new byte[0];
                if (!(String.IsNullOrEmpty(strSrc)))
                {
                    btResult = Encoding.Default.GetBytes(strSrc);
                }
                return btResult;
            }

            public static byte[] GetBufferAsCodePage(string strSrc, int nCodePage)
            {
                // GetEncoding throws for a page number the runtime does not support, but only when
                // strSrc has text, because empty input skips the call.
                byte[] btResult = new byte[0];
                if (!(String.IsNullOrEmpty(strSrc)))
                {
                    btResult = Encoding.GetEncoding((int)nCodePage).GetBytes(strSrc);
                }
                return btResult;
            }

            public static string GetStringOfBuffer(byte[] btBuffer)
            {
                // Both a null buffer and an empty array give an empty string.
                string strResult = string.Empty;
                if (btBuffer != null)
                {
                    strResult = Encoding.Default.GetString(btBuffer);
                }
                return strResult;
            }

            public static string GetStringOfBuffer(byte[] btBuffer, int nCodePage)
            {
                string strResult = string.Empty;
                if (btBuffer != null)
                {
                    // Unlike the string overloads, an empty array still reaches GetEncoding, so an
                    // unsupported page throws for any non-null buffer.
                    strResult = Encoding.GetEncoding((int)nCodePage).GetString(btBuffer);
                }
                return strResult;
            }

            /// <summary>
            /// nStartIndex and nLength must lie inside btBuffer, or GetString throws.
            /// </summary>
            public static string GetStringOfBuffer(byte[] btBuffer, int nCodePage, int nStartIndex, int nLength)
            {
                string strResult = string.Empty;
                if (btBuffer != null)
                {
                    strResult = Encoding.GetEncoding((int)nCodePage).GetString(btBuffer, nStartIndex, nLength);
                }
                return strResult;
            }

            /// <summary>
            /// The checks run in this order: table decoders, the Cyrillic swap, the framework
            /// encoding for nCodePage, then Encoding.Default.
            /// </summary>
            public static string GetUnicodStringOfBuffer(byte[] btBuffer, int nCodePage = -1, int nation = -1)
            {
                string strResult = string.Empty;
                // Values of 100 and below, including the default of -1, fall back to the system
                // ANSI page instead of naming an encoding.
                if (nCodePage > 100)
                {
                    // GetISOCode returns 0 for unknown names, and 0 never passes the check above,
                    // so a missing table entry only disables that branch.
                    if (nCodePage == Language.GetISOCode("CP_VNM"))
                    {
                        // The Vietnamese table is used whatever nation is; the nation argument is
                        // not passed on.
                        strResult = GetStringForSpecificCCodePage(btBuffer, nCodePage);
                    }
                    else if (nCodePage == Language.GetISOCode("CP_KAZ") && nation == 109)
                    {
                        // CP_KAZ with a nation other than 109 falls through to the framework
                        // decoder for the same page in the last branch.
                        strResult = GetStringForSpecificCCodePage(btBuffer, nCodePage, nation);
                    }
                    else if (nCodePage == Language.GetISOCode("CP_ARM") && nation == Language.TURKISH)
                    {
                        // nation is compared with the TURKISH constant, 11. Any other nation sends
                        // CP_ARM to the framework decoder.
                        strResult = GetStringForSpecificCCodePage(btBuffer, nCodePage, nation);
                    }
                    else if (nCodePage == Language.GetISOCode("CP_CYR") && nation == 142)
                    {
                        strResult = GetStringOfBuffer(btBuffer, nCodePage);
                        // The five swaps turn characters of the standard decode for this page into
                        // Ө, ө, ₮, Ү and ү, the reverse of the swaps in GetBufferFromUniCode. No
                        // replacement target is a later source, so the order of the calls does not
                        // matter. A soft hyphen or ® present in the original text also comes back
                        // as Ө or ө.
                        strResult = strResult.Replace("\u00AD", "Ө").Replace("®", "ө").Replace("Ї", "₮").Replace("Ѕ", "Ү").Replace("ѕ", "ү");
                    }
                    else
                    {
                        // Unmatched pages, including CP_KAZ and CP_ARM with another nation, go
                        // through GetStringOfBuffer, which gives an empty string for a null
                        // buffer.
                        strResult = GetStringOfBuffer(btBuffer, nCodePage);
                    }
                }
                else
                {
                    // A null buffer throws here, unlike in GetStringOfBuffer.
                    strResult = Encoding.Default.GetString(btBuffer);
                }
                return strResult;
            }

            /// <summary>
            /// Returns an empty string when the page and nation pair matches no custom table.
            /// </summary>
            public static string GetStringForSpecificCCodePage(byte[] btBuffer, int nCodePage = -1, int nation = -1)
            {
                // Repeats the checks of GetUnicodStringOfBuffer so it can be called directly; it
                // has no code-page threshold of its own.
                string strResult = string.Empty;
                if (nCodePage == Language.GetISOCode("CP_VNM"))
                {
                    strResult = GetStringForVietnamCodePage(btBuffer);
                }
                else if (nCodePage == Language.GetISOCode("CP_KAZ") && nation == 109)
                {
                    strResult = GetStringForKazakhstanCodePage(btBuffer);
                }
                else if (nCodePage == Language.GetISOCode("CP_ARM") && nation == Language.TURKISH)
                {
                    strResult = GetStringForArmeniaCodePage(btBuffer);
                }
                return strResult;
            }

            public static string GetStringForVietnamCodePage(byte[] btBuffer)
            {
                string strResult = string.Empty;
                // Room for 4096 UTF-16 units; a buffer yielding more than that overruns the array
                // and throws.
                byte[] btDest = new byte[8192];

                int i = 0, nIndex = 0;
                byte[] btTemp = new byte[2];
                byte[] btTemp2 = new byte[2];
                ushort nUcCode = 0;

                // The map is rebuilt from lstUCToCPForVN on every call, so each call pays for
                // building the whole table.
                Dictionary<ushort, ushort> map = GetmapCpToUcForVN();

                // Suppose 0xEC is in lstToneForVN. For the input 0x61 0xEC, i = 0 builds key
                // 0x61EC because the next byte is a tone, and at i = 1 the tone byte is skipped by
                // the outer test. The input 0x61 alone gives key 0x0061. A null buffer throws at
                // Length.
                for (i = 0; i < btBuffer.Length; i++)
                {
                    // Tone bytes are never decoded on their own, so one at the start of the buffer
                    // or right after another tone byte disappears.
                    if (lstToneForVN.Contains(btBuffer[i]) == false)
                    {
                        // The last byte has no follower, so it is always looked up as a single
                        // byte with a zero high half.
                        if (i == btBuffer.Length - 1)
                        {
                            btTemp[1] = (byte)0;
                            btTemp[0] = btBuffer[i];
                            nUcCode = BitConverter.ToUInt16(btTemp, 0);
                        }
                        else if (lstToneForVN.Contains(btBuffer[i + 1]))
                        {
                            // btTemp[1] is the high byte of the key, so the base byte becomes the
                            // high half and the tone the low half.
                            btTemp[1] = btBuffer[i];
                            btTemp[0] = btBuffer[i + 1];
                            nUcCode = BitConverter.ToUInt16(btTemp, 0);
                        }
                        else
                        {
                            btTemp[1] = (byte)0;
                            btTemp[0] = btBuffer[i];
                            nUcCode = BitConverter.ToUInt16(btTemp, 0);
                        }
                        // Keys missing from the table are dropped silently, so the result can be
                        // shorter than the input.
                        if (map.ContainsKey(nUcCode))
                        {
                            // BitConverter writes the Unicode value little-endian, which matches
                            // Encoding.Unicode when the result is decoded below.
                            Array.Copy(BitConverter.GetBytes(map[nUcCode]), 0, btDest, nIndex, 2);
                            nIndex += 2;
                        }
                    }
                }

                // Only the first nIndex bytes are decoded; if nothing mapped, the result is an
                // empty string.
                return Encoding.Unicode.GetString(btDest, 0, nIndex);
            }

            public static string GetStringForKazakhstanCodePage(byte[] btBuffer)
            {
                string strResult = string.Empty;
                // Each input byte yields at most one UTF-16 unit, so more than 4096 mapped bytes
                // overrun btDest and throw.
                byte[] btDest = new byte[8192];

                int i = 0, nIndex = 0;
                byte[] btTemp = new byte[2];
                byte[] btTemp2 = new byte[2];
                ushort nUcCode = 0;

                Dictionary<ushort, ushort> map = GetmapCpToUcForKZ();

                // Every byte is looked up on its own with a zero high byte; the two branches below
                // do exactly the same thing.
                for (i = 0; i < btBuffer.Length; i++)
                {
                    if (i == btBuffer.Length - 1)
                    {
                        btTemp[1] = (byte)0;
                        btTemp[0] = btBuffer[i];
                        nUcCode = BitConverter.ToUInt16(btTemp, 0);
                    }
                    else
                    {
                        btTemp[1] = (byte)0;
                        btTemp[0] = btBuffer[i];
                        nUcCode = BitConverter.ToUInt16(btTemp, 0);
                    }
                    // Bytes with no table entry are dropped, so the output may be shorter than the
                    // input.
                    if (map.ContainsKey(nUcCode))
                    {
                        Array.Copy(BitConverter.GetBytes(map[nUcCode]), 0, btDest, nIndex, 2);
                        nIndex += 2;
                    }
                }

                return Encoding.Unicode.GetString(btDest, 0, nIndex);
            }

            public static string GetStringForArmeniaCodePage(byte[] btBuffer)
            {
                string strResult = string.Empty;
                // Same limit as the Kazakh decoder: at most 4096 output characters.
                byte[] btDest = new byte[8192];

                int i = 0, nIndex = 0;
                byte[] btTemp = new byte[2];
                byte[] btTemp2 = new byte[2];
                ushort nUcCode = 0;

                // A fresh map is built per call; a null btBuffer throws at the Length check of the
                // loop.
                Dictionary<ushort, ushort> map = GetmapCpToUcForAM();

                // Every byte is looked up on its own with a zero high byte, as in the Kazakh
                // decoder.
                for (i = 0; i < btBuffer.Length; i++)
                {
                    if (i == btBuffer.Length - 1)
                    {
                        btTemp[1] = (byte)0;
                        btTemp[0] = btBuffer[i];
                        nUcCode = BitConverter.ToUInt16(btTemp, 0);
                    }
                    else
                    {
                        btTemp[1] = (byte)0;
                        btTemp[0] = btBuffer[i];
                        nUcCode = BitConverter.ToUInt16(btTemp, 0);
                    }
                    // Unmapped bytes are dropped here too, with no replacement character.
                    if (map.ContainsKey(nUcCode))
                    {
                        Array.Copy(BitConverter.GetBytes(map[nUcCode]), 0, btDest, nIndex, 2);
                        nIndex += 2;
                    }
                }

                return Encoding.Unicode.GetString(btDest, 0, nIndex);
            }

            /// <summary>
            /// Encoding counterpart of GetUnicodStringOfBuffer, with the same threshold, the same
            /// CP_ names and nation values, and the same order of checks.
            /// </summary>
            public static byte[] GetBufferFromUniCode(string strSrc, int nCodePage = -1, int nation = -1)
            {
                // Stays null if a special page is matched but GetBufferForSpecificCCodePage finds
                // no branch, which cannot happen with the checks used here.
                byte[] result = null;
                // A null strSrc throws on every path: from GetBytes, from Replace, or in the table
                // encoders.
                if (nCodePage > 100)
                {
                    if (nCodePage == Language.GetISOCode("CP_VNM"))
                    {
                        // nation is passed on, but the Vietnamese check ignores it.
                        result = GetBufferForSpecificCCodePage(strSrc, nCodePage, nation);
                    }
                    else if (nCodePage == Language.GetISOCode("CP_KAZ") && nation == 109)
                    {
                        result = GetBufferForSpecificCCodePage(strSrc, nCodePage, nation);
                    }
                    else if (nCodePage == Language.GetISOCode("CP_ARM") && nation == Language.TURKISH)
                    {
                        result = GetBufferForSpecificCCodePage(strSrc, nCodePage, nation);
                    }
                    else if (nCodePage == Language.GetISOCode("CP_CYR") && nation == 142)
                    {
                        // Swapping Ө, ө, ₮, Ү and ү before encoding writes them as the bytes of
                        // the soft hyphen, ®, Ї, Ѕ and ѕ in this page; the decoder swaps them
                        // back.
                        strSrc = strSrc.Replace("Ө", "\u00AD").Replace("ө", "®").Replace("₮", "Ї").Replace("Ү", "Ѕ").Replace("ү", "ѕ");
                        result = Encoding.GetEncoding(nCodePage).GetBytes(strSrc);
                    }
                    else
                    {
                        // Characters the page cannot represent are replaced by the framework
                        // encoder's fallback rather than dropped, unlike in the table encoders.
                        result = Encoding.GetEncoding(nCodePage).GetBytes(strSrc);
                    }
                }
                else
                {
                    result = Encoding.Default.GetBytes(strSrc);
                }
                return result;
            }

            public static byte[] GetBufferForSpecificCCodePage(string strSrc, int nCodePage = -1, int nation = -1)
            {
                // Returns null, not an empty array, when no branch matches, so direct callers must
                // check for it.
                byte[] result = null;
                if (nCodePage == Language.GetISOCode("CP_VNM"))
                {
                    result = GetBufferForVietnamCodePage(strSrc);
                }
                else if (nCodePage == Language.GetISOCode("CP_KAZ") && nation == 109)
                {
                    result = GetBufferForKazakhstanCodePage(strSrc);
                }
                else if (nCodePage == Language.GetISOCode("CP_ARM") && nation == Language.TURKISH)
                {
                    result = GetBufferForArmeniaCodePage(strSrc);
                }
                return result;
            }

            public static byte[] GetBufferForVietnamCodePage(string strSrc)
            {
                byte[] btResult = null;
                // Output is limited to 4096 bytes; longer encodings overrun the array and throw.
                // Characters missing from the table are dropped.
                byte[] btBuffer = new byte[4096];
                byte[] btSrc = null;
                byte[] btTemp = new byte[2];

                ushort nUcCode = 0;
                ushort nCpCode = 0;
                int nIndex = 0;

                Dictionary<ushort, ushort> map = GetmapUcToCpForVN();
                // Encoding.Unicode is UTF-16 little-endian, so each two-byte step reads one code
                // unit with BitConverter on a little-endian host.
                btSrc = Encoding.Unicode.GetBytes(strSrc);

                // Surrogate pairs are looked up one UTF-16 unit at a time, so characters outside
                // the BMP only survive if each half is in the table.
                for (int i = 0; i < btSrc.Length; i += 2)
                {
                    nUcCode = BitConverter.ToUInt16(btSrc, i);
                    if (map.ContainsKey(nUcCode))
                    {
                        nCpCode = map[nUcCode];
                        // Values above 255 are two-byte sequences and are written high byte first,
                        // the same order the decoder rebuilds them in: 0x61EC becomes 0x61 then
                        // 0xEC.
                        if (nCpCode > 255)
                        {
                            btTemp = BitConverter.GetBytes(nCpCode);
                            btBuffer[nIndex++] = btTemp[1];
                            btBuffer[nIndex++] = btTemp[0];
                        }
                        else
                        {
                            btTemp = BitConverter.GetBytes(nCpCode);
                            // nCpCode is at most 255 in this branch, so ToByte cannot overflow.
                            btBuffer[nIndex++] = System.Convert.ToByte(nCpCode);
                        }
                    }
                }
                // Copying the first nIndex bytes trims the 4096-byte work buffer; an empty string
                // gives an empty array.
                btResult = new byte[nIndex];
                Array.Copy(btBuffer, btResult, nIndex);

                return btResult;
            }

            public static byte[] GetBufferForKazakhstanCodePage(string strSrc)
            {
                byte[] btResult = null;
                // Output is limited to 4096 bytes as in the Vietnamese encoder; unmapped
                // characters are dropped.
                byte[] btBuffer = new byte[4096];
                byte[] btSrc = null;
                byte[] btTemp = new byte[2];

                ushort nUcCode = 0;
                ushort nCpCode = 0;
                int nIndex = 0;

                // The same encoding scheme as Vietnamese, using the Kazakh table.
                Dictionary<ushort, ushort> map = GetmapUcToCpForKZ();
                btSrc = Encoding.Unicode.GetBytes(strSrc);

                for (int i = 0; i < btSrc.Length; i += 2)
                {
                    nUcCode = BitConverter.ToUInt16(btSrc, i);
                    if (map.ContainsKey(nUcCode))
                    {
                        nCpCode = map[nUcCode];
                        // A CpCode above 255 is written as two bytes, which
                        // GetStringForKazakhstanCodePage reads back as two separate single-byte
                        // keys.
                        if (nCpCode > 255)
                        {
                            btTemp = BitConverter.GetBytes(nCpCode);
                            btBuffer[nIndex++] = btTemp[1];
                            btBuffer[nIndex++] = btTemp[0];
                        }
                        else
                        {
                            btTemp = BitConverter.GetBytes(nCpCode);
                            btBuffer[nIndex++] = System.Convert.ToByte(nCpCode);
                        }
                    }
                }
                // The result holds exactly the written bytes; nothing mapped gives an empty array.
                btResult = new byte[nIndex];
                Array.Copy(btBuffer, btResult, nIndex);

                return btResult;
            }

            public static byte[] GetBufferForArmeniaCodePage(string strSrc)
            {
                byte[] btResult = null;
                // Output is limited to 4096 bytes, and characters missing from the Armenian table
                // are dropped.
                byte[] btBuffer = new byte[4096];
                byte[] btSrc = null;
                byte[] btTemp = new byte[2];

                ushort nUcCode = 0;
                ushort nCpCode = 0;
                int nIndex = 0;

                // The same encoding scheme as Vietnamese, using the Armenian table.
                Dictionary<ushort, ushort> map = GetmapUcToCpForAM();
                btSrc = Encoding.Unicode.GetBytes(strSrc);

                for (int i = 0; i < btSrc.Length; i += 2)
                {
                    nUcCode = BitConverter.ToUInt16(btSrc, i);
                    if (map.ContainsKey(nUcCode))
                    {
                        nCpCode = map[nUcCode];
                        // As in the Kazakh encoder, a two-byte CpCode is written high byte first,
                        // but the Armenian decoder reads each of those bytes as its own key.
                        if (nCpCode > 255)
                        {
                            btTemp = BitConverter.GetBytes(nCpCode);
                            btBuffer[nIndex++] = btTemp[1];
                            btBuffer[nIndex++] = btTemp[0];
                        }
                        else
                        {
                            btTemp = BitConverter.GetBytes(nCpCode);
                            btBuffer[nIndex++] = System.Convert.ToByte(nCpCode);
                        }
                    }
                }
                // The work buffer is trimmed to the nIndex bytes actually written.
                btResult = new byte[nIndex];
                Array.Copy(btBuffer, btResult, nIndex);

                return btResult;
            }
        }
}
