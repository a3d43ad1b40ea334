using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor;
using AlteVik;
using AlteVik.AppDefines;
using AlteVik.AppScale;
using AlteVik.DBInfo;
using DBManager;

namespace CommManager
{
    /// <summary>
    /// The members the other parts of AppCommManager call: the link-state callback that starts a
    /// scale's transfer once its link is up, the direct-nutrition lookup of the library, the
    /// request builders of labels, keys and the date/time sync, their reply checks, and the FTP
    /// steps of a CL7200.
    /// </summary>
    public partial class AppCommManager
    {
        /// <summary>
        /// Link states of a scale: a link connected while opening starts its transfer; a link that
        /// cannot be made, a scale that stops answering, or a file its FTP server refuses, fails the scale.
        /// </summary>
        private int OnStateRecvFromClient(RecvFrom clRecvFrom, IData iRecvData)
        {
            if (iRecvData.GetCode() != RecvSate.Code || m_mapScaleSendInfo == null || m_wndStatus == null)
            {
                return 0;
            }
            string strKey = GetScaleKey(clRecvFrom);
            CScaleSendInfo obSend;
            if (!m_mapScaleSendInfo.TryGetValue(strKey, out obSend))
            {
                return 0;
            }
            switch (((RecvSate)iRecvData).StCode)
            {
                case STATE.SOCK_CONNECTED:
                case STATE.SUCCESS_INCLUDE:
                    if (obSend.Step == TransStep.OpenScale)
                        ProcStartSendDataToScale(strKey);
                    break;
                case STATE.FAIL:
                case STATE.SCALE_ERR_RETRYOVER:
                case STATE.LIB_ERR_SOCKET_CANT_OPEN:
                case STATE.SOCK_ERR_TIMEOUT:
                case STATE.SOCK_ERR_OPEN:
                case STATE.LIB_ERR_NOTSUPPORT_IN_THISMODEL:
                    obSend.Step = TransStep.SendScale;
                    SetStateInformation(strKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.CommManager, "ERROR_DEFAULT", "Communication Error") + string.Format(" ({0})", ((RecvSate)iRecvData).StCode));
                    break;
            }
            return 0;
        }

        /// <summary>
        /// The direct nutrition of a PLU (table DirectNutrition, by department and PLU number) as
        /// column name and text, empty when there is none.
        /// </summary>
        private Dictionary<string, string> OnDtNutriDataRecvFromDB(int nDept, int nPlu)
        {
            Dictionary<string, string> dicValue = new Dictionary<string, string>();
            CDBManager db = new CDBManager();
            int nIndex = 0;
            if (db.OpenDB((byte)AppDatabase.GetMainDBConnectionType(), (byte)AppDatabase.GetMainDatabaseType(), AppDatabase.AppDBConnectInfo(), ref nIndex) != 1)
            {
                return dicValue;
            }
            DataTable dtNutri;
            if (db.SelectCmd(nIndex, (uint)SP.EX_SP_SELECT_DATA, (int)SP._SP_SELECT_DIRECT_NUTRI, new ArrayList() { nDept, nPlu }, out dtNutri) == 1 && dtNutri.Rows.Count > 0)
            {
                foreach (DataColumn col in dtNutri.Columns)
                {
                    dicValue[col.ColumnName] = Convert.ToString(dtNutri.Rows[0][col]);
                }
            }
            db.CloseDB(nIndex);
            return dicValue;
        }

        /// <summary>
        /// An upload reads label 1 into the label folder, as "&lt;scale key&gt;_1.lbl".
        /// </summary>
        private IData[] GetLabelData(string strScaleKey, TransType nTransType)
        {
            System.IO.Directory.CreateDirectory(AppPath.AppLabelPath);
            return GetItemAtIndex(strScaleKey, nTransType, new Label_info() { nNo = 1, strName = System.IO.Path.Combine(AppPath.AppLabelPath, strScaleKey + "_1.lbl") });
        }

        private IData[] GetLabelDeleteData(string strScaleKey, TransType nTransType)
        {
            return GetItemAtIndex(strScaleKey, nTransType, null);
        }

        /// <summary>
        /// An upload reads the function keys and the PLU keys of the first category.
        /// </summary>
        private IData[] GetKeyData(string strScaleKey, TransType nTransType)
        {
            Key key = new Key() { nNo = 1, m_blSendFunction = true, m_blSendPlu = true };
            key.arrPLUCategory[0].blUseCategory = true;
            return GetItemAtIndex(strScaleKey, nTransType, key);
        }

