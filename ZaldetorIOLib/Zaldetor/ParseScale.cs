/*
 * Defines the library's integer status and work codes, with a lookup that turns some status codes
 * into text. It also computes XOR and additive checksums over byte ranges and parses a
 * comma-separated version string of firmware, data and nation parts into numbers. LibConfig reads
 * a PLU field schema from an INI file into FieldInfo objects keyed by field code. SetPluFieldUse
 * changes field levels in both the INI file and those objects. LoadConfigFile must succeed before
 * field levels are set, because the code lookups and ConfigPath come from it.
 */
using SerializableKeyPadData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Zaldetor.App;

namespace Zaldetor
{
    /// <summary>
    /// Status codes returned across the library: non-negative values report success or progress,
    /// and negative values are errors grouped by scale, socket and library.
    /// </summary>
    public class STATE
    {
        public const int FAIL = 0;
        public const int SUCCESS = 1;
        public const int SOCK_ALEADY_INIT = 2;
        public const int SOCK_SEND_COMPLETE = 3;
        public const int SOCK_CONNECTED = 4;
        public const int SOCK_CLOSE = 5;
        public const int SOCK_SEND_REMAIN = 6;
        public const int SOCK_RECV_REMAIN = 7;
        public const int SOCK_NEED_MORE_PACKET = 8;
        public const int SUCCESS_INCLUDE = 9;
        public const int SOCK_ACCEPT = 10;

        public const int SUCCESS_NEED_REBOOTSCALE = 11;				//접속 성공 / 스케일 재부팅 필요
        public const int SUCCESS_NEED_DISCONNECT = 12;				//접속 성공 / 접속종료 필요
        public const int SOCK_SEND_REMAIN_DIRECT_NUTRIFACT = 13;	//다이렉트영양성분은 모든 전송/삭제 작업 완료
        public const int SOCK_UPLOAD_DIRECT_NUTRI_NOT_EXIST = 14;	//업로드할 다이렉트영양성분이 저울에 없음
        


        public const int SCALE_ERR_DEFAULT = -1;
        public const int SCALE_ERR_PROCESS_ING = -16;
        public const int SCALE_ERR_RECEIVETIMEOVER = -22;
        public const int SCALE_ERR_RETRYOVER = -79;
        public const int SCALE_ERR_CODERANGE = -82;
        public const int SCALE_ERR_RECEIVE = -84;
        public const int SCALE_ERR_CANTDELETE = -86;
        public const int SCALE_ERR_FULLDIRECT = -88;
        public const int SCALE_ERR_FULLDATA = -89;	
        public const int SCALE_ERR_BLOCKNUMKOVER = -90;
        public const int SCALE_ERR_UNKNOWNDATA = -95;
        public const int SCALE_ERR_DATARANGEOVER = -96;
        public const int SCALE_ERR_PACKET = -97;
        public const int SCALE_ERR_EMPTY = -98;
        public const int SCALE_ERR_ENDOFDATA = -99;
        public const int SCALE_ERR_GO_NEXT = -101;		    //업로드 받은 데이터 중복 넘버링
        public const int SCALE_ERR_SKIP_GO_NEXT = -102;	    //업로드 받은 데이터중 다이렉트 항목은 넘김
        public const int SCALE_ERR_NONE_PARAM = -201;		//작업 대상이 없음
	    public const int SCALE_ERR_CALIBRATION_PARAMETER = -202;	//캘리 파라미터 에러
        public const int SCALE_ERR_CHECKSUM = -254;
        //////////////////////////////////////////////////////////////////
        public const int SOCK_ERR_EMPTY_IP = -101;
        /// <summary>
        /// Together with the code above, this shares -101 and -102 with SCALE_ERR_GO_NEXT and
        /// SCALE_ERR_SKIP_GO_NEXT, so a bare number only has a meaning in the context of the call
        /// that returned it, and StateText reports both as the socket texts.
        /// </summary>
        public const int SOCK_ERR_INVALID_PORT = -102;
        public const int SOCK_ERR_NEED_INIT = -103;
        public const int SOCK_ERR_NEED_OPEN = -104;
        public const int SOCK_ERR_RECV_OVERFLOW = -105;
        public const int SOCK_ERR_TIMEOUT = -106;
        public const int SOCK_ERR_OPEN = -107;
        /////////////////////////////////////////////////////////////////        
        public const int LIB_ERR_SOCKET_OPENED = -1001;
        public const int LIB_ERR_SOCKET_CANT_OPEN = -1002;
        public const int LIB_ERR_WRONG_PARAMETER = -1003;
        public const int LIB_ERR_SCALE_NOT_FOUND = -1004;
        public const int LIB_ERR_COMFLICT_ADDRESS = -1005;
        public const int LIB_ERR_SOCKET_CANT_CLOSE = -1006;
        public const int LIB_ERR_NOTSUPPORT_IN_THISMODEL = -1007;

