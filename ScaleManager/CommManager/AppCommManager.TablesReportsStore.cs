/*
 * Builds the payload for each step of a table, report or store-data exchange with a scale, and
 * turns each scale reply into a TransStatus. For a scale key, the CScaleSendInfo in
 * m_mapScaleSendInfo supplies nCurrentDataIndex. That index selects an element of the prepared
 * array in m_CommTransInfo.Data for download and delete-one steps; upload-all and delete-all steps
 * get a newly built object of the requested type instead. The reply checks return SendNext until
 * the index reaches nTotalDataCount - 1, then Complete. They store uploaded rows in
 * m_mapScaleRecvData under the scale key. m_CommTransInfo.Data must hold the type that matches the
 * requested data kind.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using GaltaVia.Data;
using GaltaVia.Data.Structure;

using DBManager;
using AlteVik;
using AlteVik.AppDefines;
using AppDefines = AlteVik.AppDefines;

namespace CommManager
{
    public partial class AppCommManager
    {
        #region Data Traffic
        /// <summary>
        /// 메인 DB로부터 받아온 Data를 Scale로 보내기위한 Data 를 리턴한다.
        /// </summary>
        /// <param name="nDataType">Transfer하고 싶은 Data 종류</param>
        /// <param name="nDataIndex">Transfer하고 싶은 Data의 index, 데이터 뭉치에서의 특정 index</param>
        /// <returns>Transfer하고 싶은 Data를의 상세정보</returns>
        private IData GetDownTableData(AppDefines.DataType nDataType, int nDataIndex)
        {
            // objData stays null when the index is past the end, so a too-large index gives the
            // caller null instead of an exception.
            IData objData = null;
            IData[] arrIData = null;
            // Each case casts the shared m_CommTransInfo.Data to the array type for that data
            // kind, so the prepared data must be an array of that type or the cast throws
            // InvalidCastException. A data type that no case lists leaves arrIData null, so the
            // length check below needs one of these cases to match.
            switch (nDataType)
            {
                case AppDefines.DataType.DATA_DEPART: arrIData = (Depart[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_DISCOUNT: arrIData = (Discount[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_DISCOUNT_KEY: arrIData = (DiscountKey[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_GROUP: arrIData = (Group[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_TAX: arrIData = (Tax[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_SALEMSG: arrIData = (SaleMsg[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_ORIGIN: arrIData = (Origin[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_NATION: arrIData = (Nation[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_TARE: arrIData = (Tare[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_BARCODE: arrIData = (Barcode[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_SYMBOL: arrIData = (Symbol[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_INGREDIENT: arrIData = (Ingredient[])m_CommTransInfo.Data; break;
                // The nutrition array type depends on AppInformation.AppApplyEURegulation: 0
                // expects Nutrition[], and any other value expects NutritionEU[]. The prepared
                // data must have been built under the same setting or the cast fails.
                case AppDefines.DataType.DATA_NUTRITION:
                    if (AppInformation.AppApplyEURegulation == 0)
                        arrIData = (Nutrition[])m_CommTransInfo.Data;
                    else
                        arrIData = (NutritionEU[])m_CommTransInfo.Data;
                    break;
                case AppDefines.DataType.DATA_KTRACE:  arrIData = (KTraceability[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_CLASSINFO:   arrIData = (Ktrace_Grade[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_PARTINFO:    arrIData = (Ktrace_Part[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_USEINFO:     arrIData = (Ktrace_Use[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_SLAUINFO:    arrIData = (Ktrace_slaught[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_TRACEABILITY:    arrIData = (Traceability[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_SLAUGHT:  arrIData = (Slaught[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_CUTTING:  arrIData = (Cutting[])m_CommTransInfo.Data; break;
            }
            // Only the upper bound is checked, so nDataIndex must not be negative. For example,
            // with 3 prepared items, indices 0 to 2 return an element and index 3 returns null.
            if (nDataIndex < arrIData.GetLength(0))
                objData = arrIData[nDataIndex];

            return objData;
        }
        /// <summary>
        /// Scale의 Data를 업데이트하려는 경우, 커뮤니케이션 단위로 분리하여 Data를 사용하도록 하는 함수
        /// </summary>
        /// <param name="nDataType">커뮤니케이션 하고자는 Data Type</param>
        /// <param name="nDataIndex">커뮤니케이션 하고자 하는 데이터의 Index</param>
        /// <returns>커뮤니케이션 하고자하는 Data</returns>
        private IData GetUploadAllTableData(AppDefines.DataType nDataType, int nDataIndex)
        {
            // Upload-all does not read prepared rows. It returns a request object of the wanted
            // type with nNo set to 1, and nDataIndex does not affect the result.
            IData objData = null;
            switch (nDataType)
            {
                case AppDefines.DataType.DATA_DEPART:
                    objData = new Depart() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_DISCOUNT:
                    // The discount request also has nDeptNo and nPluNo set to 1. It takes its sub
                    // data from the first prepared Discount, so m_CommTransInfo.Data must be a
                    // non-empty Discount[] even for an upload.
                    objData = new Discount() { nDeptNo = 1, nPluNo = 1, nNo = 1 };
                    ((Discount)objData).SetSubData(((Discount[])m_CommTransInfo.Data)[0].GetSubData());
                    break;
                case AppDefines.DataType.DATA_DISCOUNT_KEY:
                    objData = new DiscountKey() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_GROUP:
                    objData = new Group() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_TAX:
                    objData = new Tax() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_SALEMSG:
                    objData = new SaleMsg() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_ORIGIN:
                    objData = new Origin() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_NATION:
                    objData = new Nation() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_TARE:
                    objData = new Tare() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_BARCODE:
                    objData = new Barcode() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_SYMBOL:
                    objData = new Symbol() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_INGREDIENT:
                    objData = new Ingredient() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_NUTRITION:
                    // The same regulation flag chooses between the Nutrition and NutritionEU
                    // request types, so the request type matches the one the download path
                    // expects.
                    if (AppInformation.AppApplyEURegulation == 0)
                        objData = new Nutrition() { nNo = 1 };
                    else
                        objData = new NutritionEU() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_KTRACE:
                    objData = new KTraceability() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_CLASSINFO:
                    objData = new Ktrace_Grade() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_PARTINFO:
                    objData = new Ktrace_Part() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_USEINFO:
                    objData = new Ktrace_Use() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_SLAUINFO:
                    objData = new Ktrace_slaught() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_TRACEABILITY:
                    objData = new Traceability() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_SLAUGHT:
                    objData = new Slaught() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_CUTTING:
                    objData = new Cutting() { nNo = 1 };
                    break;
            }
            // A data type with no case here returns null.
            return objData;
        }
        /// <summary>
        /// Scale의 Data를 Delete하려는 경우, 커뮤니케이션 단위로 분리하여 Data를 사용하도록 하는 함수
        /// </summary>
        private IData GetDeleteOneTableData(AppDefines.DataType nDataType, int nDataIndex)
        {
            // Delete-one selects the element to delete from the prepared array by index, the same
            // way the download path does. The same cast and index rules apply.
            IData objData = null;
            IData[] arrIData = null;
            switch (nDataType)
            {
                case AppDefines.DataType.DATA_DEPART: arrIData = (Depart[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_DISCOUNT: arrIData = (Discount[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_DISCOUNT_KEY: arrIData = (DiscountKey[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_GROUP: arrIData = (Group[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_TAX: arrIData = (Tax[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_SALEMSG: arrIData = (SaleMsg[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_ORIGIN: arrIData = (Origin[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_NATION: arrIData = (Nation[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_TARE: arrIData = (Tare[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_BARCODE: arrIData = (Barcode[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_SYMBOL: arrIData = (Symbol[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_INGREDIENT: arrIData = (Ingredient[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_NUTRITION:
                    // Whether Nutrition[] or NutritionEU[] is expected depends on the EU
                    // regulation flag, as in the download path.
                    if (AppInformation.AppApplyEURegulation == 0)
                        arrIData = (Nutrition[])m_CommTransInfo.Data;
                    else
                        arrIData = (NutritionEU[])m_CommTransInfo.Data;
                    break;
                case AppDefines.DataType.DATA_KTRACE:  arrIData = (KTraceability[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_CLASSINFO:   arrIData = (Ktrace_Grade[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_PARTINFO:    arrIData = (Ktrace_Part[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_USEINFO:     arrIData = (Ktrace_Use[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_SLAUINFO:    arrIData = (Ktrace_slaught[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_TRACEABILITY:    arrIData = (Traceability[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_SLAUGHT:  arrIData = (Slaught[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_CUTTING:  arrIData = (Cutting[])m_CommTransInfo.Data; break;
            }
            // With no matching case, arrIData is null here, so the data type must be one listed
            // above. A negative index throws rather than returning null.
            if (nDataIndex < arrIData.GetLength(0))
                objData = arrIData[nDataIndex];

            return objData;
        }
        private IData GetDeleteAllTableData(AppDefines.DataType nDataType, int nDataIndex)
        {
            // Delete-all sends a default-constructed object. Only its type identifies which table
            // is meant; no prepared data is read and nDataIndex is not used.
            IData objData = null;
            switch (nDataType)
            {
                case AppDefines.DataType.DATA_DEPART: 
                    objData = new Depart();
                    break;
                case AppDefines.DataType.DATA_DISCOUNT:
                    objData = new Discount();
                    break;
                case AppDefines.DataType.DATA_DISCOUNT_KEY:
                    objData = new DiscountKey();
                    break;
                case AppDefines.DataType.DATA_GROUP:
                    objData = new Group();
                    break;
                case AppDefines.DataType.DATA_TAX:
                    objData = new Tax();
                    break;
                case AppDefines.DataType.DATA_SALEMSG:
                    objData = new SaleMsg();
                    break;
                case AppDefines.DataType.DATA_ORIGIN:
                    objData = new Origin();
                    break;
                case AppDefines.DataType.DATA_NATION:
                    objData = new Nation();
                    break;
                case AppDefines.DataType.DATA_TARE:
                    objData = new Tare();
                    break;
                case AppDefines.DataType.DATA_BARCODE:
                    objData = new Barcode();
                    break;
                case AppDefines.DataType.DATA_SYMBOL:
                    objData = new Symbol();
                    break;
                case AppDefines.DataType.DATA_INGREDIENT:
                    objData = new Ingredient();
                    break;
                case AppDefines.DataType.DATA_NUTRITION:
                    // The object created for nutrition follows the regulation flag, so it is the
                    // same type as in the other paths.
                    if (AppInformation.AppApplyEURegulation == 0)
                        objData = new Nutrition();
                    else
                        objData = new NutritionEU();
                    break;
                case AppDefines.DataType.DATA_KTRACE:
                    objData = new KTraceability();
                    break;
                case AppDefines.DataType.DATA_CLASSINFO:
                    objData = new Ktrace_Grade();
                    break;
                case AppDefines.DataType.DATA_PARTINFO:
                    objData = new Ktrace_Part();
                    break;
                case AppDefines.DataType.DATA_USEINFO:
                    objData = new Ktrace_Use();
                    break;
                case AppDefines.DataType.DATA_SLAUINFO:
                    objData = new Ktrace_slaught();
                    break;
                case AppDefines.DataType.DATA_TRACEABILITY:
                    objData = new Traceability();
                    break;
                case AppDefines.DataType.DATA_SLAUGHT:
                    objData = new Slaught();
                    break;
                case AppDefines.DataType.DATA_CUTTING:
                    objData = new Cutting();
                    break;
            }
            return objData;
        }
        /// <summary>
        /// Turns one scale reply for a table transfer into a TransStatus, given the work type that
        /// was sent. For table uploads, it also records the received rows in m_mapScaleRecvData.
        /// </summary>
        private TransStatus CheckRecvTableDataFromScale(string strScaleKey, int nWorkType, IData iRecvData, out int nErrorCode)
        {
            TransStatus emTransStatus = TransStatus.Ready;
            // The error code keeps this default in every case except the failure branch, which
            // replaces it with the scale's own state.
            nErrorCode = (int)AppDefines.CommErrorCode.Com_Scale_Offline;           // 1

            // The reply must be a SendData; its CommState chooses the outcome.
            SendData objRecvData = (SendData)iRecvData;
            switch (objRecvData.CommState)
            {
                // CommState 1 is handled as success.
                case 1:
                    switch (nWorkType)
                    {
                        case (int)TransType.Download:
                        case (int)TransType.DeleteAll:
                        case (int)TransType.DeleteOne:
                            // On success, a send-type job finishes only after its last item. For
                            // example, with nTotalDataCount 5, index 4 gives Complete and indices
                            // 0 to 3 give SendNext.
                            if (m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex == m_mapScaleSendInfo[strScaleKey].nTotalDataCount - 1)
                            {
                                emTransStatus = TransStatus.Complete;
                            }
                            else
                            {
                                emTransStatus = TransStatus.SendNext;
                            }
                            break;
                        case (int)TransType.Upload:
                        case (int)TransType.UploadAll:
                            // For uploads, the reply's data type, work type, result and received
                            // rows are packed into one record keyed by the scale.
                            AppDefines.StRecvDataFromScale stRecvDataFromScale = new AppDefines.StRecvDataFromScale();
                            stRecvDataFromScale.strScaleKey = strScaleKey;
                            stRecvDataFromScale.DataType = objRecvData.GetDataType();
                            stRecvDataFromScale.TransType = nWorkType;
                            stRecvDataFromScale.nResult = objRecvData.CommState;
                            stRecvDataFromScale.nRecvCount = objRecvData.arrData.Count;
                            stRecvDataFromScale.objRecvData = objRecvData.arrData;
                            // The record is added without first checking for an existing entry for
                            // this key; the report handler below merges into an existing entry
                            // instead.
                            m_mapScaleRecvData.Add(strScaleKey, stRecvDataFromScale);
                            // A single successful reply completes a table upload; there is no
                            // SendNext step for uploads here.
                            emTransStatus = TransStatus.Complete;
                            break;
                    }
                    break;
                // A reply that the scale is still working gives Processing only for Upload and
                // DeleteOne. For other work types, the initial Ready status is returned.
                case (int)AppDefines.CommErrorCode.Com_Doing:
                    if (nWorkType == (int)TransType.Upload || nWorkType == (int)TransType.DeleteOne)
                    {
                        emTransStatus = TransStatus.Processing;
                    }
                    break;
                // Any other CommState is a failure, and that CommState is passed back as the error
                // code.
                default:
                    nErrorCode = objRecvData.CommState;
                    emTransStatus = TransStatus.Fail;
                    break;
            }
            return emTransStatus;
        }
        #endregion // Data Traffic

        #region Report
        /// <summary>
        /// Builds the report request for the scale's current step, or returns null when the scale
        /// key has no send info.
        /// </summary>
        private IData GetReportData(string strScaleKey, TransType nTransType)
        {
            IData objRecvData = null;
            if (m_mapScaleSendInfo.ContainsKey(strScaleKey))
            {
                CScaleSendInfo objScaleSendInfo = m_mapScaleSendInfo[strScaleKey];
                switch (nTransType)
                {
                    // Download and DeleteOne have no report payload, so the result stays null.
                    case TransType.Download:
                    case TransType.DeleteOne:
                        break;
                    case TransType.DeleteAll:
                        // For delete-all, m_CommTransInfo.Data holds one Report_delete object, not
                        // an array. nPart is set on that same instance: 8 by default, and 9 when
                        // nPeriodType is 2. For example, nPeriodType 1 gives nPart 8.
                        objRecvData = (Report_delete)m_CommTransInfo.Data;
                        ((Report_delete)objRecvData).nPart = 8;
                        if (((Report_delete)objRecvData).nPeriodType == 2)
                            ((Report_delete)objRecvData).nPart = 9;
                        break;
                    case TransType.Upload:
                    case TransType.UploadAll:
                        // Upload steps choose their report kind from the current index into the
                        // prepared list of report types.
                        objRecvData = GetUploadReportData(objScaleSendInfo.nCurrentDataIndex);
                        break;
                }
            }
            return objRecvData;
        }

        /// <summary>
        /// Scale의 Data를 업데이트하려는 경우, 커뮤니케이션 단위로 분리하여 Data를 사용하도록 하는 함수
        /// </summary>
        /// <param name="nDataIndex">커뮤니케이션 하고자 하는 데이터의 Index</param>
        /// <returns>커뮤니케이션 하고자하는 Data</returns>
        private IData GetUploadReportData(int nDataIndex)
        {
            IData objData = null;
            // REPORT_MIN is only a starting value. The result is decided by the listed report
            // types, and anything else returns null.
            AppDefines.REPORT_DATA_TYPE nDataType = AppDefines.REPORT_DATA_TYPE.REPORT_MIN;
            // For report uploads, m_CommTransInfo.Data must be an array of REPORT_DATA_TYPE, one
            // entry per upload step.
            AppDefines.REPORT_DATA_TYPE[] arrDataType = (AppDefines.REPORT_DATA_TYPE[])m_CommTransInfo.Data;
            // An index at or past the end of the list gives null. For example, with 4 report
            // types, index 4 returns null.
            if (nDataIndex < arrDataType.GetLength(0))
            {
                nDataType = arrDataType[nDataIndex];
                switch (nDataType)
                {
                    case AppDefines.REPORT_DATA_TYPE.REPORT_TYPE_PLU: objData = new Report_plu(); break;
                    case AppDefines.REPORT_DATA_TYPE.REPORT_TYPE_SCALE: objData = new Report_scale(); break;
                    case AppDefines.REPORT_DATA_TYPE.REPORT_TYPE_GROUP: objData = new Report_group(); break;
                    case AppDefines.REPORT_DATA_TYPE.REPORT_TYPE_CLERK: objData = new Report_clerk(); break;
                    case AppDefines.REPORT_DATA_TYPE.REPORT_TYPE_TAX: objData = new Report_tax(); break;
                    case AppDefines.REPORT_DATA_TYPE.REPORT_TYPE_DEPART: objData = new Report_depart(); break;
                    case AppDefines.REPORT_DATA_TYPE.REPORT_TYPE_HOURLY_DATA: objData = new Report_hourly(); break;
                    // The delete type, when it appears in the upload list, becomes a Report_delete
                    // request with nPart 9 and nPeriodType 0. It is not taken from the prepared
                    // data.
                    case AppDefines.REPORT_DATA_TYPE.REPORT_TYPE_DELETE1: objData = new Report_delete() { nPart = 9, nPeriodType = 0 }; break;
                }
            }
            return objData;
        }
        /// <summary>
        /// Data Type String을 리턴한다.
        /// </summary>
        /// <param name="code">code값</param>
        /// <returns>String</returns>
        private string GetReportTypeString(int code)
        {
            // Codes not listed below return an empty string.
            string strRet = "";
            switch (code)
            {
                case 62:
                    strRet = "Clerk";
                    break;
                case 66:
                    strRet = "Department";
                    break;
                case 65:
                    strRet = "Group";
                    break;
                case 67:
                    strRet = "Hourly";
                    break;
                case 63:
                    strRet = "PLU";
                    break;
                case 61:
                    strRet = "Scale";
                    break;
                case 68:
                    strRet = "Tax";
                    break;
                case 69:
                    strRet = "Delete scale";
                    break;
            }
            return strRet;
        }
        /// <summary>
        /// Turns one scale reply for a report transfer into a TransStatus. Uploaded report rows for
        /// one scale are gathered across steps in m_mapScaleRecvData.
        /// </summary>
        private TransStatus CheckRecvReportDataFromScale(string strScaleKey, string strScaleName, int nWorkType, IData iRecvData, out int nErrorCode)
        {
            TransStatus emTransStatus = TransStatus.Ready;
            nErrorCode = (int)AppDefines.CommErrorCode.Com_Scale_Offline;           // 1

            SendData objRecvData = (SendData)iRecvData;
            switch (objRecvData.CommState)
            {
                // Com_Writed_Off shares the success branch, so an upload in that state moves on to
                // the next report type instead of failing. No rows are stored for it.
                case (int)AppDefines.CommErrorCode.Com_Writed_Off:                  // (-98) Internal op. Off 상태일때. report 전송 불가
                case 1:
                    switch (nWorkType)
                    {
                        case (int)TransType.Upload:
                        case (int)TransType.UploadAll:
                            // Only a real success (CommState 1) adds the received rows.
                            if (objRecvData.CommState == 1)
                            {
                                AppDefines.StRecvDataFromScale stRecvDataFromScale = new AppDefines.StRecvDataFromScale();
                                stRecvDataFromScale.strScaleKey = strScaleKey;
                                stRecvDataFromScale.strScaleName = strScaleName;
                                stRecvDataFromScale.TransType = nWorkType;
                                stRecvDataFromScale.nResult = objRecvData.CommState;
                                stRecvDataFromScale.nRecvCount = objRecvData.arrData.Count;
                                stRecvDataFromScale.objRecvData = objRecvData.arrData;

                                // If the map is empty or has no entry for this scale, a new record
                                // is added. If an entry exists, its rows are extended instead.
                                if (m_mapScaleRecvData.Count == 0)
                                    m_mapScaleRecvData.Add(strScaleKey, stRecvDataFromScale);
                                else
                                {
                                    if (m_mapScaleRecvData.ContainsKey(strScaleKey))
                                    {
                                        stRecvDataFromScale = m_mapScaleRecvData[strScaleKey];
                                        ((List<IData>)stRecvDataFromScale.objRecvData).AddRange(objRecvData.arrData);
                                        // The count is taken from the merged list. For example, 10
                                        // stored rows plus 4 new ones gives nRecvCount 14.
                                        stRecvDataFromScale.nRecvCount = ((List<IData>)stRecvDataFromScale.objRecvData).Count;
                                        // The updated record is written back so the map holds the
                                        // merged count.
                                        m_mapScaleRecvData[strScaleKey] = stRecvDataFromScale;
                                    }
                                    else
                                        m_mapScaleRecvData.Add(strScaleKey, stRecvDataFromScale);
                                }
                            }

                            // If the scale has no send info, the status stays Ready even after
                            // rows were stored.
                            if (m_mapScaleSendInfo.ContainsKey(strScaleKey))
                            {
                                CScaleSendInfo objSendInfo = m_mapScaleSendInfo[strScaleKey];
                                // The step index decides whether more report types follow. For
                                // example, with 3 report types, indices 0 and 1 give SendNext and
                                // index 2 gives Complete.
                                if ((int)objSendInfo.nCurrentDataIndex < (int)objSendInfo.nTotalDataCount - 1)
                                {
                                    AppDefines.REPORT_DATA_TYPE[] arrDataType = (AppDefines.REPORT_DATA_TYPE[])m_CommTransInfo.Data;
                                    emTransStatus = TransStatus.SendNext;
                                }
                                else
                                {
                                    emTransStatus = TransStatus.Complete;
                                }
                            }
                            break;
                        // A report delete-one finishes on its first successful reply.
                        case (int)TransType.DeleteOne:
                            emTransStatus = TransStatus.Complete;
                            break;
                        // Download and delete-all replies leave the status at Ready in the report
                        // path.
                        case (int)TransType.Download:
                        case (int)TransType.DeleteAll:
                            break;
                    }
                    break;
                case (int)AppDefines.CommErrorCode.Com_Doing:
                    // Only Upload and DeleteOne become Processing while the scale is busy. Other
                    // work types return Ready.
                    if (nWorkType == (int)TransType.Upload || nWorkType == (int)TransType.DeleteOne)
                    {
                        emTransStatus = TransStatus.Processing;
                    }
                    break;
                default:
                    // Any other state is a failure, and the scale's state is passed back as the
                    // error code.
                    nErrorCode = objRecvData.CommState;
                    emTransStatus = TransStatus.Fail;
                    break;
            }
            return emTransStatus;
        }

        #endregion // Report

        #region Storedata
        /// <summary>
        /// 커뮤니케이션에 사용하는 Data를 리턴한다.
        /// </summary>
        /// <param name="strScaleKey">저울 키</param>
        /// <param name="nTransType">전송 타입</param>
        /// <returns>전송할 데이터</returns>
        private IData GetStoreData(string strScaleKey, TransType nTransType, AppDefines.DataType nDataType)
        {
            // Chooses the store-data builder for the transfer type, using the scale's current step
            // index. It returns null when the scale key has no send info or the transfer type has
            // no case.
            IData objData = null;
            if (m_mapScaleSendInfo.ContainsKey(strScaleKey))
            {
                CScaleSendInfo objScaleSendInfo = m_mapScaleSendInfo[strScaleKey];
                switch (nTransType)
                {
                    case TransType.Download:
                        // Download sends the prepared element at the current index; the two delete
                        // paths and upload get the index too.
                        objData = GetDownStoreData(nDataType, objScaleSendInfo.nCurrentDataIndex);
                        break;
                    case TransType.Upload:
                    case TransType.UploadAll:
                        objData = GetUploadAllStoreData(nDataType, objScaleSendInfo.nCurrentDataIndex);
                        break;
                    case TransType.DeleteAll:
                        objData = GetDeleteAllStoreData(nDataType, objScaleSendInfo.nCurrentDataIndex);
                        break;
                    case TransType.DeleteOne:
                        objData = GetDeleteOneStoreData(nDataType, objScaleSendInfo.nCurrentDataIndex);
                        break;
                }
            }
            return objData;
        }

        /// <summary>
        /// 메인 DB에서 가져온 Data를 Scale로 전송하는 경우, 커뮤니케이션 단위로 분리하여 Data를 사용하도록 하는 함수
        /// </summary>
        /// <param name="nDataType">Data Type</param>
        /// <param name="nDataIndex">Index</param>
        /// <returns>전송할 Data</returns>
        private IData GetDownStoreData(AppDefines.DataType nDataType, int nDataIndex)
        {
            // objData stays null when the index is past the end of the prepared array.
            IData objData = null;
            IData[] arrIData = null;
            // Each case casts m_CommTransInfo.Data to the array type for that store-data kind.
            // DATA_MOVIEFILE is listed only in this download path, not in the upload or delete
            // builders below.
            switch (nDataType)
            {
                case AppDefines.DataType.DATA_CLERK: arrIData = (Clerk[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_STORE: arrIData = (Store[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_CUSTOMER: arrIData = (Customer[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_SCROLLMSG: arrIData = (ScrollMsg[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_SCANNERMAP: arrIData = (ScannerMap[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_MOVIEFILE: arrIData = (MovieFile[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_CAPTION: arrIData = (Label_Caption[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_CATEGORY: arrIData = (CategoryName[])m_CommTransInfo.Data; break;
            }
            // Only the upper bound is checked, so the index must not be negative. With no matching
            // case, arrIData is null here, so the data type must be one of those listed.
            if (nDataIndex < arrIData.GetLength(0))
                objData = arrIData[nDataIndex];

            return objData;
        }

        /// <summary>
        /// 저울에 설정된 Data를 가져오는 경우, 커뮤니케이션 단위로 분리하여 Data를 사용하도록하는 함수
        /// </summary>
        /// <param name="nDataType">가져오는 Data Type</param>
        /// <param name="nDataIndex">Index</param>
        /// <returns>가져오는 Data</returns>
        private IData GetUploadAllStoreData(AppDefines.DataType nDataType, int nDataIndex)
        {
            // Upload-all returns a request object with nNo 1 instead of reading a prepared row.
            // Types without a case, such as DATA_MOVIEFILE, return null.
            IData objData = null;
            switch (nDataType)
            {
                case AppDefines.DataType.DATA_CLERK:
                    objData = new Clerk() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_STORE:
                    objData = new Store() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_CUSTOMER:
                    objData = new Customer() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_SCROLLMSG:
                    objData = new ScrollMsg() { nNo = 1 };
                    ((ScrollMsg)objData).SetSubData(((ScrollMsg[])m_CommTransInfo.Data)[0].GetSubData());
                    break;
                case AppDefines.DataType.DATA_SCANNERMAP:
                    objData = new ScannerMap() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_CAPTION:
                    objData = new Label_Caption() { nNo = 1 };
                    break;
                case AppDefines.DataType.DATA_CATEGORY:
                    objData = new CategoryName() { nNo = 1 };
                    break;
            }
            return objData;
        }

        /// <summary>
        /// Scale의 Data를 Delete하려는 경우, 커뮤니케이션 단위로 분리하여 Data를 사용하도록 하는 함수
        /// </summary>
        private IData GetDeleteOneStoreData(AppDefines.DataType nDataType, int nDataIndex)
        {
            // Delete-one selects the element to delete from the prepared array by index, the same
            // way the store download does.
            IData objData = null;
            IData[] arrIData = null;
            switch (nDataType)
            {
                case AppDefines.DataType.DATA_CLERK: arrIData = (Clerk[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_STORE: arrIData = (Store[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_CUSTOMER: arrIData = (Customer[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_SCROLLMSG: arrIData = (ScrollMsg[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_SCANNERMAP: arrIData = (ScannerMap[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_CAPTION: arrIData = (Label_Caption[])m_CommTransInfo.Data; break;
                case AppDefines.DataType.DATA_CATEGORY: arrIData = (CategoryName[])m_CommTransInfo.Data; break;
            }
            // As in the download path, a past-the-end index gives null, while an unlisted type or
            // a negative index does not reach a valid array access.
            if (nDataIndex < arrIData.GetLength(0))
                objData = arrIData[nDataIndex];

            return objData;
        }

        /// <summary>
        /// 저울 데이터중, delete all에 사용되는 data를 리턴한다.
        /// </summary>
        /// <param name="nDataType">전송하고자 하는 데이터 타입</param>
        private IData GetDeleteAllStoreData(AppDefines.DataType nDataType, int nDataIndex)
        {
            // Delete-all returns a default-constructed object whose type alone names the store
            // table. nDataIndex is not used, and an unlisted type returns null.
            IData objData = null;
            switch (nDataType)
            {
                case AppDefines.DataType.DATA_CLERK:
                    objData = new Clerk();
                    break;
                case AppDefines.DataType.DATA_STORE:
                    objData = new Store();
                    break;
                case AppDefines.DataType.DATA_CUSTOMER:
                    objData = new Customer();
                    break;
                case AppDefines.DataType.DATA_SCROLLMSG:
                    objData = new ScrollMsg();
                    break;
                case AppDefines.DataType.DATA_SCANNERMAP:
                    objData = new ScannerMap();
                    break;
                case AppDefines.DataType.DATA_CAPTION:
                    objData = new Label_Caption();
                    break;
                case AppDefines.DataType.DATA_CATEGORY:
                    objData = new CategoryName();
                    break;
            }
            return objData;
        }
        #endregion // Storedata
    }
}
