/*
 * Decides, after each reply from a scale, whether a store-data transfer keeps waiting, sends its
 * next record, completes or fails, and builds the records to send at each step of slide-show and
 * category-image transfers. The current step of a transfer is the per-scale nCurrentDataIndex in
 * m_mapScaleSendInfo, read as a download or upload step value, while the payload and data type
 * come from the shared m_CommTransInfo. On a successful upload Reset step the scale's reply is
 * stored in m_mapScaleRecvData under the scale key. The Run step later passes that map to
 * GetSlideShowFileName or GetCategoryImageFileName to build its request, so the Reset reply must
 * be recorded before Run data is requested.
 */
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DBManager;
using AlteVik.AppDefines;
using System.Net.NetworkInformation;
using System.Threading;
using AlteVik.AppScale;

namespace CommManager
{
    public partial class AppCommManager
    {

        /// <summary>
        /// Maps the CommState of a received reply to a TransStatus for the given scale and work
        /// type. iRecvData must be a SendData, because the direct cast throws otherwise. nErrorCode
        /// receives the scale's response code only when the status is Fail; on every other path it
        /// keeps its starting value of 1.
        /// </summary>
        TransStatus CheckRecvStoreDataFromScale(string strScaleKey, int nWorkType, ScaleNetworkType netType, IData iRecvData, out int nErrorCode)
        {
            // Ready is returned whenever no branch assigns a status, for example a timeout on a
            // Download, or a success whose work type, step or network type is not handled below.
            TransStatus nStatus = TransStatus.Ready;
            nErrorCode = 0x00000001;

            SendData stRecvDt = (SendData)iRecvData;
            int nScaleResponse = stRecvDt.CommState;
            switch (nScaleResponse)
            {
                // On a timeout, only UploadAll and ManualPopUpDown are kept Processing; any other
                // work type ends with Ready and an error code of 1 rather than Fail.
                case CResult.S_TCP_TIMEOUT:
                    //Wi-Fi 및 Ethernet 통신의 경우 Timeout 일때 내부저장소와 클라우드를 확인하여 이어서 진행을 할 수 있도록 추가합니다.
                    if (nWorkType == (int)TransType.UploadAll || nWorkType == (int)TransType.ManualPopUpDown)
                    {
                        nStatus = TransStatus.Processing;
                    }
                    break;
                case (int)Zaldetor.ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONSE:
                    // A multi-record send acknowledges each record before the last one: wait for it.
                    nStatus = TransStatus.Processing;
                    break;
                case CResult.S_SUCCESS:
                    // Success handling depends on the work type, and for uploads also on the data
                    // type and the current step index.
                    switch (nWorkType)
                    {
                        case (int)TransType.Download:
                        case (int)TransType.SDUpload:
                            {
                                // The last index is one less than the total. With nTotalDataCount
                                // 3, indexes 0 and 1 give SendNext and index 2 gives Complete;
                                // with a total of 0 the index never equals -1, so the result is
                                // always SendNext.
                                if (m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex == m_mapScaleSendInfo[strScaleKey].nTotalDataCount - 1)
                                {
                                    nStatus = TransStatus.Complete;
                                }
                                else
                                {
                                    nStatus = TransStatus.SendNext;
                                }

                                break;
                            }
                        case (int)TransType.Upload:
                        case (int)TransType.UploadAll:
                            {
                                SlideShow.UploadSendStep step;
                                // Both sides are cast to int because the transfer's data type and
                                // the protocol's data type are different enum types.
                                if ((int)m_CommTransInfo.DataType == (int)ScaleProtocol.DataType.SlideShow)
                                {
                                    // The same index that counts records for downloads is read
                                    // here as an upload step, so index 0 and 1 select Reset and
                                    // Run only as far as the step enum defines them.
                                    step = (SlideShow.UploadSendStep)m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex;
                                    switch (step)
                                    {
                                        case SlideShow.UploadSendStep.Reset:
                                            {
                                                // The Reset reply is kept so that the Run step can
                                                // build its file-name request from the data the
                                                // scale returned.
                                                StRecvDataFromScale stRecvDtFromScale = new StRecvDataFromScale();
                                                stRecvDtFromScale.DataType = stRecvDt.GetDataType();
                                                stRecvDtFromScale.TransType = nWorkType;
                                                stRecvDtFromScale.nResult = stRecvDt.CommState;
                                                stRecvDtFromScale.nRecvCount = stRecvDt.arrData.Count;
                                                stRecvDtFromScale.objRecvData = stRecvDt.arrData;

                                                m_mapScaleRecvData.Add(strScaleKey, stRecvDtFromScale);
                                                // Over Wi-Fi the Reset reply leads to SendNext, so
                                                // the Run step is sent next; over LAN the transfer
                                                // completes after Reset; any other network type
                                                // leaves the status Ready.
                                                if (netType == ScaleNetworkType.WIFI)
                                                    nStatus = TransStatus.SendNext;
                                                else if (netType == ScaleNetworkType.LAN)
                                                    nStatus = TransStatus.Complete;

                                                break;
                                            }
                                        // The Run reply ends the slide-show upload; nothing from
                                        // it is stored.
                                        case SlideShow.UploadSendStep.Run:
                                            {
                                                nStatus = TransStatus.Complete;
                                                break;
                                            }
                                    }
                                }
                                else if ((int)m_CommTransInfo.DataType == (int)ScaleProtocol.DataType.CategoryImage)
                                {
                                    // Category-image uploads follow the same Reset and Run
                                    // sequence as slide shows, using their own step enum.
                                    CategoryImage.UploadSendStep cateStep = (CategoryImage.UploadSendStep)m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex;
                                    switch (cateStep)
                                    {
                                        // As for slide shows, the reply is stored for the Run
                                        // step, and the network type decides between SendNext and
                                        // Complete.
                                        case CategoryImage.UploadSendStep.Reset:
                                            {
                                                StRecvDataFromScale stRecvDtFromScale = new StRecvDataFromScale();
                                                stRecvDtFromScale.DataType = stRecvDt.GetDataType();
                                                stRecvDtFromScale.TransType = nWorkType;
                                                stRecvDtFromScale.nResult = stRecvDt.CommState;
                                                stRecvDtFromScale.nRecvCount = stRecvDt.arrData.Count;
                                                stRecvDtFromScale.objRecvData = stRecvDt.arrData;

                                                m_mapScaleRecvData.Add(strScaleKey, stRecvDtFromScale);
                                                if (netType == ScaleNetworkType.WIFI)
                                                    nStatus = TransStatus.SendNext;
                                                else if (netType == ScaleNetworkType.LAN)
                                                    nStatus = TransStatus.Complete;

                                                break;
                                            }
                                        case CategoryImage.UploadSendStep.Run:
                                            {
                                                nStatus = TransStatus.Complete;
                                                break;
                                            }
                                    }
                                }
                                else
                                {
                                    // Any other uploaded data type finishes after a single
                                    // successful reply. Unlike the Reset branches, this record
                                    // also stores the scale key.
                                    StRecvDataFromScale stRecvDtFromScale = new StRecvDataFromScale();
                                    stRecvDtFromScale.strScaleKey = strScaleKey;
                                    stRecvDtFromScale.DataType = stRecvDt.GetDataType();
                                    stRecvDtFromScale.TransType = nWorkType;
                                    stRecvDtFromScale.nResult = stRecvDt.CommState;
                                    stRecvDtFromScale.nRecvCount = stRecvDt.arrData.Count;
                                    stRecvDtFromScale.objRecvData = stRecvDt.arrData;

                                    m_mapScaleRecvData.Add(strScaleKey, stRecvDtFromScale);
                                    nStatus = TransStatus.Complete;
                                }
                                break;
                            }
                        // A manual transfer completes on its first successful reply.
                        case (int)TransType.ManualPopUpDown:
                            {
                                nStatus = TransStatus.Complete;
                                break;
                            }
                    }
                    break;
                // Every other response code, including unknown ones, becomes the error code and
                // fails the transfer.
                default:
                    {
                        nErrorCode = nScaleResponse;
                        nStatus = TransStatus.Fail;	
                        break;
                    }
            }

            return nStatus;
        }