        /// <summary>
        /// Covers only some of the codes: 7, -97 and -1006, among others, have no entry, and the
        /// Dictionary indexer throws KeyNotFoundException for them, so a lookup of an arbitrary
        /// code needs TryGetValue.
        /// </summary>
        public static System.Collections.Generic.Dictionary<int, string> StateText = new Dictionary<int, string>()
        {
            {0 , "FAIL"}, 
		    {-79 , "RETRY OVER"}, 
		    {-22 , "RECEIVE TIME OVER"}, 

		    {-101 , "EMPTY IP ADRESS"}, 
		    {-102 , "INVALID PORT"}, 
		    {-103 , "SOCKET NEED TO INIT"}, 
		    {-104 , "SOCKET NEED TO OPEN"}, 
		    {-105 , "RECYEIVE OVERFLOW"}, 

		    {-1001 , "SOCKET IS ALREADY OPEND"}, 
		    {-1002 , "SOCKET CAN NOT OPEN"}, 
		    {-1003 , "WRONG PARAMETER"}, 
		    {-1004 , "SCALE NOT FOUND"}, 
		    {-1005 , "COMFLICT IP ADDRESS"}, 

		    {1 , "SUCCESS"}, 
		    {2 , "ALREAD INIT"}, 
		    {3 , "SEND COMPLETE"}, 
		    {4 , "CONNECTED"}, 
		    {5 , "CLOSE"}, 
		    {6 , "REMAIN SEND DATA"}, 		    
		    {10 , "ACCEPT CLIENT"}, 
        };
    }

    /// <summary>
    /// One-byte block checks over part of a buffer, one by XOR and one by wrapping addition.
    /// </summary>
    public static class CHECKSUM
    {
        /// <summary>
        /// Returns 0 for a null buffer or a negative offset or length. A range that runs past the
        /// end is shortened to stop one byte before the last element. For example, length 10,
        /// offset 2 and count 20 give a count of 7, which covers indexes 2 to 8. An offset past the
        /// end gives a negative count, and the result is 0.
        /// </summary>
        public static byte GetBcc(byte[] btBuffer, int nOffset, int nLength)
        {
            byte btKey = 0;
            if (btBuffer != null && nOffset >= 0 && nLength >= 0)
            {
                if (nOffset + nLength > btBuffer.Length)
                {
                    nLength = btBuffer.Length - nOffset - 1;
                }
                int nCount = nOffset + nLength;
                for (int i = nOffset; i < nCount; i++)
                {
                    // XOR folds every byte into one value, for example 0x01 ^ 0x02 ^ 0x04 = 0x07,
                    // and the order of the bytes does not change the result.
                    btKey ^= btBuffer[i];
                }
            }
            return btKey;
        }

        /// <summary>
        /// Copies the list into an array and applies the same range rules as the array overload; a
        /// null list throws before those rules apply.
        /// </summary>
        public static byte GetBcc(List<byte> lstBuffer, int nOffset, int nLength)
        {
            return GetBcc(lstBuffer.ToArray(), nOffset, nLength);
        }

        /// <summary>
        /// Has the same argument and range rules as GetBcc, but adds the bytes instead of XOR-ing
        /// them.
        /// </summary>
        public static byte GetBccSum(byte[] btBuffer, int nOffset, int nLength)
        {
            byte btKey = 0;
            if (btBuffer != null && nOffset >= 0 && nLength >= 0)
            {
                if (nOffset + nLength > btBuffer.Length)
                {
                    nLength = btBuffer.Length - nOffset - 1;
                }
                int nCount = nOffset + nLength;
                for (int i = nOffset; i < nCount; i++)
                {
                    // Byte addition wraps modulo 256, so 0xF0 + 0x20 leaves 0x10.
                    btKey += btBuffer[i];
                }
            }
            return btKey;
        }
    }

    /// <summary>
    /// Work-kind codes. Several names share a value: DOWNLOAD and STEP_WORK are both 1000,
    /// UPLOAD_ONE and UPLOADONE are 2001, and UPLOAD_ALL and UPLOADWITHOUTDELETE are 2002. A switch
    /// statement may therefore use only one name of each pair as a case label.
    /// </summary>
    public class WORK
    {
        public const int ACCEPT = 1;
        public const int RECEIVE = 2;
        public const int RECEIVE_EX = 3;
        public const int FILE_UPLOAD = 4;