        /// <summary>
        /// CL7200 keys: a KeyV2SendData sends its part of the current step (SendType), an object
        /// array its key records (element 0) at step 0; an upload sends the caller's KeyV2RecvData
        /// with the step as its current part, nothing when it holds no part for the step.
        /// </summary>
        private IData[] GetCL7200KeyData(string strScaleKey, TransType nTransType)
        {
            List<IData> lstData = new List<IData>();
            CScaleSendInfo obSend;
            if (!m_mapScaleSendInfo.TryGetValue(strScaleKey, out obSend))
            {
                return lstData.ToArray();
            }
            if (nTransType == TransType.UploadAll || nTransType == TransType.Upload)
            {
                KeyV2RecvData recv = m_CommTransInfo.Data as KeyV2RecvData ?? new KeyV2RecvData();
                recv.CurrentDataType = (KeyV2RecvData.ReceiveType)obSend.nCurrentDataIndex;
                if (recv.GetData() != null)
                {
                    lstData.Add(recv);
                }
            }
            else if (m_CommTransInfo.Data is KeyV2SendData)
            {
                IData part = ((KeyV2SendData)m_CommTransInfo.Data).GetData((KeyV2SendData.SendType)obSend.nCurrentDataIndex);
                if (part != null)
                {
                    lstData.Add(part);
                }
            }
            else if (m_CommTransInfo.Data is object[] && obSend.nCurrentDataIndex == 0 && ((object[])m_CommTransInfo.Data)[0] is IData[])
            {
                lstData.AddRange((IData[])((object[])m_CommTransInfo.Data)[0]);
            }
            return lstData.ToArray();
        }

        /// <summary>
        /// Sets the scale's date and time to this PC's (year, month, day, hour, minute, second).
        /// </summary>
        private IData GetDateTimeSyncData(string strScaleKey, TransType nTransType)
        {
            DateTime now = DateTime.Now;
            DateInfo info = new DateInfo() { nNo = 1 };
            info.arrSystemDate = new byte[] { (byte)(now.Year % 100), (byte)now.Month, (byte)now.Day, (byte)now.Hour, (byte)now.Minute, (byte)now.Second };
            return info;
        }

        private TransStatus CheckRecvLabelDataFromScale(string strScaleKey, int nWorkType, SendData recvData, out int nErrorCode)
        {
            return CheckRecvStepDataFromScale(strScaleKey, nWorkType, recvData, out nErrorCode);
        }

        private TransStatus CheckRecvKeyDataFromScale(string strScaleKey, int nWorkType, DataType nDataType, SendData recvData, out int nErrorCode)
        {
            return CheckRecvStepDataFromScale(strScaleKey, nWorkType, recvData, out nErrorCode);
        }

        private TransStatus CheckRecvKeyDataV2FromScale(string strScaleKey, int nWorkType, DataType nDataType, SendData recvData, out int nErrorCode)
        {
            return CheckRecvStepDataFromScale(strScaleKey, nWorkType, recvData, out nErrorCode);
        }

        private TransStatus CheckRecvDateTimeSyncFromScale(string strScaleKey, int nWorkType, SendData recvData, out int nErrorCode)
        {
            nErrorCode = recvData.CommState;
            return recvData.CommState == STATE.SUCCESS ? TransStatus.Complete : TransStatus.Fail;
        }

