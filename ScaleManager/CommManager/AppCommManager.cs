/*
 * Runs a data transfer between the application and one or more scales behind a modal progress
 * window. SendTransData records the direction, data type, payload and item count in
 * m_CommTransInfo, then sets up and shows the window. The window's Start action calls
 * ProcOpenScale, which opens each listed scale over serial, TCP or FTP through the Scales library
 * and registers a CScaleSendInfo per scale key. ProcStartSendDataToScale and
 * ProcNextSendDataToScale then send frames for one scale, advancing its data index until no frames
 * remain. When the window is disposed, stored results of uploads are raised through
 * OnReceiveDataFromScale, and an InitCommLibrary overload must have run before any scale is
 * opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GaltaVia;
using Zaldetor;
using Zaldetor.ZaldetorIOLib;
using AlteVik;
using AlteVik.AppDefines;
using AlteVik.AppScale;
using GaltaVia.Data.Structure;

namespace CommManager
{
    public partial class AppCommManager
    {
        #region Variate

        /// <summary>
        /// Data type of the latest SendTransData call; the transfer steps below read
        /// m_CommTransInfo.DataType rather than this field.
        /// </summary>
        private DataType m_dataType = DataType.Unknown;

        /// <summary>
        /// Communication library instance, created once by whichever InitCommLibrary overload runs
        /// first and used for every open, close and config reload; while it is null ResetConfigFile
        /// returns 0 and ProcCloseScale does nothing.
        /// </summary>
        private Zaldetor.ZaldetorIOLib.Scales m_clScales;
        /// <summary>
        /// Progress window of the current transfer, built lazily in SendTransData and set back to
        /// null by the Close action, so the transfer after a close gets a fresh window.
        /// </summary>
        private frmTransmit m_wndStatus;

        /// <summary>
        /// Set true by the Cancel action and cleared by Start, so each new run begins uncancelled.
        /// </summary>
        private bool m_isTransCancel;

        public delegate void ReceiveDataHandler(StRecvDataFromScale arrRecvData);
        /// <summary>
        /// Raised from the window's Disposed handler with each scale's stored result after an
        /// Upload or UploadAll.
        /// </summary>
        public event ReceiveDataHandler OnReceiveDataFromScale;

        //서브메뉴에서 '전체선택' 체크상태로 설정
        public delegate void SetSelectAllCheckboxHandler();
        /// <summary>
        /// Static, so subscribers are shared by all instances; SendTransData raises it for
        /// KeyV2AllKeyFile transfers.
        /// </summary>
        public static event SetSelectAllCheckboxHandler SetSelectCheckbox;
        /// <summary>
        /// Shared by every step of a transfer: direction, data type, payload, network type and item
        /// count; each SendTransData call overwrites it through ProcMakeSendInfo.
        /// </summary>
        private CCommTransInfo m_CommTransInfo; // 전송 정보
        /// <summary>
        /// Keyed by scale key and holding only scales whose open succeeded or is in progress; this
        /// is the set ProcCloseScale closes and the Disposed handler walks.
        /// </summary>
        private Dictionary<string, CScaleSendInfo> m_mapScaleSendInfo; // scale 별 전송정보
        /// <summary>
        /// Keyed by scale key like the send map; the Disposed handler reports only keys found in
        /// both maps.
        /// </summary>
        private Dictionary<string, StRecvDataFromScale> m_mapScaleRecvData; // scale 별 전송 결과
        Dictionary<DataSubMenuCode, string> m_mapDataMenuList = AlteVik.AppInformation.GetDataSubMenuList();
        /// <summary>
        /// Store submenu captions; ProcOpenScale uses the Nutri entry for its processing status
        /// text.
        /// </summary>
        Dictionary<StoreSubMenuCode, string> m_mapStoreMenuList = AlteVik.AppInformation.GetStoreSubMenuList();

        #endregion Variate

        /// <summary>
        /// Does no setup; an InitCommLibrary overload must be called before a transfer starts,
        /// because ProcOpenScale uses m_clScales directly.
        /// </summary>
        public AppCommManager()
        {

        }

        #region Public Function
        /// <summary>
        /// Creates the library with language 0 and the application's PLU schema file, and wires the
        /// data and state callbacks. If an instance already exists nothing changes, and 1 is
        /// returned either way.
        /// </summary>
        public int InitCommLibrary()
        {
            int nRet = 1;
            if (m_clScales == null)
            {
                m_clScales = new Zaldetor.ZaldetorIOLib.Scales(0, AlteVik.AppPath.AppPLUSchemaFile,
                 new DataReceiveDelegate(OnDataRecvFromClient), new DataReceiveDelegate(OnStateRecvFromClient));
            }


            return nRet;
        }

        /// <summary>
        /// Like the parameterless overload, but with a caller-chosen language and config path, and
        /// it also registers the nutrition-database callback. If the other overload ran first, the
        /// existing instance is kept and this callback is never registered.
        /// </summary>
        public int InitCommLibrary(int nLanguage, string strPLUConfigFilePath)
        {
            int nRet = 1;
            if (m_clScales == null)
            {
                m_clScales = new Zaldetor.ZaldetorIOLib.Scales(nLanguage, strPLUConfigFilePath, new DataReceiveDelegate(OnDataRecvFromClient), new DataReceiveDelegate(OnStateRecvFromClient), new DtNutriDataRecvFromDBDelegate(OnDtNutriDataRecvFromDB));
            }
            return nRet;
        }
       /// <summary>
       /// Reloads the library configuration from the given path and passes LoadConfig's result
       /// back; returns 0 when the library has not been created yet.
       /// </summary>
       public int ResetConfigFile( string strPLUConfigFilePath)
         {
             int nRet = 0;
             if (m_clScales != null)
             {
                 nRet = m_clScales.LoadConfig(strPLUConfigFilePath);
             }
             return nRet;
         }
        /// <summary>
        /// Order matters here: ProcMakeSendInfo must fill m_CommTransInfo before the title, range
        /// and counts are read from it, and the maps must be cleared before the window opens,
        /// because its Start action fills them. ShowDialog blocks until the window closes, and the
        /// method returns 0 in every case.
        /// </summary>
        public int SendTransData(TransType trType, DataType dataType, object obData)
        {
            int nRet = 0;
            m_dataType = dataType;

            // Handlers are attached only when the window is created, so a window reused across
            // calls is not subscribed twice.
            if (m_wndStatus == null)
            {
                m_wndStatus = new frmTransmit();
                m_wndStatus.OnAction += new frmTransmit.delAction(StatusWnd_OnAction);
                m_wndStatus.Disposed += new EventHandler(m_wndStatus_Disposed);
            }

            ProcMakeSendInfo(trType, dataType, obData);

            m_wndStatus.Text = GetTransTitle(m_CommTransInfo.TransType, m_CommTransInfo.DataType);
            m_wndStatus.SetTransType(trType);

            // A single-record DGetRecord keeps a one-step progress range, but nMaxCount is raised
            // to 2 after the range is set. For example, with nMaxCount 1 the bar runs 0..1 while
            // ProcStartSendDataToScale later copies 2 into the scale's nTotalDataCount.
            if (m_CommTransInfo.DataType == DataType.DGetRecord && m_CommTransInfo.nMaxCount == 1)
            {
                m_wndStatus.SetRange(0, m_CommTransInfo.nMaxCount);
                m_CommTransInfo.nMaxCount = 2;
            }
            else
            {                
                m_wndStatus.SetRange(0, m_CommTransInfo.nMaxCount);
            }


            // Key-file transfers hide the item counter: KeyV2KeyFile only when uploading, and
            // KeyV2AllKeyFile always, which also turns on multi-upload and raises
            // SetSelectCheckbox.
            switch (dataType)
            {
                case DataType.KeyV2KeyFile:
                    if (trType == TransType.Upload)
                    {
                        m_wndStatus.ShowCount(false);
                    }
                    break;
                case DataType.KeyV2AllKeyFile:
                    m_wndStatus.UseMultiUpload = true;
                    m_wndStatus.ShowCount(false);
                    SetSelectCheckbox();
                    break;
            }

            // Clears both per-scale maps, so a window closed without Start gives the Disposed
            // handler no scales from an earlier run to report.
            InitScaleList();


            // The window receives every scale known to ScaleManager, and its Start action passes a
            // ScaleInfo list back to ProcOpenScale.
            m_wndStatus.SetScaleList(AlteVik.AppScale.ScaleManager.GetScaleList());

            m_wndStatus.ShowDialog();

            return nRet;
        }

        /// <summary>
        /// Creates the two per-scale maps on first use and empties them on every call.
        /// </summary>
        private void InitScaleList()
        {
            if (m_mapScaleSendInfo == null)
            {
                m_mapScaleSendInfo = new Dictionary<string, CScaleSendInfo>();

            }
            if (m_mapScaleRecvData == null)
            {
                m_mapScaleRecvData = new Dictionary<string, StRecvDataFromScale>();
            }

            m_mapScaleSendInfo.Clear();
            m_mapScaleRecvData.Clear();
        }

        /// <summary>
        /// Runs when the window is disposed, which the Close action triggers. For Upload and
        /// UploadAll it raises OnReceiveDataFromScale once per opened scale that has a stored
        /// result; other transfer types raise nothing. It relies on m_CommTransInfo and both maps
        /// having been set up by SendTransData.
        /// </summary>
        void m_wndStatus_Disposed(object sender, EventArgs e)
        {
            if (m_CommTransInfo.TransType == TransType.UploadAll || m_CommTransInfo.TransType == TransType.Upload)
            {
                foreach (string strKey in m_mapScaleSendInfo.Keys)
                {
                    if (m_mapScaleRecvData.ContainsKey(strKey))
                    {
                        if (OnReceiveDataFromScale != null)
                            OnReceiveDataFromScale(m_mapScaleRecvData[strKey]);
                    }
                }
            }

        }
        #endregion Public Function

        #region Private Function

        /// <summary>
        /// Looks up a localized caption by direction, with the English text as fallback; Upload and
        /// UploadAll share one caption, and any other type gets the generic status title.
        /// </summary>
        private string GetTransTitle(TransType nTransType, DataType nDataType)
        {
            string strTemp = string.Empty;
            string strFrm = string.Empty;

            switch (nTransType)
            {
                case TransType.Download:
                    strTemp = AppFunctions.GetCaption(AppCaptionCategory.CommManager, "TITLE_DOWNLOAD", "Download");
                    break;

                case TransType.Upload:
                    strTemp = AppFunctions.GetCaption(AppCaptionCategory.CommManager, "TITLE_UPLOAD", "Upload");
                    break;

                case TransType.DeleteOne:
                    strTemp = AppFunctions.GetCaption(AppCaptionCategory.CommManager, "TITLE_DELETE", "Delete");
                    break;

                case TransType.DeleteAll:
                    strTemp = AppFunctions.GetCaption(AppCaptionCategory.CommManager, "TITLE_DELETEALL", "Delete All");
                    break;

                case TransType.UploadAll:
                    strTemp = AppFunctions.GetCaption(AppCaptionCategory.CommManager, "TITLE_UPLOAD", "Upload");
                    break;

                default:
                    strTemp = AppFunctions.GetCaption(AppCaptionCategory.CommManager, "TITLE_DEFAULT", "Communication Status");
                    break;
            }

            // A format with a single placeholder returns the caption unchanged.
            return string.Format("{0}", strTemp);
        }

        /// <summary>
        /// Resets and refills the shared transfer description, then sets nMaxCount with the counter
        /// that matches the direction. NetType is assigned before the counters run, because their
        /// DWorkRequest rule reads it. Always returns 0.
        /// </summary>
        private int ProcMakeSendInfo(TransType transType, DataType dataType, object obData)
        {
            int nRet = 0;
            if (m_CommTransInfo == null)
            {
                m_CommTransInfo = new CCommTransInfo();
            }

            m_CommTransInfo.Reset();

            m_CommTransInfo.TransType = transType;
            m_CommTransInfo.DataType = dataType;
            m_CommTransInfo.Data = obData;

            // Two data type codes always go over FTP; every other type uses the network type
            // configured in ScaleManager.
            if ((int)dataType == 1005 || (int)dataType == 2027)
            {
                m_CommTransInfo.NetType = ScaleNetworkType.FTP;
            }
            else
            {
                m_CommTransInfo.NetType = AlteVik.AppScale.ScaleManager.ScaleNetworkType;
            }

            // Download and DeleteOne use the download counting rules, Upload and UploadAll the
            // upload rules, DeleteAll a fixed count, and any other direction gets 0.
            switch (m_CommTransInfo.TransType)
            {
                case TransType.Download:
                case TransType.DeleteOne:
                    m_CommTransInfo.nMaxCount = GetDataMaxCount4Download(dataType, obData);
                    break;

                case TransType.Upload:
                case TransType.UploadAll:
                    m_CommTransInfo.nMaxCount = GetDataMaxCount4Upload(dataType, obData);
                    break;

                case TransType.DeleteAll:
                    m_CommTransInfo.nMaxCount = GetDataMaxCount(dataType);
                    break;

                default:
                    m_CommTransInfo.nMaxCount = 0;
                    break;
            }
            return nRet;
        }

        /// <summary>
        /// Fixed count for DeleteAll that ignores the payload: 1 for one data type code and 100 for
        /// every other.
        /// </summary>
        private int GetDataMaxCount(DataType dataType)
        {
            int nRet = 0;

            if ((int)dataType == 1002)
            {
                nRet = 1;
            }
            else
            {
                nRet = 100;
            }

            return nRet;
        }

        /// <summary>
        /// Counts the items a download or single delete will move; the result sets the progress
        /// range and each scale's total. A null payload gives 0.
        /// </summary>
        private int GetDataMaxCount4Download(DataType dataType, object obData)
        {
            int nRet = 0;

            if (obData == null)
            {
                nRet = 0;
                return nRet;
            }

            switch (dataType)
            {
                #region Default

                // For these types an array payload counts one item per element, and any other
                // payload counts as one. BaseType is System.Array for any array type, so a
                // string[3] gives 3 and a single object gives 1.
                case DataType.DGetRecordCount:
                case DataType.KeyV2KeyFile:
                case DataType.KeyV2AllKeyFile:
                case DataType.KeyV2DelReserve:
                case DataType.KeyV2DelAllReserve:
                case DataType.KeyV2ImageList:
                case DataType.FnAdLogo:
                case DataType.FnAnimation:
                case DataType.FnConfigFile:
                case DataType.FnConfigFile_v3:
                case DataType.FnConfigFile_v4:
                case DataType.FnKeyHeaderFile:
                case DataType.FnScalingGap:
                case DataType.KeyV2ImageFile:
                case DataType.FnExtOption:
                case DataType.FnAgingInfo:
                case DataType.FnAgingData:
                case DataType.FnUpdate:
                case DataType.FnSns:
                case DataType.FnMenu:
                case DataType.FnConfig4:
                case DataType.FnMaxCount2:
                case DataType.FnMaxCount3:
                case DataType.FnTitleMsg:
                case DataType.FnOption:
                case DataType.DGetPictureInfo:
                case DataType.FileSysMgr_File:
                case DataType.Ext_Config_File:
                case DataType.GetVersion:
                case DataType.Get_Cfg_Magic_No:
                case DataType.Send_AD_and_Move_Imgs:
                case DataType.Send_AD_Video:
                    {
                        nRet = obData.GetType().BaseType == typeof(System.Array) ? (obData as Array).Length : 1;
                    }
                    break;
                #endregion Default

                #region DataType
                // An array payload counts all its elements over TCP and one fewer on other links,
                // so a 4-element array gives 4 over TCP and 3 over serial or FTP. The link checked
                // is the transfer-wide NetType, not the per-scale choice made later in
                // ProcOpenScale.
                case DataType.DWorkRequest:
                    if (obData.GetType().BaseType == typeof(System.Array))
                    {
                        // 큰 frame 용
                        if (this.m_CommTransInfo.NetType == ScaleNetworkType.TCP)
                        {
                            nRet = (obData as Array).Length;
                        }
                        // 작은 frame 용
                        else
                        {
                            nRet = (obData as Array).Length - 1;
                        }
                    }
                    else if (obData is KeyV2SendData)
                    {
                        // With key data present, the count is the largest SendType value minus 2,
                        // e.g. 3 if that value is 5. A KeyV2KeyData entry whose KeyData is null
                        // counts as 1, and no entry at all leaves the count at 0.
                        KeyV2SendData value = (KeyV2SendData)obData;
                        if (value != null)
                        {
                            if (value.GetData(KeyV2SendData.SendType.KeyV2KeyData) != null)
                            {
                                if ((((KeyV2KeyData)value.GetData(KeyV2SendData.SendType.KeyV2KeyData)).KeyData != null))
                                {
                                    nRet = (int)Enum.GetValues(typeof(KeyV2SendData.SendType)).Cast<KeyV2SendData.SendType>().Max() - 2;
                                }
                                else
                                {
                                    nRet = 1;
                                }
                            }
                        }
                    }
                    break;
                // A FA1Request is always one item.
                case DataType.FA1Request:
                    nRet = 1;
                    break;
                // Expects an object[] payload whose element at index 1 holds the records; an array
                // there counts its elements, and anything else gives 0.
                case DataType.DGetRecord:
                    {
                        object keyData = null;
                        if (obData.GetType().BaseType == typeof(System.Array))
                        {
                            keyData = ((object[])obData)[1];
                        }
                        if (keyData.GetType().BaseType == typeof(System.Array))
                        {
                            nRet = ((Array)keyData).Length;
                        }
                        else
                        {
                            nRet = 0;
                        }
                    }
                    break;
                // The max-count queries and every type not listed above give 0.
                case DataType.DGetMaxCounts:
                case DataType.DGetMaxCStr:
                case DataType.DGetMaxCStr2:
                case DataType.DGetMaxCStr3:
                case DataType.DGetMaxCStr4:
                case DataType.DGetMaxCStr5:
                case DataType.DGetMaxCStr6:
                case DataType.DGetMaxCStr7:
                default:
                    nRet = 0;
                    break;
                #endregion DataType
            }
            return nRet;
        }

        /// <summary>
        /// Upload counterpart of the download counter with the same rules, except that
        /// KeyV2ImageList and FnOption count as 0 here, where the download rules give the payload's
        /// length or 1.
        /// </summary>
        private int GetDataMaxCount4Upload(DataType dataType, object obData)
        {
            int nRet = 0;

            if (obData == null)
            {
                nRet = 0;
                return nRet;
            }

            switch (dataType)
            {
                #region Default

                // Same array-length-or-one rule as in the download counter.
                case DataType.DGetRecordCount:
                case DataType.KeyV2AllKeyFile:
                case DataType.KeyV2DelReserve:
                case DataType.KeyV2DelAllReserve:
                case DataType.KeyV2KeyFile:
                case DataType.FnScalingGap:
                case DataType.KeyV2ImageFile:
                case DataType.FnAdLogo:
                case DataType.FnAnimation:
                case DataType.FnConfigFile:
                case DataType.FnConfigFile_v3:
                case DataType.FnConfigFile_v4:
                case DataType.FnKeyHeaderFile:
                case DataType.FnExtOption:
                case DataType.FnAgingInfo:
                case DataType.FnAgingData:
                case DataType.FnUpdate:
                case DataType.FnSns:
                case DataType.FnMenu:
                case DataType.FnConfig4:
                case DataType.FnMaxCount2:
                case DataType.FnMaxCount3:
                case DataType.FnTitleMsg:
                case DataType.DGetPictureInfo:
                case DataType.FileSysMgr_File:
                case DataType.Ext_Config_File:
                case DataType.GetVersion:
                case DataType.Get_Cfg_Magic_No:
                case DataType.Send_AD_and_Move_Imgs:
                case DataType.Send_AD_Video:
                    {
                        nRet = obData.GetType().BaseType == typeof(System.Array) ? (obData as Array).Length : 1;
                    }
                    break;

                #endregion Default

                #region DataType
                // Same TCP-versus-other split as in the download counter: links other than TCP
                // count one element fewer.
                case DataType.DWorkRequest:
                    if (obData.GetType().BaseType == typeof(System.Array))
                    {
                        // 큰 frame 용
                        if (this.m_CommTransInfo.NetType == ScaleNetworkType.TCP)
                        {
                            nRet = (obData as Array).Length;
                        }
                        // 작은 frame 용
                        else
                        {
                            nRet = (obData as Array).Length - 1;
                        }
                    }
                    else if (obData is KeyV2SendData)
                    {
                        KeyV2SendData value = (KeyV2SendData)obData;
                        if (value != null)
                        {
                            if (value.GetData(KeyV2SendData.SendType.KeyV2KeyData) != null)
                            {
                                if (((KeyV2KeyData)value.GetData(KeyV2SendData.SendType.KeyV2KeyData)).KeyData != null)
                                {
                                    nRet = (int)Enum.GetValues(typeof(KeyV2SendData.SendType)).Cast<KeyV2SendData.SendType>().Max() - 2;
                                }
                                else
                                {
                                    nRet = 1;
                                }
                            }
                        }
                    }
                    break;

                case DataType.KeyV2ImageList:
                    nRet = 0;
                    break;

                case DataType.FA1Request:
                    nRet = 1;
                    break;

                // Same index-1 record rule as in the download counter.
                case DataType.DGetRecord:
                    {
                        object keyData = null;
                        if (obData.GetType().BaseType == typeof(System.Array))
                        {
                            keyData = ((object[])obData)[1];
                        }

                        if (keyData.GetType().BaseType == typeof(System.Array))
                        {
                            nRet = ((Array)keyData).Length;
                        }
                        else
                        {
                            nRet = 0;
                        }
                    }
                    break;
                case DataType.FnOption:
                case DataType.DGetMaxCounts:
                case DataType.DGetDailyPLUCount:
                case DataType.DGetCurrentDateTime:
                case DataType.DGetMemoryTotalSize:
                case DataType.DGetRestFreeBlock:
                case DataType.DGetMaxENonPackaging:
                case DataType.DGetMaxEPackaging:
                case DataType.DGetMaxNewPackaging:
                case DataType.DGetMaxScaleType:
                case DataType.DGetMaxYear:
                case DataType.DGetMaxSubBarcodeType:
                case DataType.DGetMaxCStr:
                case DataType.DGetMaxCStr2:
                case DataType.DGetMaxCStr3:
                case DataType.DGetMaxCStr4:
                case DataType.DGetMaxCStr5:
                case DataType.DGetMaxCStr6:
                case DataType.DGetMaxCStr7:
                default:
                    nRet = 0;
                    break;
                #endregion DataType
            }
            return nRet;
        }
        /// <summary>
        /// Handles the window's buttons. Start clears the cancel flag and opens the listed scales.
        /// Cancel sets the flag and closes every opened scale but keeps the window. Close also
        /// closes the scales, then disposes the window, which runs m_wndStatus_Disposed, and drops
        /// the reference so the next SendTransData builds a new one.
        /// </summary>
        private void StatusWnd_OnAction(Action StartCancel, List<ScaleInfo> lstScaleInfo = null)
        {
            switch (StartCancel)
            {
                case Action.Start:
                    m_isTransCancel = false;
                    this.ProcOpenScale(lstScaleInfo);
                    break;

                case Action.Cancel:
                    m_isTransCancel = true;
                    this.ProcCloseScale();
                    break;

                case Action.Close:
                    this.ProcCloseScale();
                    m_wndStatus.Dispose();
                    m_wndStatus = null;
                    break;
            }
        }

        /// <summary>
        /// Opens each listed scale and registers a CScaleSendInfo for every successful open; a
        /// scale that fails gets a Fail status with an error caption. Nothing happens unless
        /// CloseAllOfScale first returns 1. Returns 1 only when the open count equals the list
        /// length, otherwise 0.
        /// </summary>
        private int ProcOpenScale(List<ScaleInfo> lstScaleInfo)
        {
            int nRet = 0;
            int nOpenCount = 0;
            int nRetOpen = 0;
            string strCaption = "";

            if (m_clScales.CloseAllOfScale() == 1)
            {
                // The scale count and the cleared maps describe only this run.
                this.m_CommTransInfo.nScaleCount = lstScaleInfo.Count;

                m_mapScaleSendInfo.Clear();
                m_mapScaleRecvData.Clear();

                // Map keys are scale keys, so a strScaleKey that appears twice in the list makes
                // Dictionary.Add throw ArgumentException.
                foreach (ScaleInfo obInfo in lstScaleInfo)
                {
                    CScaleSendInfo obSend = new CScaleSendInfo();

                    // The network type is chosen per scale, starting from the transfer-wide value;
                    // the CL7200 rules below can switch it for this scale only.
                    var networkType = this.m_CommTransInfo.NetType;
                    // For CL7200 work requests, two payloads go over FTP: a download whose
                    // object[] payload has a non-null third element, and any KeyV2SendData payload
                    // carrying at least one image file.
                    if (AlteVik.AppScale.ScaleManager.GetScaleModelCodeByName(obInfo.strModel) == (int)ScaleModel.CL7200 && (int)m_CommTransInfo.DataType == (int)DataType.DWorkRequest)
                    {
                        object[] infoData = null;

                        infoData = m_CommTransInfo.Data as object[];
                        if (infoData != null)
                        {
                            switch (m_CommTransInfo.TransType)
                            {
                                case TransType.Download:
                                    if (infoData[2] != null)
                                    {
                                        networkType = ScaleNetworkType.FTP;
                                    }
                                    break;
                            }
                        }

                        KeyV2SendData v2 = m_CommTransInfo.Data as KeyV2SendData;

                        if (v2 != null)
                        {
                            KeyV2ImageFileData imageFileData = (KeyV2ImageFileData)v2.GetData(KeyV2SendData.SendType.KeyV2ImageFileData);

                            if (imageFileData != null
                                && imageFileData.GetData() != null
                                && imageFileData.GetData().Count > 0)
                            {
                                networkType = ScaleNetworkType.FTP;
                            }
                        }
                    }

                    //nutridatabank
                    if (AlteVik.AppScale.ScaleManager.GetScaleModelCodeByName(obInfo.strModel) == (int)ScaleModel.CL7200 && (int)m_CommTransInfo.DataType == (int)DataType.DGetRecord)
                    {
                        // For a CL7200 record download, a serial link starts the scale at data
                        // index 1. On other links, a non-null first payload element switches to
                        // FTP and shows a processing status, while a null one forces TCP and index
                        // 1.
                        object[] infoData = null;

                        infoData = m_CommTransInfo.Data as object[];
                        if (infoData != null)
                        {
                            switch (m_CommTransInfo.TransType)
                            {
                                case TransType.Download:
                                    if (networkType == ScaleNetworkType.SerialPort)
                                    {
                                        obSend.nCurrentDataIndex = 1;
                                    }
                                    else
                                    {
                                        if (infoData[0] != null)
                                        {
                                            networkType = ScaleNetworkType.FTP;
                                            SetStateInformation(obInfo.strScaleKey, SendState.Working, String.Format("{0} {1}", this.m_mapStoreMenuList[StoreSubMenuCode.Nutri], AppFunctions.GetCaption(AppCaptionCategory.CommManager, "SEND_PROCESSING", "Processing...")));
                                        }
                                        else
                                        {
                                            networkType = ScaleNetworkType.TCP;
                                            obSend.nCurrentDataIndex = 1;
                                        }
                                    }
                                    break;
                            }
                        }
                    }

                    //fine manager
                    if (AlteVik.AppScale.ScaleManager.GetScaleModelCodeByName(obInfo.strModel) == (int)ScaleModel.CL7200 && (int)m_CommTransInfo.DataType == (int)DataType.DGetPictureInfo)
                    {
                        // A CL7200 picture-info download follows the same rules as the record
                        // download above, including the Nutri caption in its status text.
                        object[] infoData = null;

                        infoData = m_CommTransInfo.Data as object[];
                        if (infoData != null)
                        {
                            switch (m_CommTransInfo.TransType)
                            {
                                case TransType.Download:
                                    if (networkType == ScaleNetworkType.SerialPort)
                                    {
                                        obSend.nCurrentDataIndex = 1;
                                    }
                                    else
                                    {
                                        if (infoData[0] != null)
                                        {
                                            networkType = ScaleNetworkType.FTP;
                                            SetStateInformation(obInfo.strScaleKey, SendState.Working, String.Format("{0} {1}", this.m_mapStoreMenuList[StoreSubMenuCode.Nutri], AppFunctions.GetCaption(AppCaptionCategory.CommManager, "SEND_PROCESSING", "Processing...")));
                                        }
                                        else
                                        {
                                            networkType = ScaleNetworkType.TCP;
                                            obSend.nCurrentDataIndex = 1;
                                        }
                                    }
                                    break;
                            }
                        }
                    }

                    // The link's reply timeout is 3000 ms. Only KeyV2AllKeyFile waits 20000 ms, for
                    // the listed model codes and for model code 5200 when the first character of
                    // the version is 3 or higher.
                    int nTimeout = 3000;
                    if ((int)m_CommTransInfo.DataType == (int)DataType.KeyV2AllKeyFile)
                    {
                        if (AlteVik.AppScale.ScaleManager.GetScaleModelCodeByName(obInfo.strModel) == 3000
                            || AlteVik.AppScale.ScaleManager.GetScaleModelCodeByName(obInfo.strModel) == 5210
                            || AlteVik.AppScale.ScaleManager.GetScaleModelCodeByName(obInfo.strModel) == 6000
                            || (AlteVik.AppScale.ScaleManager.GetScaleModelCodeByName(obInfo.strModel) == 5200 && Convert.ToInt32(obInfo.strVersion.Substring(0, 1)) >= 3)
                            ) nTimeout = 20000;
                    }

                    // The open call and the name stored in strScaleName depend on the link: the
                    // serial port name with its line settings, or the IP address and port for TCP
                    // and FTP; ProcCloseScale later closes by that name.
                    switch (networkType)
                    {
                        case ScaleNetworkType.SerialPort:
                            obSend.strScaleName = obInfo.strSerialPort;
                            obSend.strScaleKey = obInfo.strScaleKey;
                            obSend.Step = TransStep.OpenScale;
                            SetSendDataEachScale(obInfo.strScaleKey, ref obSend);

                            // Each path adds the scale to the map before opening (the connected
                            // callback that starts its transfer may come before Open returns),
                            // then removes it if the open fails.
                            m_mapScaleSendInfo.Add(obInfo.strScaleKey, obSend);
                            // The serial path counts the scale before the open result is known,
                            // while the TCP and FTP paths count only a successful open.
                            nOpenCount++;

                            nRetOpen = m_clScales.Open(ScaleManager.GetScaleModelCodeByName(obInfo.strModel), obInfo.strVersion, obInfo.strSerialPort, obInfo.nBaudrate,
                                        obInfo.nDataBit, obInfo.nParity, obInfo.nStopBit, nTimeout, 3, PROTOCOL_TYPE.Default, AppInformation.AppCountryCode.ToString());
                            if (nRetOpen != 1)
                            {
                                m_mapScaleSendInfo.Remove(obInfo.strScaleKey);
                            }
                            break;
                        case ScaleNetworkType.TCP:
                            obSend.strScaleName = obInfo.strIPAddress;
                            obSend.nScaleTcpPort = obInfo.nTcpPort;
                            obSend.strScaleKey = obInfo.strScaleKey;
                            obSend.Step = TransStep.OpenScale;
                            SetSendDataEachScale(obInfo.strScaleKey, ref obSend);
                            m_mapScaleSendInfo.Add(obInfo.strScaleKey, obSend);

                            nRetOpen = m_clScales.Open(ScaleManager.GetScaleModelCodeByName(obInfo.strModel), obInfo.strVersion, obInfo.strIPAddress, obInfo.nTcpPort,
                                nTimeout, 3, PROTOCOL_TYPE.Default, AppInformation.AppCountryCode.ToString());
                            if (nRetOpen == 1)
                            {
                                nOpenCount++;
                            }
                            else
                            {
                                m_mapScaleSendInfo.Remove(obInfo.strScaleKey);
                            }

                            break;
                        case ScaleNetworkType.FTP:
                            obSend.strScaleName = obInfo.strIPAddress;
                            obSend.nScaleTcpPort = obInfo.nTcpPort;
                            obSend.strScaleKey = obInfo.strScaleKey;
                            obSend.Step = TransStep.OpenScale;
                            SetSendDataEachScale(obInfo.strScaleKey, ref obSend);
                            m_mapScaleSendInfo.Add(obInfo.strScaleKey, obSend);

                            nRetOpen = m_clScales.Open(ScaleManager.GetScaleModelCodeByName(obInfo.strModel), obInfo.strVersion, obInfo.strIPAddress,
                                obInfo.nTcpPort, "<FTP_USER>", "<FTP_PASSWORD>", AppInformation.AppCountryCode.ToString());
                            if (nRetOpen == 1)
                            {
                                nOpenCount++;
                            }
                            else
                            {
                                m_mapScaleSendInfo.Remove(obInfo.strScaleKey);
                            }

                            break;
                    }

                    // Maps the failed open code to a caption key: -1007 and -1003 have their own
                    // keys, and any other code uses the default key.
                    if (nRetOpen != 1)
                    {
                        switch (nRetOpen)
                        {
                            case -1007:
                                strCaption = "ERROR_NOT_SUPPORT_IN_THISMODEL ";
                                break;
                            case -1003:
                                strCaption = "ERROR_WRONG_PARAMETER";
                                break;
                            default:
                                strCaption = "ERROR_DEFAULT";
                                break;
                        }
                        SetStateInformation(obInfo.strScaleKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.CommManager, strCaption, "Communication Error"));
                    }
                }

                // For example, three TCP scales where one open fails give nOpenCount 2, so 0 is
                // returned even though two scales are open and registered.
                if (nOpenCount == lstScaleInfo.Count)
                {
                    nRet = 1;
                }
            }

            return nRet;
        }

        /// <summary>
        /// Only an UploadAll of KeyV2AllKeyFile presets the scale's total to nMaxCount and its
        /// index to 0; for any other transfer the entry stays as built. Returns 0.
        /// </summary>
        private int SetSendDataEachScale(string strScaleKey, ref CScaleSendInfo cScaleSendInfo)
        {
            int nRet = 0;

            switch (m_CommTransInfo.TransType)
            {
                case TransType.UploadAll:
                    switch (m_CommTransInfo.DataType)
                    {
                        case DataType.KeyV2AllKeyFile:
                            cScaleSendInfo.nTotalDataCount = m_CommTransInfo.nMaxCount;
                            cScaleSendInfo.nCurrentDataIndex = 0;
                            break;
                    }
                    break;
            }
            return nRet;
        }

        /// <summary>
        /// Closes each scale in the send map, by port name when the transfer-wide NetType is serial
        /// and by address and port otherwise. Does nothing if the map or the library does not
        /// exist, and leaves the map itself unchanged.
        /// </summary>
        private int ProcCloseScale()
        {
            int nRet = 0;

            if (m_mapScaleSendInfo != null && m_clScales != null)
            {
                foreach (CScaleSendInfo obInfo in m_mapScaleSendInfo.Values)
                {
                    if (this.m_CommTransInfo.NetType == ScaleNetworkType.SerialPort)
                    {
                        m_clScales.Close(obInfo.strScaleName);
                    }
                    else
                    {
                        m_clScales.Close(obInfo.strScaleName, obInfo.nScaleTcpPort);
                    }
                }
            }
            return nRet;
        }

        /// <summary>
        /// Sends the first batch of frames for one scale. The key must already be in the send map,
        /// since the indexer throws KeyNotFoundException otherwise. obScaleState is the same object
        /// as the map entry, so the later index check sees the entry's current value.
        /// </summary>
        private int ProcStartSendDataToScale(string strScaleKey)
        {
            int nRet = 0;

            CScaleSendInfo obScaleState = m_mapScaleSendInfo[strScaleKey];
            m_mapScaleSendInfo[strScaleKey].Step = TransStep.SendScale;
            m_mapScaleSendInfo[strScaleKey].Status = TransStatus.Ready;
            // The total comes from nMaxCount, which for a single-record DGetRecord was raised to 2
            // in SendTransData.
            m_mapScaleSendInfo[strScaleKey].nTotalDataCount = m_CommTransInfo.nMaxCount;
            SendData objSendData = new SendData();

            objSendData.WorkType = (int)m_CommTransInfo.TransType;

            objSendData.arrData.AddRange(GetSendDataFromSourceData(strScaleKey, m_CommTransInfo.TransType, m_CommTransInfo.DataType));

            // An UploadAll of picture info or records whose scale already sits at index 1 is sent
            // with the Upload work type instead.
            if (objSendData.WorkType == (int)TransType.UploadAll
                && m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex == 1)
            {
                if ((int)m_CommTransInfo.DataType == (int)DataType.DGetPictureInfo)
                {
                    objSendData.WorkType = (int)TransType.Upload;
                }
                else if ((int)m_CommTransInfo.DataType == (int)DataType.DGetRecord)
                {
                    objSendData.WorkType = (int)TransType.Upload;
                }
            }


            // info is null when the key is not in ScaleManager's list, and the protocol then stays
            // unchanged.
            ScaleInfo info = AlteVik.AppScale.ScaleManager.GetScaleList().Find(s => s.strScaleKey == strScaleKey);

            // For these four country codes, a DGetRecordCount to any model other than CL7200 and
            // CL5200J is sent with the FN protocol.
            if (AppInformation.AppCountryCode == AppCountryCodeName.GLFine ||
                AppInformation.AppCountryCode == AppCountryCodeName.Nutri ||
                AppInformation.AppCountryCode == AppCountryCodeName.GLFreshFinder ||
                AppInformation.AppCountryCode == AppCountryCodeName.GLFoodClassic)
            {
                if (info != null &&
                    info.strModel != "CL7200" &&
                    info.strModel != "CL5200J" &&
                    (int)m_CommTransInfo.DataType == (int)DataType.DGetRecordCount)
                {
                    objSendData.ProtocolType = PROTOCOL_TYPE.FN;
                }
            }




            // When no frames are built, the scale is marked Complete only for an Upload work
            // request already at index 2; any other empty start is a Fail with the no-data
            // caption.
            if (objSendData.arrData.Count > 0)
            {
                this.ProcSendDataToScale(strScaleKey, objSendData);
            }
            else
            {
                if (m_CommTransInfo.TransType == TransType.Upload
                    && (int)m_CommTransInfo.DataType == (int)DataType.DWorkRequest
                    && obScaleState.nCurrentDataIndex == 2)
                {
                    SetStateInformation(strScaleKey, SendState.Complete, AppFunctions.GetCaption(AppCaptionCategory.CommManager, "SEND_COMPLETE", "Completed"));
                }
                else
                {
                    SetStateInformation(strScaleKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.CommManager, "ERROR_NO_DATA_TO_SEND", "No data to Send"));
                }
            }

            return nRet;
        }

        /// <summary>
        /// Moves one scale to its next data index and sends the frames built for that index. An
        /// empty batch marks the scale Complete, so the sequence ends at the first index that
        /// yields no frames. The key must be in the send map, or the indexer throws.
        /// </summary>
        private int ProcNextSendDataToScale(string strScaleKey)
        {
            int nRet = 0;
            SendData objSendData = new SendData();

            m_mapScaleSendInfo[strScaleKey].Step = TransStep.SendScale;
            m_mapScaleSendInfo[strScaleKey].Status = TransStatus.Ready;
            m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex++;
            objSendData.arrData.AddRange(GetSendDataFromSourceData(strScaleKey, m_CommTransInfo.TransType, m_CommTransInfo.DataType));

            if (objSendData.arrData.Count > 0)
            {
                // A first frame with code 69 is sent with the InfoTrans work type; any other frame
                // uses the transfer's own direction.
                if (objSendData.arrData[0].GetCode() == 69)
                {
                    objSendData.WorkType = (int)TransType.InfoTrans;
                }
                else
                {
                    objSendData.WorkType = (int)m_CommTransInfo.TransType;
                }

                this.ProcSendDataToScale(strScaleKey, objSendData);
            }
            else
            {
                SetStateInformation(strScaleKey, SendState.Complete, AppFunctions.GetCaption(AppCaptionCategory.CommManager, "SEND_COMPLETE", "Completed"));
            }

            return nRet;
        }
        #endregion Private Function
    }
}