        public const int DOWNLOAD = 1000;
        public const int STEP_WORK = 1000;

        public const int UPLOAD = 2000;
	    public const int UPLOAD_ONE = 2001;
        public const int UPLOADONE = 2001;
	    public const int UPLOAD_ALL = 2002;
        public const int UPLOADWITHOUTDELETE = 2002;
        public const int TRANSACTION = 3000;
        public const int SCAN = 4000;
        public const int DELETE_ONE = 5000;
	    public const int DELETE_ALL = 5001;
        public const int COMMAND = 6000;
    }

    /// <summary>
    /// Numeric company identifiers, given as hexadecimal literals.
    /// </summary>
    public class COMPANY
    {
        public const int FUTURE_GROUP = 0x04;
        public const int RELIENCE = 0x0F;
        public const int ADITY_BIRLA = 0x18;
    }
    /// <summary>
    /// Section codes 1 to 5 for the parts of a label form.
    /// </summary>
    public class LabelSection
    {
        public const int FORM_HEADER = 1;
        public const int FORM_DATA = 2;
        public const int BITMAP_HEADER = 3;
        public const int BITMAP_DATA = 4;
        public const int FORM_END = 5;
    }

    /// <summary>
    /// Version constants and parsers for a string laid out as "firmware,data,nation", where
    /// firmware is dotted, for example "1.23.4,10.2,3".
    /// </summary>
    public static class VERSION
    {
        public const int CL5KJ_MAIN_20 = 20;	// CL5000J MAIN
        public const int CL5KJ_MAIN_21 = 21;	// CL5000J MAIN

        public const int CL5K_MAIN_118 = 118;	// CL5000 MAIN
        public const int CL5K_MAIN_126 = 126;	// CL5000 MAIN
        public const int CL5K_MAIN_131 = 131;	// CL5000 MAIN
        public const int MAINVER_131 = 131;
        public const int CL5K_MAIN_134 = 134;	// CL5000 MAIN
        public const int CL5K_MAIN_135 = 135;	// CL5000 MAIN
        /// <summary>
        /// Holds 136, so a comparison against this constant tests for 136.
        /// </summary>
        public const int CL5K_MAIN_181 = 136;	// CL5000 MAIN
        public const int CL5K_MAIN_186 = 186;	// CL5000 MAIN
        public const int CL5K_MAIN_187 = 187;	// CL5000 MAIN
        public const int CL5K_MAIN_188 = 188;	// CL5000 MAIN
        public const int CL5K_MAIN_189 = 189;	// CL5000 MAIN


        // CL5000 MODEL_BD
        public const int CL5K_SUB_0 = 0;	// CL5000
        public const int CL5K_SUB_1 = 1;	// CL5000KR
        public const int CL5K_SUB_2 = 2;	// CL5000EU
        public const int CL5K_SUB_3 = 3;	// CL5000US
        public const int CL5K_SUB_4 = 4;	// CL5000CN
        public const int CL5K_SUB_5 = 5;

        public const int CL5K_SUB_6 = 6;	// CL5000DT EU
        public const int CL5K_SUB_7 = 7;	// CL5000DT US
        public const int CL5K_SUB_8 = 8;	// CL5000DT CN
        public const int CL5K_SUB_9 = 9;

        public const int CL5K_DATA_100 = 100;	// 5000 data version old format
        public const int CL5K_DATA_200 = 200;	// 5000 data version new format
        public const int CL5K_DATA_107 = 107;
        public const int CL5K_DATA_108 = 108;
        public const int CL5K_DATA_202 = 202;

        public const int CL5K_COUNTRY_EMPTY = -1;
        public const int CL5K_COUNTRY_UN = (int)0;
        public const int CL5K_COUNTRY_KR = (int)1;
        public const int CL5K_COUNTRY_US = (int)2;
        public const int CL5K_COUNTRY_EU = (int)3;
        public const int CL5K_COUNTRY_EUT = (int)4;
        public const int CL5K_COUNTRY_RU = (int)5;
        public const int CL5K_COUNTRY_ETC = (int)6;
        public const int CL5K_COUNTRY_CN = (int)7;


        public const int CL5K_DATA_206 = 206;	// 5000 data version old format

