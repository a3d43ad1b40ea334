/*
 * Runs each scale's side of a transfer and reacts to that scale's replies. ProcSendDataToScale
 * pushes one SendData packet over a serial or network link and marks the scale as failed when the
 * library rejects it. GetSendDataFromSourceData builds the records to send for the current data
 * type. OnDataRecvFromClient takes every reply: GetTransResult sorts it into a TransStatus through
 * the matching CheckRecv method, then the status window is updated, and a SendNext result either
 * sends the scale's next packet or hands off to the CL7200 step handlers for key, slide show and
 * category data. All of these share m_CommTransInfo (the running transfer), m_mapScaleSendInfo
 * (per-scale status and step index, keyed "Name_Port" on network links and by name on serial) and
 * m_wndStatus; the closing static helpers pull distinct PLU numbers and image file names out of
 * received key data.
 */
using System.Collections.Generic;
using System;
using System.Linq;

using System.Windows.Forms;

using GaltaVia.Data;
using GaltaVia.Data.Structure;


using AlteVik;
using AlteVik.AppDefines;
using AlteVik.AppScale;
using Zaldetor;
using Zaldetor.ZaldetorIOLib;


namespace CommManager
{
    //AppCommManager : Class
    public partial class AppCommManager
    {
        // AppCommManager.Method : Methods 
        private void ProcSendDataToScale(string strScaleKey, SendData dataSend)
        {
            // Stays 0 if NetType is neither serial nor a network type; the result switch below
            // then handles that 0 like any code the library returned.
            int nRet = 0;

            string strError = string.Empty;
            string strErrorMessage = string.Empty;

            // Once the transfer is cancelled, nothing is sent and no state is touched; the call
            // simply returns.
            if (m_isTransCancel == false)
            {
                switch (m_CommTransInfo.NetType)
                {
                    // Serial links address the scale by name alone, while IPV4, IPV6 and FTP also
                    // pass the scale's TCP port; in both cases the scale's status goes to Wait
                    // before the library is called.
                    case ScaleNetworkType.Serial:
                        m_mapScaleSendInfo[strScaleKey].Status = TransStatus.Wait;
                        nRet = m_clScales.SendData(m_mapScaleSendInfo[strScaleKey].strScaleName, dataSend);
                        break;
                    case ScaleNetworkType.IPV4:
                    case ScaleNetworkType.IPV6:
                    case ScaleNetworkType.FTP:
                        m_mapScaleSendInfo[strScaleKey].Status = TransStatus.Wait;
                        nRet = m_clScales.SendData(m_mapScaleSendInfo[strScaleKey].strScaleName, m_mapScaleSendInfo[strScaleKey].nScaleTcpPort, dataSend);
                        break;
                }

                // Turns the library's return code into a caption key with English fallback text;
                // any code other than the two named errors becomes the generic communication
                // error.
                switch (nRet)
                {
                    case Zaldetor.STATE.SUCCESS:
                        break;
                    case Zaldetor.STATE.LIB_ERR_NOTSUPPORT_IN_THISMODEL:
                        strError = "ERROR_NOT_SUPPORT_IN_THISMODEL";
                        strErrorMessage = "Not support in this model";
                        break;
                    case Zaldetor.STATE.LIB_ERR_WRONG_PARAMETER:
                        strError = "ERROR_WRONG_PARAMETER";
                        strErrorMessage = "Wrong Parameter";
                        break;
                    default:
                        strError = "ERROR_DEFAULT";
                        strErrorMessage = "Communication Error";
                        break;
                }

                // Only a failing send changes the status here. For example,
                // LIB_ERR_WRONG_PARAMETER shows the "ERROR_WRONG_PARAMETER" caption (default
                // "Wrong Parameter") followed by " (n)", where n is the raw code. On success the
                // scale stays in Wait, and OnDataRecvFromClient moves it on when the reply
                // arrives.
                if (nRet != Zaldetor.STATE.SUCCESS)
                    SetStateInformation(strScaleKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.Message, strError, strErrorMessage) + string.Format(" ({0})", nRet));

            }
        }