        /// <summary>
        /// Builds the slide-show records to send for the scale's current step. It returns an empty
        /// array, never null, when the scale key is unknown, the work type is neither Download nor
        /// UploadAll, the payload is not an object array, or the step is not handled.
        /// </summary>
        private IData[] GetRemoteControlData(string strScaleKey, TransType nTransType)
        {
            List<IData> arrayRemoteData = new List<IData>();
            if (m_mapScaleSendInfo.ContainsKey(strScaleKey))
            {
                switch (nTransType)
                {
                    case TransType.Download:
                    case TransType.UploadAll:
                        {
                            // Download and UploadAll share one case, and this test picks the
                            // branch for each.
                            if (nTransType == TransType.Download)
                            {
                                // For a download, the payload is an object array whose element 0
                                // holds the count request records and element 1 holds the index
                                // request records, each as an IData array.
                                if (m_CommTransInfo.Data is object[])
                                {
                                    object[] arrTransData = m_CommTransInfo.Data as object[];
                                    if (arrTransData != null)
                                    {
                                        // The step comes from the scale's current index, so
                                        // CheckRecvStoreDataFromScale moving to the next index
                                        // switches the request from Count to Index.
                                        SlideShow.DownloadSendStep step = (SlideShow.DownloadSendStep)m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex;
                                        switch (step)
                                        {
                                            case SlideShow.DownloadSendStep.Count:
                                                {
                                                    // A null element adds nothing, so an empty array is
                                                    // returned for that step.
                                                    if (arrTransData[0] != null)
                                                        arrayRemoteData.AddRange((IData[])arrTransData[0]);

                                                    break;
                                                }
                                            case SlideShow.DownloadSendStep.Index:
                                                {
                                                    if (arrTransData[1] != null)
                                                        arrayRemoteData.AddRange((IData[])arrTransData[1]);

                                                    break;
                                                }
                                        }

                                    }
                                }
                            }
                            else if (nTransType == TransType.UploadAll)
                            {
                                if (m_CommTransInfo.Data is object[])
                                {
                                    // For an upload, the same current index is read as an upload
                                    // step instead of a download step.
                                    SlideShow.UploadSendStep step = (SlideShow.UploadSendStep)m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex;
                                    switch (step)
                                    {
                                        case SlideShow.UploadSendStep.Reset:
                                            {
                                                object[] arrTransData = m_CommTransInfo.Data as object[];
                                                // The Reset step sends only element 1 of a
                                                // two-element payload, as a single record; a payload
                                                // of any other length sends nothing.
                                                if (arrTransData != null && arrTransData.Length == 2)
                                                    arrayRemoteData.Add(arrTransData[1] as IData);

                                                break;
                                            }
                                        case SlideShow.UploadSendStep.Run:
                                            {
                                                // The Run request is built from the reply that
                                                // CheckRecvStoreDataFromScale stored under this
                                                // scale key at the Reset step.
                                                arrayRemoteData.AddRange(GetSlideShowFileName(m_mapScaleRecvData, strScaleKey));

                                                break;
                                            }
                                    }
                                }
                            }
                            break;
                        }
                }
            }

            return arrayRemoteData.ToArray();
        }