        /// <summary>
        /// For the nine listed model numbers, the string must be longer than one character, split
        /// into exactly three comma parts, and give a main version above 0. Any other model number
        /// passes without being checked. For example, "1.23.4,10.2,3" gives three parts and main
        /// version 123.
        /// </summary>
        public static bool IsCorrectVersion(string strVersion, int nModel)
        {
            bool bResult = false;

            if ((nModel == 3000) ||
                (nModel == 5000) ||
                (nModel == 5010) ||
                (nModel == 5200) ||
                (nModel == 5210) ||
                (nModel == 5500) ||
                (nModel == 6000) ||
                (nModel == 7000) ||
                (nModel == 7200)
                )
            {
                if ((1 < strVersion.Length) && (3 == strVersion.Split(',').Length) && (0 < GetIntMainVer(strVersion)))
                    bResult = true;
            }
            else
                bResult = true;

            return bResult;
        }

        /// <summary>
        /// Returns the text before the first comma, or the whole string if it has no comma. An
        /// empty string gives "".
        /// </summary>
        public static string GetStrFwVer(string strVersion)
        {
            if (strVersion.Length < 1) return "";
            return strVersion.Split(',')[0];
        }

        /// <summary>
        /// Missing parts stay 0, parts that int.TryParse rejects become 0, and parts after the
        /// third are ignored. So "1.x.3" gives {1, 0, 3} and "2.5" gives {2, 5, 0}.
        /// </summary>
        public static int[] GetIntArrFwVer(string strVersion)
        {
            int[] nFwVer = new int[3] { 0, 0, 0 };
            if (strVersion.Length < 1) return nFwVer;
            string strFwVer = GetStrFwVer(strVersion);
            string[] arrFwVer = strFwVer.Split('.');
            for (int i = 0; i < nFwVer.Length && i < arrFwVer.Length; i++)
                int.TryParse(arrFwVer[i], out nFwVer[i]);
            return nFwVer;
        }

        /// <summary>
        /// Returns 0 for null, empty, or trimmed text shorter than five characters.
        /// </summary>
        public static GaltaVia.CodeValue GetIntMainVer(string strVersion)
        {
            int nMainVer = 0; // "MM.mm"

            if (!string.IsNullOrEmpty(strVersion))
            {
                strVersion = strVersion.Trim();
                if (5 > strVersion.Length) return nMainVer;
                string[] strFwVer = strVersion.Split(',')[0].Split('.');
                // Joins the major part with the minor part padded to two digits: "1.23" gives 123
                // and "2.5" gives 205. The firmware part needs at least two dotted numeric parts,
                // or the indexing or Convert.ToInt32 throws.
                nMainVer = Convert.ToInt32(string.Format("{0}{1:D2}", Convert.ToInt32(strFwVer[0]), Convert.ToInt32(strFwVer[1])));
            }

            return nMainVer;
        }

        /// <summary>
        /// Trimmed text shorter than five characters gives 0.
        /// </summary>
        public static int GetIntSubVer(string strVersion)
        {
            int nSubVer = 0; // "x.x.sub"
            strVersion = strVersion.Trim();
            if (5 > strVersion.Length) return nSubVer;
            // Takes the third dotted part of the firmware text, so "1.23.4,10.2,3" gives 4.
            // Firmware text with fewer than three parts makes the index throw.
            nSubVer = Convert.ToInt32(strVersion.Split(',')[0].Split('.')[2]);
            return nSubVer;
        }

        /// <summary>
        /// Returns the second comma part. The string needs at least one comma, otherwise indexing
        /// [1] throws.
        /// </summary>
        public static string GetStrDataVer(string strVersion)
        {
            if (strVersion.Length < 1) return "";
            return strVersion.Split(',')[1];
        }

        /// <summary>
        /// Follows the same rules as GetIntArrFwVer, applied to the data part, so "10.2" gives {10,
        /// 2, 0}.
        /// </summary>
        public static int[] GetIntArrDataVer(string strVersion)
        {
            int[] nDataVer = new int[3] { 0, 0, 0 };
            if (strVersion.Length < 1) return nDataVer;
            string strDataVer = GetStrDataVer(strVersion);
            string[] arrDataVer = strDataVer.Split('.');
            for (int i = 0; i < nDataVer.Length && i < arrDataVer.Length; i++)
                int.TryParse(arrDataVer[i], out nDataVer[i]);
            return nDataVer;
        }