        /// <summary>
        /// Builds every record to send to one scale for one data type. Builders that give one
        /// record are added with Add, and those that give a batch with AddRange. DISCOUNT, and any
        /// type not listed, adds nothing, so the result is then an empty array.
        /// </summary>
        private IData[] GetSendDataFromSourceData(string strScaleKey, TransType nTransType, DataType nDataType)
        {
            List<IData> lstSendData = new List<IData>();

            switch (nDataType)
            {
                case DataType.PLU:
                    lstSendData.Add(GetPluData(strScaleKey, nTransType));
                    break;

                case DataType.PLUIMAGE:
                    lstSendData.Add(GetPluImageData(strScaleKey, nTransType));
                    break;

                case DataType.LABEL:
                    lstSendData.AddRange(GetLabelData(strScaleKey, nTransType));
                    break;

                case DataType.FUNCTIONKEY:
                case DataType.DEPTIMAGE:
                case DataType.ABC:
                case DataType.IDPSETTING:
                case DataType.NUTRITION:
                case DataType.NMTRNTNTBAGDATA:
                case DataType.NMTTAREWEIGHT:
                case DataType.NMTEXCPPLU:
                case DataType.REMINDERDISCOUNT1:
                case DataType.PIGGYBACK:
                case DataType.UNIT:
                case DataType.ALPHABETKEYBOARD:
                case DataType.QUERTYKEYBOARD:
                case DataType.COUPON:
                case DataType.BATCH:
                case DataType.VEPLU:
                case DataType.VE_FUNCTIONKEY:
                case DataType.PINCODESETTING:
                case DataType.PINCODEPERMISSION:
                case DataType.FUNCTIONKEY_BRAZILIAN_PORTUGUESE:
                case DataType.FUNCTIONKEY_CHINESE:
                    // These table-like types share one builder; the data type passed on tells it
                    // which table to read.
                    lstSendData.Add(GetTableData(strScaleKey, nTransType, nDataType));
                    break;

                case DataType.STORENAME:
                case DataType.STOREADDRESS1:
                case DataType.STOREADDRESS2:
                case DataType.STOREADDRESS3:
                case DataType.STOREIMGNAME1:
                case DataType.STOREIMGNAME2:
                case DataType.STOREIMGNAME3:
                    // The seven store fields share one builder, which picks the field from the
                    // data type.
                    lstSendData.Add(GetStoreData(strScaleKey, nTransType, nDataType));
                    break;

                case DataType.CATEGORYNAME:
                    lstSendData.AddRange(GetCategoryNameData(strScaleKey, nTransType));
                    break;

                case DataType.REMOTE_CONTROL:
                    lstSendData.AddRange(GetRemoteControlData(strScaleKey, nTransType));
                    break;

                case DataType.REPORT:
                    lstSendData.Add(GetReportData(strScaleKey, nTransType));
                    break;

                case DataType.KEY:
                    lstSendData.AddRange(GetKeyData(strScaleKey, nTransType));
                    break;

                case DataType.KEYV2:
                    lstSendData.AddRange(GetCL7200KeyData(strScaleKey, nTransType));
                    break;

                case DataType.PARAMETER:
                    lstSendData.AddRange(GetParameterData(strScaleKey, nTransType));
                    break;

                case DataType.MULTIDATA:
                    // MULTIDATA records are built in advance and must sit in m_CommTransInfo.Data
                    // as an IData[]. Any other type makes the as cast give null, and List.AddRange
                    // throws ArgumentNullException on null.
                    lstSendData.AddRange(m_CommTransInfo.Data as IData[]);
                    break;

                case DataType.DATETIMESYNC:
                    lstSendData.Add(GetDateTimeSyncData(strScaleKey, nTransType));
                    break;

                case DataType.LABELDELETE:
                    lstSendData.AddRange(GetLabelDeleteData(strScaleKey, nTransType));
                    break;
                // DISCOUNT builds nothing, so for this type the result is always empty.
                case DataType.DISCOUNT:
                    break;
            }

            // A builder gives null past the end of its data (an empty table): no record, nothing to send.
            return lstSendData.FindAll(d => d != null).ToArray();
        }

        /// <summary>
        /// Passes the state and message for the scale's key to the status window; it always returns
        /// 0, and no caller here reads the result.
        /// </summary>
        private int SetStateInformation(string strScaleKey, SendState state, string strMessage)
        {
            int nRet = 0;

            m_wndStatus.SetState(strScaleKey, state, strMessage);

            return nRet;
        }