        /// <summary>
        /// Builds the category-image records to send for the scale's current step. It uses the same
        /// payload layout and empty-array results as GetRemoteControlData, but reads the index
        /// through the CategoryImage step enums.
        /// </summary>
        private IData[] GetCategoryNameData(string strScaleKey, TransType nTransType)
        {
            List<IData> arrayRemoteData = new List<IData>();
            if (m_mapScaleSendInfo.ContainsKey(strScaleKey))
            {
                switch (nTransType)
                {
                    case TransType.Download:
                    case TransType.UploadAll:
                        {
                            if (nTransType == TransType.Download)
                            {
                                if (m_CommTransInfo.Data is object[])
                                {
                                    object[] arrTransData = m_CommTransInfo.Data as object[];
                                    if (arrTransData != null)
                                    {
                                        // The current index selects the count request at the first
                                        // step and the index request after it.
                                        CategoryImage.DownloadSendStep step = (CategoryImage.DownloadSendStep)m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex;
                                        switch (step)
                                        {
                                            case CategoryImage.DownloadSendStep.Count:
                                                {
                                                    // Element 0 holds the count request records; when it
                                                    // is null, nothing is sent for this step.
                                                    if (arrTransData[0] != null)
                                                        arrayRemoteData.AddRange((IData[])arrTransData[0]);

                                                    break;
                                                }
                                            case CategoryImage.DownloadSendStep.Index:
                                                {
                                                    if (arrTransData[1] != null)
                                                        arrayRemoteData.AddRange((IData[])arrTransData[1]);

                                                    break;
                                                }
                                        }

                                    }
                                }
                            }
                            else if (nTransType == TransType.UploadAll)
                            {
                                if (m_CommTransInfo.Data is object[])
                                {
                                    // For an upload, the current index is read as a category-image
                                    // upload step.
                                    CategoryImage.UploadSendStep step = (CategoryImage.UploadSendStep)m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex;
                                    switch (step)
                                    {
                                        case CategoryImage.UploadSendStep.Reset:
                                            {
                                                object[] arrTransData = m_CommTransInfo.Data as object[];
                                                // The Reset request is element 1 of a two-element
                                                // payload, added as one record.
                                                if (arrTransData != null && arrTransData.Length == 2)
                                                    arrayRemoteData.Add(arrTransData[1] as IData);

                                                break;
                                            }
                                        case CategoryImage.UploadSendStep.Run:
                                            {
                                                // The Run request depends on the Reset reply stored
                                                // in m_mapScaleRecvData for this scale key, so it
                                                // can be built only after that reply has arrived.
                                                arrayRemoteData.AddRange(GetCategoryImageFileName(m_mapScaleRecvData, strScaleKey));

                                                break;
                                            }
                                    }
                                }
                            }
                            break;
                        }
                }
            }

            return arrayRemoteData.ToArray();
        }
    }
}