        /// <summary>
        /// Returns 0 for null or empty input.
        /// </summary>
        public static GaltaVia.CodeValue GetIntDataVer(string strVersion)
        {
            int nDataVer = 0; // "YYMM"

            if (!string.IsNullOrEmpty(strVersion))
            {
                string strTmpVer = GetStrDataVer(strVersion);
                string[] arrDataVer = strTmpVer.Split('.');

                // A single part is normalised through an int, so "07" gives 7. Two parts are
                // joined with the minor part padded to two digits, so "10.2" gives 1002.
                if (arrDataVer.GetLength(0) == 1)
                {
                    strTmpVer = string.Format("{0}", Convert.ToInt32(arrDataVer[0]));
                }
                else if (arrDataVer.GetLength(0) == 2)
                {
                    strTmpVer = string.Format("{0}{1:D2}", Convert.ToInt32(arrDataVer[0]), Convert.ToInt32(arrDataVer[1]));
                    nDataVer = System.Convert.ToInt32(strTmpVer);
                }

                // With three or more dotted parts, the text is left as it is, for example
                // "10.2.1", and Convert.ToInt32 rejects it.
                nDataVer = System.Convert.ToInt32(strTmpVer);
            }

            return nDataVer;
        }

        /// <summary>
        /// Parses the third comma part as an int. An empty third part gives 0, and a string with
        /// fewer than three comma parts makes the index throw.
        /// </summary>
        public static GaltaVia.CodeValue GetNation(string strVersion)
        {
            int nNation = 0;
            if (!string.IsNullOrEmpty(strVersion))
            {
                if (strVersion.Length < 1)
                    return nNation;

                string strTmpVer = strVersion.Split(',')[2];

                if (strTmpVer.Length < 1)
                    return nNation;

                if (strTmpVer.Length > 0)
                {
                    nNation = Convert.ToInt32(strTmpVer);
                }

                return nNation;
            }

            return nNation;
        }
    }

    /// <summary>
    /// Describes one PLU field as read from the INI schema. LoadConfigFile does not read nOffset,
    /// nUseLP15, nUseLP16, nUseLP16R, nUseCL3000, nUseCN1 or nEnable, so loading leaves them at
    /// their defaults.
    /// </summary>
    public class FieldInfo
    {
        /// <summary>
        /// Key in LibConfig's field map. LoadConfigFile skips any entry whose code is missing or 0.
        /// </summary>
        public System.UInt16 nCode;
        public System.Byte nType;
        /// <summary>
        /// A value of 0 means the field is not in use. GetPluFieldUse lists every field above 0,
        /// and SetPluFieldUse marks fields with 2.
        /// </summary>
        public System.Byte nLevel;
        public System.Byte nDisplay;
        public System.Byte nDisplayIndex;
        public string strName;
        public string strDBFieldName;
        public System.Int16 nLength;
        public System.Int16 nSize;
        public uint nOffset;
        public uint nMin;
        public uint nMax;
        public System.Byte nDec;
        public System.Byte nClass;
        public string strDefault;
        /// <summary>
        /// The 1-based position i of the INI keys "PLU_FIELD{i}_...", used to find a field's LEVEL
        /// key again from its code.
        /// </summary>
        public System.Int16 nIndex;
        public System.Int16 nUseCT100;
        public System.Int16 nUseLP15;
        public System.Int16 nUseLP16;
        public System.Int16 nUseLP16R;
        public System.Int16 nUseCL3000;
        public System.Int16 nUseCL5000;
        public System.Int16 nUseCL5000J;
        public System.Int16 nUseCL5200;
        public System.Int16 nUseCL5500;
        public System.Int16 nUseCL7000;
        public System.Int16 nUseCL7200;
        public System.Int16 nUseCN1;
        public bool nEnable;
        public System.Byte bLogistics;
    };

    /// <summary>
    /// Holds the PLU field schema read from the INI file at ConfigPath. Instance gives a shared
    /// lazily created object, and the public constructor creates separate ones.
    /// </summary>
    public class LibConfig
    {
        /// <summary>
        /// Set to 2 by both constructors; the code here does not read it.
        /// </summary>
        public int UserLevel;
        /// <summary>
        /// Assigned only when LoadConfigFile finds an existing file. InitPluFieldUse and
        /// SetPluFieldUse read from and write to this path.
        /// </summary>
        public string ConfigPath;
        /// <summary>
        /// Maps nCode to its FieldInfo; GetTableSchema hands this same dictionary out.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, FieldInfo> m_mapKindToFieldInfo;

        private static LibConfig m_libConfig { get; set; }


        private static object syncRoot = new object();
        /// <summary>
        /// Uses double-checked locking: the second null test inside the lock stops two threads that
        /// both saw null from each creating an object.
        /// </summary>
        public static LibConfig Instance
        {
            get
            {
                if (m_libConfig == null)
                {
                    lock (syncRoot)
                    {
                        if (m_libConfig == null)
                        {
                            m_libConfig = new LibConfig();
                        }
                    }
                }

                return m_libConfig;
            }
        }

