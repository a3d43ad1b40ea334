/*
 * Keeps a static, process-wide cache of scales loaded from the main database and offers lookup
 * dictionaries for setup screens. LoadScaleInfoFromDB queries rows for the network type stored in
 * the START_UP section of the config file, turns each TCP/IP or serial row into a ScaleInfo with a
 * key, and appends it to the cache. GetScaleList loads lazily when the cache is empty. The
 * model-code dictionary is rebuilt on each call because its contents depend on the current
 * country. The port and speed dictionaries are filled once and then reused.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using System.IO.Ports;

using DBManager;
using AlteVik.AppDefines;
using AlteVik.DBInfo;

namespace AlteVik.AppScale
{
    public static class ScaleManager
    {
        static Dictionary<int,string> m_dicStrScaleTypeToValue = new Dictionary<int,string>();
        static Dictionary<string, int> m_dicStrModelToValue = new Dictionary<string, int>();
        static Dictionary<string, string> m_dicStrPortToValue = new Dictionary<string, string>();
        static Dictionary<string, int> m_dicSerialPortSpeedValue = new Dictionary<string, int>();

        #region Scale List
        /// <summary>
        /// Shared by every caller. GetScaleList hands out this list itself, so changes made through
        /// the returned list alter the cache.
        /// </summary>
        static List<ScaleInfo> m_lstScale = new List<ScaleInfo>();
      
        public static void InitScaleInfo()
        {
            LoadScaleInfoFromDB();
        }

        /// <summary>
        /// Loads from the database only while the cache is empty. An empty query result leaves it
        /// empty, so the database is queried again on the next call.
        /// </summary>
        public static List<ScaleInfo> GetScaleList()
        {            
            if (m_lstScale.Count == 0)
            {
                InitScaleInfo();
            }            
            return m_lstScale;
        }

        public static int InitScaleList()
        {
            m_lstScale.Clear();

            return 1;
        }

        /// <summary>
        /// Appends rows to the cache. The cache is cleared only when the query returns rows, so a
        /// failed open, a failed query or an empty result keeps the previous list unchanged.
        /// </summary>
        public static void LoadScaleInfoFromDB()
        {
            int nDBIndex = 0;
            string strResult = string.Empty;

            DataTable dtScaleInfo;
            CDBManager mDbManager = new CDBManager();
            if (mDbManager.OpenDB((byte)AppDatabase.GetMainDBConnectionType(), (byte)AppDatabase.GetMainDatabaseType(), AppDatabase.AppDBConnectInfo(), ref nDBIndex) == 1)
            {
                ArrayList arrCondition = new ArrayList();
                arrCondition.Add((int)ScaleNetworkType);

                // The current ScaleNetworkType is the sole query condition, so only scales of the
                // configured network type are loaded.
                if (mDbManager.SelectCmd(nDBIndex, 1006001, 2, arrCondition, out dtScaleInfo) == 1)
                {
                    if (Convert.IsDBNull(dtScaleInfo) == false && dtScaleInfo.Rows.Count > 0)
                    {
                        InitScaleList();
                        
                        foreach (DataRow dtRow in dtScaleInfo.Rows)
                        {
                            ScaleInfo stScale = new ScaleInfo();

                            // Unboxing cast: the CommType column must hold a value of the enum's
                            // underlying type, or this line throws.
                            stScale.ScaleCommType = (ScaleNetworkType)dtRow["CommType"];
                            stScale.strModel = dtRow["Model"].ToString();
                            stScale.nType = Convert.ToInt32(dtRow["ModelType"].ToString());
                            stScale.strName = dtRow["ScaleName"].ToString();
                            stScale.strVersion = SetScaleVersion(dtRow);
                            stScale.strCountry = dtRow["Country"].ToString();
                            stScale.nCategory = Convert.ToInt32(dtRow["Category"].ToString());

                            if (stScale.ScaleCommType == ScaleNetworkType.TCPIP)
                            {
                                stScale.strIPAddress = dtRow["IPAddress"].ToString();
                                stScale.nTcpPort = Convert.ToInt32(dtRow["TCPPort"].ToString());

                                // The key joins IP and port with an underscore; host "A" on port
                                // 20 gives "A_20". Serial scales use the port name alone as the
                                // key.
                                stScale.strScaleKey = string.Format("{0}_{1}", stScale.strIPAddress, stScale.nTcpPort);
                                if (dtRow.Table.Columns.Contains("ID"))
                                {
                                    stScale.id = dtRow["ID"].ToString().ConvertTo<int>(0);
                                }                               
                            }                            
                            else if (stScale.ScaleCommType == ScaleNetworkType.SerialPort)
                            {
                                stScale.strSerialPort = dtRow["SerialPort"].ToString();
                                stScale.nBaudrate = Convert.ToInt32(dtRow["Speed"].ToString());
                                // A stored speed of 0 is replaced with 57600 before use.
                                if (stScale.nBaudrate == 0)
                                {
                                    stScale.nBaudrate = 57600;
                                }
                                stScale.nParity = Convert.ToInt32(dtRow["Parity"].ToString());
                                stScale.nDataBit = Convert.ToInt32(dtRow["DataBit"].ToString());
                                stScale.nStopBit = Convert.ToInt32(dtRow["StopBit"].ToString());

                                stScale.strScaleKey = stScale.strSerialPort;
                            }
                            else
                            {
                                // Rows whose comm type is neither TCP/IP nor serial are left out
                                // of the cache.
                                continue;
                            }

                            AddScaleToList(stScale);
                        }                                                
                    }
                }

                mDbManager.CloseDB(nDBIndex);
            }
        }

        /// <summary>
        /// Returns "Ver1,Ver2,country", or an empty string if any of the three columns is missing.
        /// For example, Ver1 "2", Ver2 "10" and country 7 give "2,10,7".
        /// </summary>
        private static string SetScaleVersion(DataRow dtRow)
        {
            string strResult = string.Empty;
            int nCountry = 0;
            if (dtRow.Table.Columns.Contains("Ver1") == true &&
                dtRow.Table.Columns.Contains("Ver2") == true &&
                dtRow.Table.Columns.Contains("Country") == true)
            {
                nCountry = Convert.ToInt32(dtRow["Country"].ToString());

                // Some country numbers are rewritten for the current application country. Under KZ
                // a stored 5 becomes 109; under MN a 3 or 6 becomes 142; under AM a 5 becomes 11.
                if (AppInformation.AppCountryCode == AppCountryCodeName.KZ && nCountry == 5)	//kazakhstan
                {
                    nCountry = 109;
                }
                else if (AppInformation.AppCountryCode == AppCountryCodeName.MN)	//mongolia
                {
                    if (nCountry == 3 || nCountry == 6)
                    {
                        nCountry = 142;
                    }
                }
                else if (AppInformation.AppCountryCode == AppCountryCodeName.AM & nCountry == 5)		//armenia
                {
                    nCountry = 11;
                }

                strResult = string.Format("{0},{1},{2}", dtRow["Ver1"].ToString(), dtRow["Ver2"].ToString(), nCountry);
            }
            return strResult;
        }

        /// <summary>
        /// Stores the caller's list itself as the cache, without copying it, and returns its count.
        /// </summary>
        public static int SetScaleList(List<ScaleInfo> lstScale)
        {
            m_lstScale = lstScale;
            return m_lstScale.Count();
        }

        public static int AddScaleToList(ScaleInfo stScale)
        {
            m_lstScale.Add(stScale);
            return m_lstScale.Count();
        } 
        #endregion Scale List

        /// <summary>
        /// The getter reads the value from the config file, defaulting to TCPIP. The setter writes
        /// to the same section and key but passes no file path.
        /// </summary>
        public static ScaleNetworkType ScaleNetworkType
        {
            get
            { return (ScaleNetworkType)WinAPI.GetInIIntValue(AppINIString.SESSION_SCALE, AppINIString.KEY_NETTYPE, ((int)ScaleNetworkType.TCPIP).ToString(), AppPath.AppConfigFilePath); }
            set
            { WinAPI.SetInIValue(AppINIString.SESSION_SCALE, AppINIString.KEY_NETTYPE, ((int)value).ToString()); }
        }

        /// <summary>
        /// Cleared and refilled on each call, so the result follows the current AppCountryCode.
        /// Under CN only three names are mapped, and a name can carry a different code there than
        /// in the default set.
        /// </summary>
        public static Dictionary<string, int> GetDicScaleModel()
        {
            m_dicStrModelToValue.Clear();
            switch (AppInformation.AppCountryCode)
            {
                case AppCountryCodeName.CN:
                    {
                        m_dicStrModelToValue.Add("CL3000", 5200);
                        m_dicStrModelToValue.Add("CL5000", 5500);
                        m_dicStrModelToValue.Add("CL7200", 7200);
                    }
                    break;

                default:
                    {
                        m_dicStrModelToValue.Add("CL3000", 3000);
                        m_dicStrModelToValue.Add("CL5000", 5000);
                        m_dicStrModelToValue.Add("CL5000J", 5010);
                        m_dicStrModelToValue.Add("CL5200", 5200);
                        m_dicStrModelToValue.Add("CL5200J", 5210);
                        m_dicStrModelToValue.Add("CL5500", 5500);
                        m_dicStrModelToValue.Add("CL7200", 7200);
                        m_dicStrModelToValue.Add("CN1", 6000);
                    }
                    break;
            }
            
            return m_dicStrModelToValue;

        }

        /// <summary>
        /// Names not found for the current country give 5000.
        /// </summary>
        public static int GetScaleModelCodeByName(string strModelName)
        {
            int nModelValue = 5000;
            GetDicScaleModel();
            if (m_dicStrModelToValue.Count > 0)
            {
                if (m_dicStrModelToValue.ContainsKey(strModelName))
                {
                    nModelValue = m_dicStrModelToValue[strModelName];
                }
            }

            return nModelValue;
        }

        /// <summary>
        /// Filled only the first time ports are found. Ports added later are not listed, while an
        /// empty result is retried on the next call.
        /// </summary>
        public static Dictionary<string, string> GetDicSerialPoirtName()
        {
            if (m_dicStrPortToValue.Count == 0)
            {
                string[] strPortNames = SerialPort.GetPortNames();
                foreach (string strPort in strPortNames)
                {
                    m_dicStrPortToValue.Add(strPort, strPort);
                }
            }

            return m_dicStrPortToValue;
        }

        /// <summary>
        /// Built fresh each call so the captions follow the currently loaded caption language. Keys
        /// 0 to 5 are the stored scale-type values.
        /// </summary>
        public static Dictionary<int,string> GetDicScaleType()
        {
            return new Dictionary<int, string>()
                {
                    {0, AppFunctions.GetCaption(AppCaptionCategory.ScaleSetForm, "TYPE_NONE", "None")},
                    {1, AppFunctions.GetCaption(AppCaptionCategory.ScaleSetForm, "TYPE_BENCH", "Bench")},
                    {2, AppFunctions.GetCaption(AppCaptionCategory.ScaleSetForm, "TYPE_POLE_U", "Pole(U)")},
                    {3, AppFunctions.GetCaption(AppCaptionCategory.ScaleSetForm, "TYPE_HANGING", "Hanging")},
                    {4, AppFunctions.GetCaption(AppCaptionCategory.ScaleSetForm, "TYPE_SELF", "Self")},
                    {5, AppFunctions.GetCaption(AppCaptionCategory.ScaleSetForm, "TYPE_DOUBLE", "Double Body")},
                };
        }

        /// <summary>
        /// Filled once. The text keys are the rates as shown to the user, mapped to the integer
        /// baud rates.
        /// </summary>
        public static Dictionary<string, int> GetSerialPortSpeed()
        {
            if (m_dicSerialPortSpeedValue.Count == 0)
            {
                m_dicSerialPortSpeedValue.Add("9600", 9600);
                m_dicSerialPortSpeedValue.Add("19200", 19200);
                m_dicSerialPortSpeedValue.Add("38400", 38400);
                m_dicSerialPortSpeedValue.Add("57600", 57600);
                m_dicSerialPortSpeedValue.Add("115200", 115200);
            }
            
            return m_dicSerialPortSpeedValue;
        }
    }
}