        /// <summary>
        /// Handles each reply from a scale. The reply is classified first, its own code and
        /// CommState are read next, then the scale key is built, and only then does the result move
        /// progress, state or the next send.
        /// </summary>
        private int OnDataRecvFromClient(RecvFrom clRecvFrom, IData iRecvData)
        {
            int nRet = 0;

            int nCommState = 0;
            int nCode = -1;

            TransStatus nTransResult;
            string strKey;
            SendData recvData = iRecvData as SendData;

            // GetTransResult fills nCommState through its out parameter. For a reply that has
            // records, the step below then replaces that value with recvData.CommState, so the
            // CheckRecv value matters only for null or empty replies.
            nTransResult = GetTransResult(m_CommTransInfo, clRecvFrom, recvData, out nCommState);

            // With a null or empty reply, nCode stays -1 and so takes the default branch of each
            // code switch below.
            if ((recvData != null) && (recvData.arrData.Count > 0))
            {
                nCode = recvData.arrData[0].GetCode();
                nCommState = recvData.CommState;
            }

            switch(m_CommTransInfo.NetType)
            {
                case ScaleNetworkType.IPV4:
                case ScaleNetworkType.IPV6:
                case ScaleNetworkType.FTP:
                    // Network scales are keyed by name and port, e.g. name "S1" on port 5001 gives
                    // "S1_5001"; serial scales use the name alone. This must match the key the
                    // sending side used in m_mapScaleSendInfo and m_wndStatus.
                    strKey = string.Format("{0}_{1}", clRecvFrom.Name, clRecvFrom.Port);
                    break;
                default:
                    strKey = clRecvFrom.Name;
                    break;
            }

            switch (nTransResult)
            {
                // SendNext means the scale accepted a packet and wants the next one. The CL7200
                // multi-step types move through their own step handlers; every other type adds one
                // to the progress bar and sends that scale's next packet.
                case TransStatus.SendNext:
                    switch (m_CommTransInfo.DataType)
                    {
                        case DataType.KEYV2:
                            HandleSendNextCL7200Key(m_CommTransInfo, clRecvFrom, recvData);
                            break;

                        case DataType.REMOTE_CONTROL:

                            HandleSendNextSlideShow(m_CommTransInfo, clRecvFrom);
                            break;

                        case DataType.CATEGORYNAME:
                            HandleSendNextCategoryName(m_CommTransInfo, clRecvFrom);
                            break;

                        default:
                            m_wndStatus.IncreaseProgress(strKey);

                            ProcNextSendDataToScale(strKey);
                            break;
                    }
                    
                    break;
                // Processing means the scale is still working. A bare ACK or STX_ACK changes
                // nothing, report codes show the report's name, and other codes add one to
                // progress and show the code's data type with "Processing...".
                case TransStatus.Processing:
                    switch (nCode)
                    {
                        case (int)CodeData.ACK:       // 0x06(ACK)
                            break;
                        case (int)CodeData.STX_ACK:
                            break;
                        case (int)CodeData.RPT_TTLPLU :
                        case (int)CodeData.RPT_DEPTSUMM :
                        case (int)CodeData.RPT_CLERKS :
                        case (int)CodeData.RPT_SUMMARY :
                        case (int)CodeData.RPT_ERROR :
                        case (int)CodeData.RPT_HOURLY :
                        case (int)CodeData.RPT_DAILY :
                        case (int)CodeData.RPT_PERIOD :
                        case (int)CodeData.RPT_NA_PRICE_CHANGE :
                            SetStateInformation(strKey, SendState.Working, string.Format("{0}...", GetReportTypeString(nCode)));
                            break;
                        case (int)CodeData.STR_STORE_COMMON :
                            m_wndStatus.IncreaseProgress(strKey);
                            // Store data shows the name of the received code's data type only when
                            // m_dataType is STOREIMGNAME3; otherwise it shows the store-logo menu
                            // caption.
                            if (m_dataType == DataType.STOREIMGNAME3)
                                SetStateInformation(strKey, SendState.Working, string.Format("{0} {1}", GetDataTypeString(nCode), AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_PROCESSING", "Processing...")));
                            else
                                SetStateInformation(strKey, SendState.Working, string.Format("{0} {1}", m_mapStoreMenuList[StoreSubMenuCode.StoreLogo], AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_PROCESSING", "Processing...")));
                            break;
                        default :
                            m_wndStatus.IncreaseProgress(strKey);
                            SetStateInformation(strKey, SendState.Working, string.Format("{0} {1}", GetDataTypeString(nCode), AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_PROCESSING", "Processing...")));
                            break;
                    }
                    break;
                // Before Complete is shown, the bar is set to its final value. STR_IMG_NAME uses
                // the scale's current data index plus one (index 2 gives 3), RPT_DISABLE calls
                // SetProgress with no count, and every other code uses the number of records in
                // the reply.
                case TransStatus.Complete:
                    switch (nCode)
                    {
                        case (int)CodeData.STR_IMG_NAME :	//logo image file
                            m_wndStatus.SetProgress(strKey, m_mapScaleSendInfo[strKey].nCurrentDataIndex + 1);
                            break;
                        case (int)CodeData.RPT_DISABLE :
                            m_wndStatus.SetProgress(strKey);
                            break;
                        default:
                            m_wndStatus.SetProgress(strKey, recvData.arrData.Count);
                            break;
                    }
                    SetStateInformation(strKey, SendState.Complete, AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_COMPLETE", "Completed"));
                    break;
                // The comm state chooses the message. REPORT_EMPTY and PLU_EMPTY end as Complete
                // rather than Fail, because the scale answered that it had nothing to give; every
                // unlisted state ends as a generic communication error.
                case TransStatus.Fail:
                    switch (nCommState)
                    {
                        case (int)CommProtocol.CommState.CHECKSUM_ERROR:
                            SetStateInformation(strKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.Message, "ERROR_CHECKSUM", "Check Sum Error"));
                            break;
                        case (int)CommProtocol.CommState.FULLMEMORY:
                            SetStateInformation(strKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.Message, "ERROR_FULLMEMORY", "Memory Full"));
                            break;
                        case (int)CommProtocol.CommState.EMPTY_PARAM:
                            SetStateInformation(strKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.Message, "ERROR_EMPTY_PARAM", "Empty Parameter"));
                            break;
                        case (int)CommProtocol.CommState.REPORT_EMPTY :
                            SetStateInformation(strKey, SendState.Complete, AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_COMPLETE", "Completed"));
                            break;
                        case (int)CommProtocol.CommState.PLU_EMPTY:
                            SetStateInformation(strKey, SendState.Complete, AppFunctions.GetCaption(AppCaptionCategory.Message, "EMPTY", "Empty"));
                            break;
                        case (int)CommProtocol.CommState.PACKET_ERROR :
                            SetStateInformation(strKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.Message, "ERROR_PACKET", "Packet Error"));
                            break;
                        default:
                            SetStateInformation(strKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.Message, "ERROR_DEFUALT", "Communication Error"));
                            break;
                    }
                    break;
                // Ready, Wait and Success need no action on a reply.
                case TransStatus.Ready:
                    break;
                case TransStatus.Wait:
                    break;
                case TransStatus.Success:
                    break;
            }

            return nRet;
        }

        /// <summary>
        /// Sorts a reply into a TransStatus by its first record's code, starting from Fail.
        /// MULTIDATA transfers skip the code and always go to CheckRecvMultiDataFromScale. Each
        /// CheckRecv method sets nErrorCode through its out parameter, replacing the CommState read
        /// from the reply.
        /// </summary>
        private TransStatus GetTransResult(CCommTransInfo commTransInfo, RecvFrom clRecvFrom, SendData recvData, out int nErrorCode)
        {
            TransStatus nRet = TransStatus.Fail;
            int nCode = -1;
            nErrorCode = 0;

            string strKey;

            switch (commTransInfo.NetType)
            {
                case ScaleNetworkType.IPV4:
                case ScaleNetworkType.IPV6:
                case ScaleNetworkType.FTP:
                    strKey = string.Format("{0}_{1}", clRecvFrom.Name, clRecvFrom.Port);
                    break;
                default:
                    strKey = clRecvFrom.Name;
                    break;
            }

            // A null reply leaves nCode at -1 and nErrorCode at 0, which ends in the default
            // branch as Fail.
            if ((recvData != null) && (recvData.arrData.Count > 0))
            {
                nCode = recvData.arrData[0].GetCode();
                nErrorCode = recvData.CommState;
            }

            if (commTransInfo.DataType == DataType.MULTIDATA)
            {
                nRet = CheckRecvMultiDataFromScale(strKey, clRecvFrom.WorkType, recvData, out nErrorCode);
            }
            else
            {
                switch (nCode)
                {
                    //PLU
                    case (int)CodeData.REC_PLU :
                    case (int)CodeData.UPD_PLU :
                        nRet = CheckRecvPLUDataFromScale(strKey, clRecvFrom.WorkType, recvData, out nErrorCode);
                        break;
                    //Report
                    case (int)CodeData.RPT_TTLPLU :
                    case (int)CodeData.RPT_DEPTSUMM :
                    case (int)CodeData.RPT_CLERKS :
                    case (int)CodeData.RPT_SUMMARY :
                    case (int)CodeData.RPT_ERROR :
                    case (int)CodeData.RPT_HOURLY :
                    case (int)CodeData.RPT_DAILY :
                    case (int)CodeData.RPT_PERIOD :
                    case (int)CodeData.RPT_NA_PRICE_CHANGE :
                        // The report check is the only one that also gets the scale's bare name
                        // next to its key.
                        nRet = CheckRecvReportDataFromScale(strKey, clRecvFrom.Name, clRecvFrom.WorkType, recvData, out nErrorCode);
                        break;
                    //Table
                    case (int)CodeData.TBL_DEPT :
                    case (int)CodeData.TBL_BARCODE :
                    case (int)CodeData.TBL_CLERK :
                    case (int)CodeData.TBL_HOTKEY :
                    case (int)CodeData.TBL_MISC :
                    case (int)CodeData.TBL_PREDETERMINED :
                    case (int)CodeData.TBL_REPORT :
                    case (int)CodeData.TBL_WEIGHTAREA :
                    case (int)CodeData.TBL_SCALE :
                    case (int)CodeData.TBL_SCROLLING :
                    case (int)CodeData.TBL_STORAGE :
                    case (int)CodeData.TBL_TIME :
                    case (int)CodeData.TBL_TAX :
                    case (int)CodeData.TBL_TARE :
                    case (int)CodeData.TBL_ORIGIN :
                    case (int)CodeData.TBL_GROUP :
                    case (int)CodeData.TBL_MESSAGE :
                    case (int)CodeData.TBL_TRACE :
                    case (int)CodeData.TBL_LICENSE:
                    case (int)CodeData.TBL_LICENSE_KEY:
                    case (int)CodeData.TBL_TAREOPTION:
                    case (int)CodeData.TBL_COUPON1:
                    case (int)CodeData.TBL_COUPON2:
                    case (int)CodeData.TBL_KTRACE_SLAUGHT:
                    case (int)CodeData.TBL_KTRACE_USE:
                    case (int)CodeData.TBL_KTRACE_PART:
                    case (int)CodeData.TBL_KTRACE_GRADE:
                        // Every table code is checked the same way, so a new table code only needs
                        // adding to this list.
                        nRet = CheckRecvTableDataFromScale(strKey, clRecvFrom.WorkType, recvData, out nErrorCode);
                        break;
                    //Store
                    case (int)CodeData.STR_AD_TXT :	//advertise text
                    case (int)CodeData.STR_CUST_TXT :	//user defined text
                    case (int)CodeData.STR_DTE_TXT :	//activation date
                    case (int)CodeData.STR_REC_TXT :	//receipt message
                    case (int)CodeData.STR_SIGN_TXT :	//sign text
                    case (int)CodeData.STR_MAC_TXT :	//mac id
                    case (int)CodeData.STR_HOTKEY :	//hotkey
                    case (int)CodeData.STR_OPTION : //hardware option
                    case (int)CodeData.STR_VIEWING:
                    case (int)CodeData.STR_COUPON_MESSAGE:
                        // The store check also gets the network type, which the other checks do
                        // not.
                        nRet = CheckRecvStoreDataFromScale(strKey, clRecvFrom.WorkType, commTransInfo.NetType, recvData, out nErrorCode);
                        break;
                    //Label
                    case (int)CodeData.LABEL_NOT_SEQUENCE :
                        nRet = CheckRecvLabelDataFromScale(strKey, clRecvFrom.WorkType, recvData, out nErrorCode);
                        break;
                    //Key
                    case (int)CodeData.TRANS_KEY:
                    case (int)CodeData.UPD_KEY :
                        // Both key checks get the transfer's data type; TRANS_KEY and UPD_KEY go
                        // to the first version, and REC_KEY goes to the V2 check below.
                        nRet = CheckRecvKeyDataFromScale(strKey, clRecvFrom.WorkType, commTransInfo.DataType, recvData, out nErrorCode);
                        break;
                    case (int)CodeData.RECV_PARAMETER:
                        nRet = CheckRecvParameterFromScale(strKey, clRecvFrom.WorkType, recvData, out nErrorCode);
                        break;
                    //KeyV2
                    case (int)CodeData.REC_KEY:
                        nRet = CheckRecvKeyDataV2FromScale(strKey, clRecvFrom.WorkType, commTransInfo.DataType, recvData, out nErrorCode);
                        break;
                    //DATETIMESYNC
                    case (int)CodeData.DATE_TIME:
                        nRet = CheckRecvDateTimeSyncFromScale(strKey, clRecvFrom.WorkType, recvData, out nErrorCode);
                        break;

                    // An unknown code is a failure that carries the reply's own CommState, or 0
                    // when there is no reply.
                    default  :
                        nRet = TransStatus.Fail;
                        nErrorCode = (recvData != null) ? recvData.CommState : 0;
                        break;
                }
            }

            return nRet;
        }
        
        /// <summary>
        /// Handles the next step of a CL7200 key data transfer
        /// </summary>
        /// <param name="commTransInfo"></param>
        /// <param name="clRecvFrom"></param>
        /// <param name="recvData"></param>
        private void HandleSendNextCL7200Key(CCommTransInfo commTransInfo, RecvFrom clRecvFrom, SendData recvData)
        {
            // Builds the same scale key as OnDataRecvFromClient, so that m_mapScaleSendInfo and
            // the status window find the same entry. The scale's nCurrentDataIndex holds the step
            // just finished.
            string strScaleKey = string.Empty;

            switch (commTransInfo.NetType)
            {
                case ScaleNetworkType.IPV4:
                case ScaleNetworkType.IPV6:
                case ScaleNetworkType.FTP:
                    strScaleKey = string.Format("{0}_{1}", clRecvFrom.Name, clRecvFrom.Port);
                    break;
                default:
                    strScaleKey = clRecvFrom.Name;
                    break;
            }

            // Only Download and Upload are handled. Any other TransType, or Data of a type not
            // tested below, leaves the scale's state unchanged.
            switch (commTransInfo.TransType)
            {
                case TransType.Download:
                    // Download with an object[] payload: after step 0, progress goes up by one. If
                    // the payload has three items and the third is non-null, the image files go
                    // next by FTP; otherwise the transfer completes. A later index completes at
                    // once.
                    if (commTransInfo.Data is object[])
                    {
                        if (Convert.ToInt32(m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex) == 0)
                        {
                            m_wndStatus.IncreaseProgress(strScaleKey);
                            
                            object[] objData = commTransInfo.Data as object[];
                            if (objData != null && objData.Length == 3 &&
                                objData[2] != null)
                            {
                                SendDataAfterSendImageFileThroughFTP(clRecvFrom);
                            }
                            else
                            {
                                // The final progress value is the number of records in the reply.
                                m_wndStatus.SetProgress(strScaleKey, recvData.arrData.Count);
                                SetStateInformation(strScaleKey, SendState.Complete, AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_COMPLETE", "Completed"));
                            }
                        }
                        else
                        {
                            m_wndStatus.SetProgress(strScaleKey, recvData.arrData.Count);
                            SetStateInformation(strScaleKey, SendState.Complete, AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_COMPLETE", "Completed"));
                        }
                    }
                    else if (commTransInfo.Data is KeyV2SendData)
                    {
                        // The step index is read as a SendType, and the next step is its numeric
                        // value plus one. For example, a current value of 3 gives 4, which is used
                        // both as the progress and, through ToString, as the status text.
                        KeyV2SendData.SendType nSendType = (KeyV2SendData.SendType)m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex;
                        KeyV2SendData.SendType nNextSendType = nSendType + 1;

                        switch (nSendType)
                        {
                            // After the second function-key packet, the image files go by FTP
                            // instead of a normal packet.
                            case KeyV2SendData.SendType.SEND_FUNC_KEY_2:
                                m_wndStatus.SetProgress(strScaleKey, (int)nNextSendType);
                                SetStateInformation(strScaleKey, SendState.Working, nNextSendType.ToString());
                                SendDataAfterSendImageFileThroughFTP(clRecvFrom);
                                break;

                            // These middle steps send the scale's next packet; any step not named
                            // here ends the transfer as Complete.
                            case KeyV2SendData.SendType.SEND_PROPERTY_PLU_IMAGE:
                            case KeyV2SendData.SendType.SEND_FUNC_KEY_1:
                            case KeyV2SendData.SendType.SEND_BASE_COLOR:
                            case KeyV2SendData.SendType.SEND_DEPT_KEY:
                                m_wndStatus.SetProgress(strScaleKey, (int)nNextSendType);
                                SetStateInformation(strScaleKey, SendState.Working, nNextSendType.ToString());
                                ProcNextSendDataToScale(strScaleKey);
                                break;

                            default:
                                m_wndStatus.SetProgress(strScaleKey, (int)nNextSendType);
                                SetStateInformation(strScaleKey, SendState.Complete, AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_COMPLETE", "Completed"));
                                break;                            
                        }
                    }
                    break;

                case TransType.Upload:
                    if (commTransInfo.Data is KeyV2RecvData)
                    {
                        // Upload with a KeyV2RecvData payload. Progress is the next step plus one,
                        // one higher than in Download, so a current step value of 0 shows 2.
                        KeyV2RecvData.ReceiveType nRecvType = (KeyV2RecvData.ReceiveType)m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex;
                        KeyV2RecvData.ReceiveType nNextRecvType = nRecvType + 1;

                        switch (nRecvType)
                        {
                            case KeyV2RecvData.ReceiveType.RECV_PARAMETER_1:
                            case KeyV2RecvData.ReceiveType.RECV_PARAMETER_2:
                            case KeyV2RecvData.ReceiveType.RECV_FUNC_TABLE:
                                m_wndStatus.SetProgress(strScaleKey, (int)nNextRecvType + 1);
                                SetStateInformation(strScaleKey, SendState.Working, nNextRecvType.ToString());
                                ProcNextSendDataToScale(strScaleKey);
                                break;
                            // After the store step, image files are fetched from the scale by FTP
                            // rather than by another packet.
                            case KeyV2RecvData.ReceiveType.RECV_STORE:
                                m_wndStatus.SetProgress(strScaleKey, (int)nNextRecvType + 1);
                                SetStateInformation(strScaleKey, SendState.Working, nNextRecvType.ToString());
                                GetImageFileFromFTP(clRecvFrom);
                                break;
                            case KeyV2RecvData.ReceiveType.RECV_FUNC_IMAGE:
                                m_wndStatus.SetProgress(strScaleKey, (int)nNextRecvType + 1);
                                SetStateInformation(strScaleKey, SendState.Complete, AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_COMPLETE", "Completed"));
                                break;
                            // An unlisted upload step does nothing, so the scale keeps its Working
                            // state.
                            default:
                                break;
                        }
                    }
                    else //The first step for uploading is not storing now, because file name is specified when sending key.
                    {
                        // In the plain upload, step 0 asks for the next packet, step 1 fetches
                        // images by FTP, and any later index is shown as a communication error.
                        switch (m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex)
                        {
                            case 0:
                                ProcNextSendDataToScale(strScaleKey);
                                break;
                            case 1:
                                GetImageFileFromFTP(clRecvFrom);
                                break;
                            default:
                                SetStateInformation(strScaleKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.Message, "ERROR_DEFUALT", "Communication Error"));
                                break;
                        }
                    }
                    break;
            }      
        }

        /// <summary>
        /// SLIDESHOW FOR CL7200
        /// </summary>
        /// <param name="commTransInfo"></param>
        /// <param name="clRecvFrom"></param>
        private void HandleSendNextSlideShow(CCommTransInfo commTransInfo, RecvFrom clRecvFrom)
        {
            // Runs the slide-show steps; the scale key is built the same way as in
            // OnDataRecvFromClient. Download handles an object[] payload, and only UploadAll is
            // handled for receiving; other transfer types do nothing.
            string strScaleKey = string.Empty;

            switch (commTransInfo.NetType)
            {
                case ScaleNetworkType.IPV4:
                case ScaleNetworkType.IPV6:
                case ScaleNetworkType.FTP:
                    strScaleKey = string.Format("{0}_{1}", clRecvFrom.Name, clRecvFrom.Port);
                    break;
                default:
                    strScaleKey = clRecvFrom.Name;
                    break;
            }

            switch (commTransInfo.TransType)
            {
                case TransType.Download:
                    if (commTransInfo.Data is object[])
                    {
                        // The scale's step index is read as a slide-show DownloadSendStep. The
                        // progress shown is the next step's value plus one, e.g. a current value
                        // of 0 gives 2.
                        GaltaVia.Data.Structure.SlideShow.DownloadSendStep nCurrentSendStep = (GaltaVia.Data.Structure.SlideShow.DownloadSendStep)m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex;
                        GaltaVia.Data.Structure.SlideShow.DownloadSendStep nNextSendStep = nCurrentSendStep + 1;                        

                        switch (nCurrentSendStep)
                        {
                            case GaltaVia.Data.Structure.SlideShow.DownloadSendStep.SlideShow:

                                object[] objData = commTransInfo.Data as object[];
                                // The FTP image step runs only when the payload has two items and
                                // the second is non-null; otherwise this step changes nothing and
                                // no further send starts.
                                if (objData != null && objData.Length == 2 && objData[1] != null)
                                {
                                    m_wndStatus.SetProgress(strScaleKey, (int)nNextSendStep + 1);
                                    SetStateInformation(strScaleKey, SendState.Working, string.Format("{0} {1}", m_mapStoreMenuList[StoreSubMenuCode.StoreLogo], AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_PROCESSING", "Processing...")));
                                    // The next step may end the scale before this returns: its state comes last.
                                    SendDataAfterSendImageFileThroughFTP(clRecvFrom);
                                }                                
                                break;

                            // Notify is the last download step, so the bar is set and the transfer
                            // is complete.
                            case GaltaVia.Data.Structure.SlideShow.DownloadSendStep.Notify:
                                m_wndStatus.SetProgress(strScaleKey, (int)nNextSendStep + 1);
                                SetStateInformation(strScaleKey, SendState.Complete, AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_COMPLETE", "Completed"));
                                break;
                        }
                    }
                    break;

                case TransType.UploadAll:
                    // In UploadAll, only the slide-show step moves on by fetching images over FTP;
                    // any other step index is reported as a communication error.
                    GaltaVia.Data.Structure.SlideShow.UploadSendStep nSendStep = (GaltaVia.Data.Structure.SlideShow.UploadSendStep)m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex;
                    switch (nSendStep)
                    {
                        case GaltaVia.Data.Structure.SlideShow.UploadSendStep.SlideShow:
                            GetImageFileFromFTP(clRecvFrom);
                            break;

                        default:
                            SetStateInformation(strScaleKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.Message, "ERROR_DEFUALT", "Communication Error"));
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// CATEGORY NAME FOR CL7200
        /// </summary>
        /// <param name="commTransInfo"></param>
        /// <param name="clRecvFrom"></param>
        private void HandleSendNextCategoryName(CCommTransInfo commTransInfo, RecvFrom clRecvFrom)
        {
            // Runs the category-image steps in the same way as the slide-show handler, using
            // CategoryImage step enums: download pushes images by FTP and then completes on
            // Notify, and UploadAll fetches images by FTP from the CategoryImage step.
            string strScaleKey = string.Empty;

            switch (commTransInfo.NetType)
            {
                case ScaleNetworkType.IPV4:
                case ScaleNetworkType.IPV6:
                case ScaleNetworkType.FTP:
                    strScaleKey = string.Format("{0}_{1}", clRecvFrom.Name, clRecvFrom.Port);
                    break;
                default:
                    strScaleKey = clRecvFrom.Name;
                    break;
            }

            switch (commTransInfo.TransType)
            {
                case TransType.Download:
                    if (commTransInfo.Data is object[])
                    {
                        GaltaVia.Data.Structure.CategoryImage.DownloadSendStep nCurrentSendStep = (GaltaVia.Data.Structure.CategoryImage.DownloadSendStep)m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex;
                        GaltaVia.Data.Structure.CategoryImage.DownloadSendStep nNextSendStep = nCurrentSendStep + 1;

                        switch (nCurrentSendStep)
                        {
                            case GaltaVia.Data.Structure.CategoryImage.DownloadSendStep.CategoryImage:

                                object[] objData = commTransInfo.Data as object[];
                                // The image step needs a two-item payload with a non-null second
                                // item; without it, nothing more is sent for this scale.
                                if (objData != null && objData.Length == 2 && objData[1] != null)
                                {
                                    m_wndStatus.SetProgress(strScaleKey, (int)nNextSendStep + 1);
                                    SetStateInformation(strScaleKey, SendState.Working, string.Format("{0} {1}", m_mapStoreMenuList[StoreSubMenuCode.StoreLogo], AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_PROCESSING", "Processing...")));
                                    // The next step may end the scale before this returns: its state comes last.
                                    SendDataAfterSendImageFileThroughFTP(clRecvFrom);
                                }
                                break;

                            case GaltaVia.Data.Structure.CategoryImage.DownloadSendStep.Notify:
                                m_wndStatus.SetProgress(strScaleKey, (int)nNextSendStep + 1);
                                SetStateInformation(strScaleKey, SendState.Complete, AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_COMPLETE", "Completed"));
                                break;
                        }
                    }
                    break;

                case TransType.UploadAll:
                    // Any UploadAll step other than CategoryImage ends as a communication error.
                    GaltaVia.Data.Structure.CategoryImage.UploadSendStep nSendStep = (GaltaVia.Data.Structure.CategoryImage.UploadSendStep)m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex;
                    switch (nSendStep)
                    {
                        case GaltaVia.Data.Structure.CategoryImage.UploadSendStep.CategoryImage:
                            GetImageFileFromFTP(clRecvFrom);
                            break;

                        default:
                            SetStateInformation(strScaleKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.Message, "ERROR_DEFUALT", "Communication Error"));
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Collects one Plu_ImageName for each distinct non-zero PLU number found in every page of
        /// every category of the scale's received key layout, each with department 1. The received
        /// data must be an object[] of two items whose first is a List&lt;IData&gt; starting with a
        /// Key; otherwise the list comes back empty. For example, pages [5, 0, 7] and [7, 9] give
        /// PLUs 5, 7 and 9.
        /// </summary>
        private static List<Plu_ImageName> GetPLUImageNameStructure(Dictionary<string, StRecvDataFromScale> dicRecvData, string strScaleKey)
        {
            Dictionary<uint, Plu_ImageName> dicImageName = new Dictionary<uint, Plu_ImageName>();

            if (dicRecvData.ContainsKey(strScaleKey) == true)
            {
                object[] objData = dicRecvData[strScaleKey].objRecvData as object[];
                if (objData != null && objData.Length == 2)
                {
                    List<IData> lstKeyData = objData[0] as List<IData>;

                    if (lstKeyData != null && lstKeyData.Count > 0)
                    {
                        // Only the first record of the key list is read as the layout; if it is
                        // not a Key, nothing is collected.
                        Key KeyData = lstKeyData[0] as Key;

                        if (KeyData != null)
                        {
                            foreach (KeyPLUCategory pluCategory in KeyData.arrPLUCategory)
                            {
                                foreach (KeyPLUPage pluPage in pluCategory.arrPLUPage)
                                {
                                    foreach (uint unValue in pluPage.arrPlu)
                                    {
                                        // Zero entries are skipped, and the dictionary keeps only
                                        // the first entry for a repeated PLU number.
                                        if ((unValue != 0x00) &&
                                            (dicImageName.ContainsKey(unValue) == false))
                                        {
                                            Plu_ImageName depInfoData = new Plu_ImageName();
                                            depInfoData.nDepart = 0x01;
                                            depInfoData.nPLU = unValue;

                                            dicImageName.Add(unValue, depInfoData);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return new List<Plu_ImageName>(dicImageName.Values);
        }

        /// <summary>
        /// Reads the image-name list, the second item of the scale's two-item received data, and
        /// turns it into files to fetch; with no entry for the key, or another shape, the list is
        /// empty.
        /// </summary>
        private static List<Plu_image> GetImageFileName(Dictionary<string, StRecvDataFromScale> dicRecvData, string strScaleKey)
        {
            List<Plu_image> lstImage = new List<Plu_image>();

            if (dicRecvData.ContainsKey(strScaleKey) == true)
            {
                object[] objData = dicRecvData[strScaleKey].objRecvData as object[];
                if (objData != null && objData.Length == 2)
                {
                    lstImage = GetImageToRecv(objData[1] as List<IData>);
                }
            }

            return lstImage;
        }

        /// <summary>
        /// Gives one Plu_image per distinct non-empty picture file name, each pointing at
        /// AppPath.AppImagePath. For example, names "a.bmp", "", "a.bmp" and "b.bmp" give two
        /// files. A null or empty list gives none.
        /// </summary>
        private static List<Plu_image> GetImageToRecv(List<IData> lstImageName)
        {
            Dictionary<string, Plu_image> lstImageFile = new Dictionary<string, Plu_image>();

            if (lstImageName != null && lstImageName.Count > 0)
            {
                Plu_image imageFile = null;
                // The foreach casts each IData to Plu_ImageName, so every element must be one, or
                // an InvalidCastException is thrown.
                foreach (Plu_ImageName pluName in lstImageName)
                {
                    if ((string.IsNullOrEmpty(pluName.strPictureFile) == false) &&
                        (lstImageFile.ContainsKey(pluName.strPictureFile) == false))
                    {
                        imageFile = new Plu_image();
                        imageFile.strName = pluName.strPictureFile;
                        imageFile.DestinationPath = AppPath.AppImagePath;

                        //init image file
                        lstImageFile.Add(imageFile.strName, imageFile);
                    }
                }
            }

            return new List<Plu_image>(lstImageFile.Values);
        }
    }
}