        private LibConfig()
        {
            UserLevel = 2;
            m_mapKindToFieldInfo = new System.Collections.Generic.Dictionary<int, FieldInfo>();
            // ConfigPath is still null at this point, so LoadConfigFile falls back to
            // Default.GetConfigPathName().
            LoadConfigFile(ConfigPath);
        }

        public LibConfig(string strPathName)
        {
            if (m_mapKindToFieldInfo == null)
                m_mapKindToFieldInfo = new Dictionary<int, FieldInfo>();
            UserLevel = 2;
            LoadConfigFile(strPathName);
        }

        private System.Collections.Generic.Dictionary<string, string> m_dicPLUHeaderCaption = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>
        /// For every field, looks up its strDBFieldName in the "PLUForm" section of the given INI
        /// file. A non-empty value replaces strName, and fields without a value keep their names.
        /// </summary>
        public void ReMakeFieldNameInFieldInfoDICFromPLUCpationFile(string strPLUCaptionFilePath)
        {
            string strData = string.Empty;

            foreach (KeyValuePair<int, FieldInfo> item in this.m_mapKindToFieldInfo)
            {
                strData = INIHandler.GetIniStrValue("PLUForm", item.Value.strDBFieldName, string.Empty, strPLUCaptionFilePath);

                if (string.IsNullOrEmpty(strData))
                {
                    continue;
                }

                // Only a property of the FieldInfo changes, not the dictionary itself, so this
                // assignment inside the foreach does not invalidate the enumeration.
                item.Value.strName = strData;
            }
        }