        /// <summary>
        /// Sends the image files of the transfer (element 2 of an object array, element 1 of the
        /// slide show's and category's, or the KeyV2ImageFileData of a KeyV2SendData) to the
        /// scale's FTP server, then goes on with the next request.
        /// </summary>
        private void SendDataAfterSendImageFileThroughFTP(RecvFrom clRecvFrom)
        {
            string strKey = GetScaleKey(clRecvFrom);
            List<IData> lstFile = new List<IData>();
            object[] arrData = m_CommTransInfo.Data as object[];
            if (arrData != null && arrData[arrData.Length - 1] is IData[])
            {
                lstFile.AddRange((IData[])arrData[arrData.Length - 1]);
            }
            KeyV2SendData v2 = m_CommTransInfo.Data as KeyV2SendData;
            if (v2 != null && v2.GetData(KeyV2SendData.SendType.KeyV2ImageFileData) != null)
            {
                lstFile.AddRange(((KeyV2ImageFileData)v2.GetData(KeyV2SendData.SendType.KeyV2ImageFileData)).GetData().ToArray());
            }
            int nRet = SendFilesThroughFTP(strKey, lstFile, WORK.DOWNLOAD);
            if (nRet != STATE.SUCCESS)
            {
                SetStateInformation(strKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.Message, "ERROR_DEFAULT", "Communication Error") + string.Format(" ({0})", nRet));
                return;
            }
            ProcNextSendDataToScale(strKey);
        }

        /// <summary>
        /// Fetches the image files the scale listed (the stored reply) from its FTP server into the
        /// image folder; the scale is complete when they arrived.
        /// </summary>
        private void GetImageFileFromFTP(RecvFrom clRecvFrom)
        {
            string strKey = GetScaleKey(clRecvFrom);
            List<IData> lstFile = new List<IData>(GetImageFileName(m_mapScaleRecvData, strKey).ToArray());
            int nRet = SendFilesThroughFTP(strKey, lstFile, WORK.UPLOAD);
            if (nRet != STATE.SUCCESS)
            {
                SetStateInformation(strKey, SendState.Fail, AppFunctions.GetCaption(AppCaptionCategory.Message, "ERROR_DEFAULT", "Communication Error") + string.Format(" ({0})", nRet));
                return;
            }
            SetStateInformation(strKey, SendState.Complete, AppFunctions.GetCaption(AppCaptionCategory.Message, "SEND_COMPLETE", "Completed"));
        }

        /// <summary>
        /// The slide-show files the scale listed in its reply, to fetch.
        /// </summary>
        private IData[] GetSlideShowFileName(Dictionary<string, StRecvDataFromScale> dicRecvData, string strScaleKey)
        {
            List<IData> lstFile = new List<IData>();
            if (dicRecvData.ContainsKey(strScaleKey) && dicRecvData[strScaleKey].objRecvData is List<IData>)
            {
                lstFile.AddRange(((List<IData>)dicRecvData[strScaleKey].objRecvData).FindAll(d => d is SlideShow));
            }
            return lstFile.ToArray();
        }

        /// <summary>
        /// The category pictures the scale listed in its reply, to fetch into the image folder.
        /// </summary>
        private IData[] GetCategoryImageFileName(Dictionary<string, StRecvDataFromScale> dicRecvData, string strScaleKey)
        {
            List<IData> lstFile = new List<IData>();
            if (dicRecvData.ContainsKey(strScaleKey) && dicRecvData[strScaleKey].objRecvData is List<IData>)
            {
                foreach (IData data in (List<IData>)dicRecvData[strScaleKey].objRecvData)
                {
                    if (data is CategoryImage)
                    {
                        ((CategoryImage)data).DestinationPath = AppPath.AppImagePath;
                        lstFile.Add(data);
                    }
                }
            }
            return lstFile.ToArray();
        }

        /// <summary>
        /// Sends files to (WORK.DOWNLOAD) or fetches them from (WORK.UPLOAD) the scale's FTP link,
        /// which the session opened when it went over FTP. STATE.SUCCESS when there is nothing to move.
        /// </summary>
        private int SendFilesThroughFTP(string strScaleKey, List<IData> lstFile, int nWorkType)
        {
            if (lstFile.Count == 0)
            {
                return STATE.SUCCESS;
            }
            CScaleSendInfo obSend = m_mapScaleSendInfo[strScaleKey];
            SendData objSendData = new SendData();
            objSendData.WorkType = nWorkType;
            objSendData.arrData.AddRange(lstFile);
            return m_clScales.SendData(obSend.strScaleName, obSend.nScaleTcpPort, objSendData);
        }

        /// <summary>
        /// The record of the transfer data (an IData array) at the scale's index for a download or
        /// a delete, uploadRequest for an upload; none past the end.
        /// </summary>
        private IData[] GetItemAtIndex(string strScaleKey, TransType nTransType, IData uploadRequest)
        {
            List<IData> lstData = new List<IData>();
            CScaleSendInfo obSend;
            if (m_mapScaleSendInfo.TryGetValue(strScaleKey, out obSend))
            {
                IData[] arrData = m_CommTransInfo.Data as IData[];
                if (nTransType == TransType.Upload || nTransType == TransType.UploadAll)
                {
                    if (uploadRequest != null && obSend.nCurrentDataIndex == 0)
                    {
                        lstData.Add(uploadRequest);
                    }
                }
                else if (arrData != null && obSend.nCurrentDataIndex < arrData.Length)
                {
                    lstData.Add(arrData[obSend.nCurrentDataIndex]);
                }
            }
            return lstData.ToArray();
        }

        /// <summary>
        /// Reply check of the step-wise transfers (labels, keys): success sends the next item until
        /// the last, stores what an upload read; a reply in progress (also a label's part that
        /// Scales passes on while it asks for the next) waits; any other state fails.
        /// </summary>
        private TransStatus CheckRecvStepDataFromScale(string strScaleKey, int nWorkType, SendData recvData, out int nErrorCode)
        {
            nErrorCode = recvData.CommState;
            if (recvData.CommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONSE || recvData.CommState == STATE.SOCK_SEND_REMAIN)
            {
                return TransStatus.Processing;
            }
            if (recvData.CommState != STATE.SUCCESS)
            {
                return TransStatus.Fail;
            }
            if (nWorkType == (int)TransType.Upload || nWorkType == (int)TransType.UploadAll)
            {
                StRecvDataFromScale stRecv = new StRecvDataFromScale();
                stRecv.strScaleKey = strScaleKey;
                stRecv.DataType = recvData.GetDataType();
                stRecv.TransType = nWorkType;
                stRecv.nResult = recvData.CommState;
                stRecv.nRecvCount = recvData.arrData.Count;
                stRecv.objRecvData = recvData.arrData;
                m_mapScaleRecvData[strScaleKey] = stRecv;
                return TransStatus.Complete;
            }
            CScaleSendInfo obSend = m_mapScaleSendInfo[strScaleKey];
            return obSend.nCurrentDataIndex >= obSend.nTotalDataCount - 1 ? TransStatus.Complete : TransStatus.SendNext;
        }

        /// <summary>
        /// The key of a scale in the maps and the dialog: "ip_port" over a network, the port name over serial.
        /// </summary>
        private string GetScaleKey(RecvFrom clRecvFrom)
        {
            return m_CommTransInfo.NetType == ScaleNetworkType.SerialPort ? clRecvFrom.Name : string.Format("{0}_{1}", clRecvFrom.Name, clRecvFrom.Port);
        }
    }
}