        /// <summary>
        /// Returns 1 only when more than one field is loaded. A missing file, a count below 1, or a
        /// single loaded field gives 0.
        /// </summary>
        public int LoadConfigFile(string strPathName)
        {
            int nRet = 0;
            string strValue = "";
            string strKeyEXT = "", strEXT = "";

            if (string.IsNullOrEmpty(strPathName))
            {
                strPathName = Default.GetConfigPathName();
            }

            // Returning here keeps ConfigPath and the existing map unchanged.
            if (File.Exists(strPathName) == false)
                return nRet;

            ConfigPath = strPathName;

            string strPLUCaptionFilePath = Default.GetPLUIniPathName();

            strValue = INIHandler.GetIniStrValue("FILE_INFO", "KEY_LIST", string.Empty, ConfigPath);
            strValue = strValue.Split(',')[0];

            strKeyEXT = strEXT = strValue;
            strValue = "";
            strValue = INIHandler.GetIniStrValue("FILE_INFO", "MODEL_LIST", string.Empty, ConfigPath);
            strValue = strValue.Split(',')[0];
            // The section name is the first KEY_LIST entry, an underscore, and the first
            // MODEL_LIST entry, and the count key is that first KEY_LIST entry followed by
            // "_ITEM_COUNT". So "PLU,..." and "CL5000,..." give section "PLU_CL5000" and key
            // "PLU_ITEM_COUNT". InitPluFieldUse and SetPluFieldUse build the same names.
            strEXT = strEXT + "_" + strValue;

            int nCount = 0;
            strKeyEXT = strKeyEXT + "_ITEM_COUNT";

            strValue = "";
            strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
            if (strValue.Length > 0)
                nCount = Convert.ToInt32(strValue);

            if (1 > nCount)
                return nRet;

            // Clearing only after a positive count is read means an empty or zero count leaves the
            // previous schema in place. If the map came from SetTableSchema, the caller's
            // dictionary is cleared as well.
            if (m_mapKindToFieldInfo.Count > 0)
                m_mapKindToFieldInfo.Clear();

            for (int i = 1; i <= nCount; i++)
            {
                FieldInfo field = new FieldInfo();
                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "CODE");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (strValue.Length > 0)
                    field.nCode = Convert.ToUInt16(strValue);

                // An empty CODE value leaves nCode at 0, so that entry is skipped. Its position i
                // is still used up, so nIndex values may have gaps.
                if (field.nCode < 1)
                    continue;

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "DBFIELD");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (strValue.Length > 0)
                    field.strDBFieldName = strValue;

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "NAME");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                // strName and strDefault take the returned text even when it is empty, whereas the
                // numeric keys keep their defaults when empty.
                field.strName = strValue;

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "SIZE");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (strValue.Length > 0)
                    field.nSize = Convert.ToInt16(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "LENG");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (strValue.Length > 0)
                    field.nLength = Convert.ToInt16(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "MIN");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (strValue.Length > 0)
                    field.nMin = Convert.ToUInt32(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "MAX");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (strValue.Length > 0)
                    field.nMax = Convert.ToUInt32(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "DEC");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (strValue.Length > 0)
                    field.nDec = Convert.ToByte(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "LEVEL");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (strValue.Length > 0)
                    field.nLevel = Convert.ToByte(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "DISPLAY");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (strValue.Length > 0)
                    field.nDisplay = Convert.ToByte(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "DISPLAYINDEX");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (strValue.Length > 0)
                    field.nDisplayIndex = Convert.ToByte(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "DEFAULT");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                field.strDefault = strValue;

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "DATATYPE");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (strValue.Length > 0)
                    field.nType = Convert.ToByte(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "DATACLASS");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (strValue.Length > 0)
                    field.nClass = Convert.ToByte(strValue);

                /****************************************************	
                logistics from iniFile
                ****************************************************/
                strValue = string.Empty;
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "LOGISTICS");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (strValue.Length > 0)
                {
                    field.bLogistics = strValue.StringConvertTo<byte>(0);
                }

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "CT100");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                // An empty model flag counts as "0". A non-numeric flag makes Convert.ToInt16
                // throw, which aborts the load partway through.
                if (string.IsNullOrEmpty(strValue))
                    strValue = "0";
                field.nUseCT100 = Convert.ToInt16(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "CL5000");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (string.IsNullOrEmpty(strValue))
                    strValue = "0";
                field.nUseCL5000 = Convert.ToInt16(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "CL5000J");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (string.IsNullOrEmpty(strValue))
                    strValue = "0";
                field.nUseCL5000J = Convert.ToInt16(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "CL5200");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (string.IsNullOrEmpty(strValue))
                    strValue = "0";
                field.nUseCL5200 = Convert.ToInt16(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "CL5500");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (string.IsNullOrEmpty(strValue))
                    strValue = "0";
                field.nUseCL5500 = Convert.ToInt16(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "CL7000");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (string.IsNullOrEmpty(strValue))
                    strValue = "0";
                field.nUseCL7000 = Convert.ToInt16(strValue);

                strValue = "";
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "CL7200");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (string.IsNullOrEmpty(strValue))
                    strValue = "0";
                field.nUseCL7200 = Convert.ToInt16(strValue);

                field.nIndex = (short)i;
                // Dictionary.Add throws ArgumentException if two entries share a code, which
                // leaves the map partly filled.
                m_mapKindToFieldInfo.Add(field.nCode, field);
            }

            if (m_mapKindToFieldInfo.Count > 1)
            {
                nRet = 1;
            }

            return nRet;
        }

        /// <summary>
        /// Stores the caller's dictionary itself, so later changes made through either reference,
        /// including LoadConfigFile clearing it, affect both.
        /// </summary>
        public void SetTableSchema(System.Collections.Generic.Dictionary<int, FieldInfo> dicSchema)
        {
            m_mapKindToFieldInfo = dicSchema;
        }

        /// <summary>
        /// nKind does not affect the result. The live map is returned, so changes made by the
        /// caller change the schema.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, FieldInfo> GetTableSchema(int nKind)
        {
            return m_mapKindToFieldInfo;
        }

        /// <summary>
        /// Codes below 1 give null. Any other code that is not in the map makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public FieldInfo GetFieldInfo(int nKind)
        {
            FieldInfo nodeField = null;

            if (nKind < 1)
                return nodeField;

            nodeField = m_mapKindToFieldInfo[nKind];

            return nodeField;
        }

        /// <summary>
        /// nType does not affect the result. BitConverter reads in machine byte order, so on a
        /// little-endian host {0x34, 0x12} of size 2 gives 4660. Sizes other than 1, 2 and 4 give
        /// 0.
        /// </summary>
        public static int GetInteager(int nType, int nSize, byte[] btValue)
        {
            int refValue = 0;

            switch (nSize)
            {
                case 1:
                    // A single byte is read unsigned, so 0xFF gives 255, while {0xFF, 0xFF} with
                    // size 2 is sign-extended to -1.
                    refValue = btValue[0];
                    break;
                case 2:
                    refValue = BitConverter.ToInt16(btValue, 0);
                    break;
                case 4:
                    refValue = BitConverter.ToInt32(btValue, 0);
                    break;
            }

            return refValue;
        }

        /// <summary>
        /// Resets every field whose INI LEVEL is exactly 2 back to 0, both in the file and in
        /// memory. Levels such as 1 are left alone. Returns 1 unless the file is missing or the
        /// item count is below 1.
        /// </summary>
        private int InitPluFieldUse()
        {
            int nRet = 0;

            if (File.Exists(ConfigPath) == false)
                return nRet;

            string strKeyEXT = "", strEXT = "";

            string strValue = INIHandler.GetIniStrValue("FILE_INFO", "KEY_LIST", string.Empty, ConfigPath);
            strValue = strValue.Split(',')[0];

            strKeyEXT = strEXT = strValue;
            strValue = "";
            strValue = INIHandler.GetIniStrValue("FILE_INFO", "MODEL_LIST", string.Empty, ConfigPath);
            strValue = strValue.Split(',')[0];
            strEXT = strEXT + "_" + strValue;

            int nCount = 0;
            string strTemp = "";
            strKeyEXT = strKeyEXT + "_ITEM_COUNT";

            strValue = "";
            strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
            if (strValue.Length > 0)
                nCount = Convert.ToInt32(strValue);

            if (1 > nCount)
                return nRet;

            string strKeyLEVEL;

            for (int i = 1; i <= nCount; i++)
            {
                strKeyLEVEL = string.Format("{0}{1}_{2}", "PLU_FIELD", i, "LEVEL");
                strTemp = INIHandler.GetIniStrValue(strEXT, strKeyLEVEL, string.Empty, ConfigPath);
                if (!string.IsNullOrEmpty(strTemp) && Convert.ToInt32(strTemp) == 2)
                {
                    //강제로 꺼버리기
                    INIHandler.SetIniValue(strEXT, strKeyLEVEL, "0", ConfigPath);
                    // The map is keyed by code, not by position, so the matching in-memory field
                    // is found by nIndex.
                    foreach (FieldInfo field in m_mapKindToFieldInfo.Values.Where(f => f.nIndex == i)) field.nLevel = 0;
                }
            }
            nRet = 1;

            return nRet;
        }

        /// <summary>
        /// 저울에 올릴 필드를 정하고 ini파일 갱신
        /// </summary>
        /// <param name="arrField">저울설정파일에 Level을 2로 수정해야할 번호리스트</param>
        public int SetPluFieldUse(List<int> arrField)
        {
            // Resets every level-2 field to 0 first, then marks each code in arrField whose LEVEL
            // is exactly 0. Example: fields A, B and C at levels 2, 0 and 1, with arrField naming
            // B and C, end up at 0, 2 and 1.
            int nRet = 0;

            if (File.Exists(ConfigPath) == false)
                return nRet;

            if (this.InitPluFieldUse() != 1)
                return nRet;

            string strKeyEXT = null, strEXT = null;

            string strValue = INIHandler.GetIniStrValue("FILE_INFO", "KEY_LIST", string.Empty, ConfigPath);
            strValue = strValue.Split(',')[0];

            strKeyEXT = strEXT = strValue;
            strValue = "";
            strValue = INIHandler.GetIniStrValue("FILE_INFO", "MODEL_LIST", string.Empty, ConfigPath);
            strValue = strValue.Split(',')[0];
            strEXT = strEXT + "_" + strValue;

            foreach (int item in arrField)
            {
                // Every code in arrField must be in the map, or the indexer throws; writes already
                // made for earlier codes remain in the file.
                strKeyEXT = string.Format("{0}{1}_{2}", "PLU_FIELD", m_mapKindToFieldInfo[item].nIndex, "LEVEL");
                strValue = INIHandler.GetIniStrValue(strEXT, strKeyEXT, string.Empty, ConfigPath);
                if (!string.IsNullOrEmpty(strValue) && Convert.ToInt32(strValue) == 0)
                {
                    INIHandler.SetIniValue(strEXT, strKeyEXT, "2", ConfigPath);
                    m_mapKindToFieldInfo[item].nLevel = 2;
                }
            }

            nRet = 1;
            return nRet;
        }

        /// <summary>
        /// Always returns 1. It lists the codes of the fields whose level is above 0.
        /// </summary>
        public int GetPluFieldUse(out List<int> arrField)
        {
            arrField = new List<int>();
            arrField.Clear();

            foreach (KeyValuePair<int, FieldInfo> item in m_mapKindToFieldInfo)
            {
                // Includes fields at any level above 0, not only those marked 2 by SetPluFieldUse,
                // in the map's enumeration order.
                if (item.Value.nLevel > 0)
                    arrField.Add(item.Key);
            }

            return 1;
        }
    }
}
