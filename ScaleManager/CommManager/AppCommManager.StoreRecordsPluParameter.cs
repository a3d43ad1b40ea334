/*
 * Turns database rows into the record objects sent to a scale, and interprets the scale's replies
 * while records are being sent. Each Make...Data method reads named columns through
 * CheckAndGetFieldValue. That helper swaps a missing column or a database null for a per-type
 * default, so a row with fewer columns still produces an object. The Get...Data methods pick the
 * record to send next. They index the shared m_CommTransInfo.Data array with the per-scale
 * nCurrentDataIndex kept in m_mapScaleSendInfo, so the scale key must be registered and Data must
 * hold an array of the matching element type before they are called. The CheckRecv... methods map
 * a reply's CommState and the current work type to a TransStatus. Some of them also store the
 * received records in m_mapScaleRecvData under the scale key.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


using System.Data;

using GaltaVia.Data;
using GaltaVia.Data.Structure;

using AlteVik;
using AlteVik.AppDefines;
using AppDefines = AlteVik.AppDefines;


namespace CommManager
{
    public partial class AppCommManager
    {
        #region 공용 데이터 객체 구성. 사용자, 고객사 등
        public static MovieFile MakeMovieData(DataRow dtRow)
        {
            // Returns a MovieFile with default fields unless a usable name is found, so callers
            // never receive null from this method.
            MovieFile stMData = new MovieFile();
            Object objValue = null;
            // MovieName is read with the String type, so a missing or null column comes back as ""
            // and falls into the blank case. The name is stored as read, without the trim used for
            // the check; for example "  a  " passes the check and is stored with its spaces.
            objValue = CheckAndGetFieldValue(dtRow, "MovieName", CONVERT_TYPE.String);
            if (objValue != null && Convert.ToString(objValue).Trim().Length > 0)
            {
                stMData = new MovieFile();
                stMData.strName = Convert.ToString(objValue);
            }
            return stMData;
        }
        //MakeClerk
        public static Clerk MakeClerkData(DataRow dtRow)
        {
            // Every column here is read with the Numberic type. For a missing or null column
            // CheckAndGetFieldValue returns 0, never null, so each null check passes. Text fields
            // such as UserName then receive "0" from Convert.ToString, not an empty string.
            Clerk stCData = new Clerk();
            Object objValue = null;
            objValue = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                // Convert.ToUInt32 throws OverflowException for a negative value and
                // FormatException for text that is not a number, so a bad Code or UserLevel aborts
                // the whole row.
                stCData.nNo = Convert.ToUInt32(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "UserName", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stCData.strName = Convert.ToString(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "Nickname", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stCData.strNickName = Convert.ToString(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "UserPassword", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stCData.strPassword = Convert.ToString(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "UserLevel", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stCData.nLevel = Convert.ToUInt32(objValue);
            }
            return stCData;
        }

        //MakeCustomer
        public static Customer MakeCustomerData(DataRow dtRow)
        {
            // Uses the same pattern as the clerk builder. An absent text column such as Telephone
            // or Address2 becomes "0", and an absent CreditLimit becomes 0. A negative CreditLimit
            // throws OverflowException in Convert.ToUInt32.
            Customer stCustData = new Customer();
            Object objValue = null;
            objValue = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stCustData.nNo = Convert.ToUInt32(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "CustomerName", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stCustData.strName = Convert.ToString(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "Telephone", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stCustData.strTel = Convert.ToString(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "CreditLimit", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stCustData.nCreditLimit = Convert.ToUInt32(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "Address1", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stCustData.strAdd1 = Convert.ToString(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "Address2", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stCustData.strAdd2 = Convert.ToString(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "Address3", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stCustData.strAdd3 = Convert.ToString(objValue);
            }
            return stCustData;
        }

        /// <summary>
        /// Builds a complete scroll message from one row. Numeric and flag columns default to 0 or
        /// false when absent. Date and time columns are read with the DateTime type, so when they
        /// are absent the ScrollMsg arrays keep whatever the constructor put in them.
        /// </summary>
        public static ScrollMsg MakeScrollMsgData(DataRow dtRow)
        {
            ScrollMsg stSMData = new ScrollMsg();
            Object objValue = null;

            // Sets the sub code before any field is filled. MakeSlideShowData sets the same code,
            // and MakeScrollMsgWaitTimeData sets DCC_TYPE_SCROLL_SCTW instead.
            stSMData.SetSubData((int)CCommCodeID.DCC_TYPE_SCROLL_ADD);

            objValue = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.nNo = Convert.ToUInt32(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "Message", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.strMessage = Convert.ToString(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "Speed", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                // Speed, BlinkCount, Effect, FontSize and PictureCode are each narrowed to a byte,
                // so any value outside 0 to 255 throws OverflowException instead of being clipped.
                stSMData.nSpeed = Convert.ToByte(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "BlinkCount", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.nBlinkCt = Convert.ToByte(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "Effect", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.nEffect = Convert.ToByte(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "FontSize", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.nFontSize = Convert.ToByte(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "PictureCode", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.nImageId = Convert.ToByte(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "UseFlag", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                // Convert.ToBoolean treats any nonzero number as true and 0 as false, so a missing
                // UseFlag (default 0) means not in use. A string column is parsed as "True" or
                // "False", and any other text throws FormatException.
                stSMData.blUse = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "DateSetting", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.blDateSetting = Convert.ToBoolean(objValue);
            }

            // arrWeek is indexed 0 for Sunday through 6 for Saturday. The array must already hold
            // at least seven elements, because nothing here allocates it.
            objValue = CheckAndGetFieldValue(dtRow, "Sunday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[0] = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "Monday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[1] = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "Tuesday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[2] = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "Wednesday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[3] = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "Thursday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[4] = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "Friday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[5] = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "Saturday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[6] = Convert.ToBoolean(objValue);
            }

            // A date is packed into three bytes as year minus 2000, month and day. For example,
            // 2024-03-15 becomes {24, 3, 15}.
            objValue = CheckAndGetFieldValue(dtRow, "BeginDate", CONVERT_TYPE.DateTime);
            if (objValue != null)
            {
                DateTime dttemp = Convert.ToDateTime(objValue);
                // Any year before 2000 would give a negative offset that Convert.ToByte rejects,
                // so it is stored as {0, 0, 0} instead. A year after 2255 is not caught here and
                // throws OverflowException.
                if (dttemp.Year < 2000)//데이터가 넘어 갈 수 있습니다.
                {
                    //2000년 이상 가지고 있어야 합니다.
                    stSMData.arrStartDate[0] = 0;
                    stSMData.arrStartDate[1] = 0;
                    stSMData.arrStartDate[2] = 0;
                }
                else
                {
                    stSMData.arrStartDate[0] = Convert.ToByte(dttemp.Year - 2000);
                    stSMData.arrStartDate[1] = Convert.ToByte(dttemp.Month);
                    stSMData.arrStartDate[2] = Convert.ToByte(dttemp.Day);
                }
            }

            // Packs EndDate the same way as BeginDate, including the {0, 0, 0} result for years
            // before 2000.
            objValue = CheckAndGetFieldValue(dtRow, "EndDate", CONVERT_TYPE.DateTime);
            if (objValue != null)
            {
                DateTime dttemp = Convert.ToDateTime(objValue);
                if (dttemp.Year < 2000)
                {
                    //2000년 이상 가지고 있어야 합니다.
                    stSMData.arrEndDate[0] = 0;
                    stSMData.arrEndDate[1] = 0;
                    stSMData.arrEndDate[2] = 0;
                }
                else
                {
                    stSMData.arrEndDate[0] = Convert.ToByte(dttemp.Year - 2000);
                    stSMData.arrEndDate[1] = Convert.ToByte(dttemp.Month);
                    stSMData.arrEndDate[2] = Convert.ToByte(dttemp.Day);
                }
            }

            // Only the time of day is kept, as hour, minute and second; the date part of the value
            // is ignored. For example, 13:05:30 becomes {13, 5, 30}.
            objValue = CheckAndGetFieldValue(dtRow, "BeginTime", CONVERT_TYPE.DateTime);
            if (objValue != null)
            {
                DateTime dttemp = Convert.ToDateTime(objValue);
                stSMData.arrStartTime[0] = Convert.ToByte(dttemp.Hour);
                stSMData.arrStartTime[1] = Convert.ToByte(dttemp.Minute);
                stSMData.arrStartTime[2] = Convert.ToByte(dttemp.Second);
            }

            objValue = CheckAndGetFieldValue(dtRow, "EndTime", CONVERT_TYPE.DateTime);
            if (objValue != null)
            {
                DateTime dttemp = Convert.ToDateTime(objValue);
                stSMData.arrEndTime[0] = Convert.ToByte(dttemp.Hour);
                stSMData.arrEndTime[1] = Convert.ToByte(dttemp.Minute);
                stSMData.arrEndTime[2] = Convert.ToByte(dttemp.Second);
            }
            return stSMData;
        }

        /// <summary>
        /// Builds a message that carries only a wait time and no row data. Convert.ToUInt32 throws
        /// OverflowException when nValue is negative, so the caller must pass zero or more.
        /// </summary>
        public static ScrollMsg MakeScrollMsgWaitTimeData(Int32 nValue)
        {
            ScrollMsg stSMData = new ScrollMsg();

            stSMData.SetSubData((Int32)CCommCodeID.DCC_TYPE_SCROLL_SCTW);

            stSMData.nNo = 1; // 스크롤 No는 항상 1번입니다.
            stSMData.nWaitTime = Convert.ToUInt32(nValue); // 대기 시간

            return stSMData;
        }

        /// <summary>
        /// Fills a ScrollMsg from a slide show row under the same add sub code as a scroll message.
        /// Several fields take different columns: File goes into strMessage, and DateSecond,
        /// DateMinute and DateHour go into nSpeed, nBlinkCt and nFontSize. nEffect and nImageId are
        /// never set here.
        /// </summary>
        public static ScrollMsg MakeSlideShowData(DataRow dtRow)
        {
            ScrollMsg stSMData = new ScrollMsg();
            Object objValue = null;

            stSMData.SetSubData((int)CCommCodeID.DCC_TYPE_SCROLL_ADD);

            objValue = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);

            if (objValue != null)
            {
                stSMData.nNo = Convert.ToUInt32(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "File", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.strMessage = Convert.ToString(objValue);
            }

            // The second, minute and hour columns are each narrowed to a byte, so a value above
            // 255 throws OverflowException.
            objValue = CheckAndGetFieldValue(dtRow, "DateSecond", CONVERT_TYPE.Numberic); // 초
            if (objValue != null)
            {
                stSMData.nSpeed = Convert.ToByte(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "DateMinute", CONVERT_TYPE.Numberic); // 분
            if (objValue != null)
            {
                stSMData.nBlinkCt = Convert.ToByte(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "DateHour", CONVERT_TYPE.Numberic); // 시
            if (objValue != null)
            {
                stSMData.nFontSize = Convert.ToByte(objValue);
            }
           

            objValue = null;
            objValue = CheckAndGetFieldValue(dtRow, "UseFlag", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.blUse = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "DateSetting", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.blDateSetting = Convert.ToBoolean(objValue);
            }
           

            // The week flags and the date and time packing below work exactly as in
            // MakeScrollMsgData, including the {0, 0, 0} result for years before 2000.
            objValue = CheckAndGetFieldValue(dtRow, "Sunday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[0] = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "Monday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[1] = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "Tuesday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[2] = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "Wednesday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[3] = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "Thursday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[4] = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "Friday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[5] = Convert.ToBoolean(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "Saturday", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stSMData.arrWeek[6] = Convert.ToBoolean(objValue);
            }

            // For example, a BeginDate of 1999-12-31 stores {0, 0, 0}, and 2030-01-02 stores {30,
            // 1, 2}.
            objValue = CheckAndGetFieldValue(dtRow, "BeginDate", CONVERT_TYPE.DateTime);
            if (objValue != null)
            {
                DateTime dttemp = Convert.ToDateTime(objValue);
                if (dttemp.Year < 2000)//데이터가 넘어 갈 수 있습니다.
                {
                    //2000년 이상 가지고 있어야 합니다.
                    stSMData.arrStartDate[0] = 0;
                    stSMData.arrStartDate[1] = 0;
                    stSMData.arrStartDate[2] = 0;
                }
                else
                {
                    stSMData.arrStartDate[0] = Convert.ToByte(dttemp.Year - 2000);
                    stSMData.arrStartDate[1] = Convert.ToByte(dttemp.Month);
                    stSMData.arrStartDate[2] = Convert.ToByte(dttemp.Day);
                }
            }

            objValue = CheckAndGetFieldValue(dtRow, "EndDate", CONVERT_TYPE.DateTime);
            if (objValue != null)
            {
                DateTime dttemp = Convert.ToDateTime(objValue);
                if (dttemp.Year < 2000)
                {
                    //2000년 이상 가지고 있어야 합니다.
                    stSMData.arrEndDate[0] = 0;
                    stSMData.arrEndDate[1] = 0;
                    stSMData.arrEndDate[2] = 0;
                }
                else
                {
                    stSMData.arrEndDate[0] = Convert.ToByte(dttemp.Year - 2000);
                    stSMData.arrEndDate[1] = Convert.ToByte(dttemp.Month);
                    stSMData.arrEndDate[2] = Convert.ToByte(dttemp.Day);
                }
            }

            objValue = CheckAndGetFieldValue(dtRow, "BeginTime", CONVERT_TYPE.DateTime);
            if (objValue != null)
            {
                DateTime dttemp = Convert.ToDateTime(objValue);
                stSMData.arrStartTime[0] = Convert.ToByte(dttemp.Hour);
                stSMData.arrStartTime[1] = Convert.ToByte(dttemp.Minute);
                stSMData.arrStartTime[2] = Convert.ToByte(dttemp.Second);
            }

            objValue = CheckAndGetFieldValue(dtRow, "EndTime", CONVERT_TYPE.DateTime);
            if (objValue != null)
            {
                DateTime dttemp = Convert.ToDateTime(objValue);
                stSMData.arrEndTime[0] = Convert.ToByte(dttemp.Hour);
                stSMData.arrEndTime[1] = Convert.ToByte(dttemp.Minute);
                stSMData.arrEndTime[2] = Convert.ToByte(dttemp.Second);
            }
            
            return stSMData;
        }
        //ScannerMapping
        public static ScannerMap MakeScannerMapData(DataRow dtRow)
        {
            // Builds a scanner mapping record. MappingCode and PluName are text, but because they
            // are read with the Numberic type, a missing column gives "0".
            ScannerMap stData = new ScannerMap();
            Object objValue = null;
            objValue = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stData.nNo = Convert.ToUInt32(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "MappingCode", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stData.strMappingCode = Convert.ToString(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "DeptNo", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                // DeptNo is narrowed to UInt16, so values above 65535 or below 0 throw
                // OverflowException.
                stData.nDeptNo = Convert.ToUInt16(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "PluNo", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stData.nPlu = Convert.ToUInt32(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "PluName", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stData.strName = Convert.ToString(objValue);
            }
            return stData;
        }
        //CaptionMapping
        public static Label_Caption MakeLabelCaptionData(DataRow dtRow)
        {
            // Builds a caption record. A missing CaptionText becomes "0" for the same reason as
            // the other Numberic-read text fields.
            Label_Caption stData = new Label_Caption();
            Object objValue = null;
            objValue = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stData.nNo = Convert.ToUInt32(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "CaptionText", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stData.strName = Convert.ToString(objValue);
            }
            return stData;
        }
        //CategoryName
        public static CategoryName MakeCategoryNameData(DataRow dtRow)
        {
            // Builds a category record. A missing UseCategory gives 0, which Convert.ToBoolean
            // turns into false.
            CategoryName stData = new CategoryName();
            Object objValue = null;
            objValue = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stData.nNo = Convert.ToUInt32(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "UseCategory", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stData.blCategoryKey = Convert.ToBoolean(objValue);
            }
            objValue = CheckAndGetFieldValue(dtRow, "Name", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stData.strCategoryName = Convert.ToString(objValue);
            } 
            objValue = CheckAndGetFieldValue(dtRow, "ImageName", CONVERT_TYPE.Numberic);
            if (objValue != null)
            {
                stData.strCategoryImage = Convert.ToString(objValue);
            }
            return stData;
        }

        //TTF Font
        public static TTFFont MakeTTFFontData(DataRow dtRow)
        {
            // Builds a font record. FontName is read with the String type, so a missing name
            // becomes "" instead of the "0" that the Numberic-read text fields get.
            TTFFont stData = new TTFFont();
            Object objValue = null;
            objValue = CheckAndGetFieldValue(dtRow, "FontID", CONVERT_TYPE.Numberic);

            if (objValue != null)
            {
                stData.nFontNo = Convert.ToUInt32(objValue);
            }

            objValue = CheckAndGetFieldValue(dtRow, "FontName", CONVERT_TYPE.String);

            if (objValue != null)
            {
                stData.strFontName = Convert.ToString(objValue);
            }

            return stData;
        }
        #endregion


        // 연결된 DataTable의 Row 데이터 array에서 입력한 필드의 값을 조회하고 변환
        private static object CheckAndGetFieldValue(DataRow dtRow, string strFieldName, CONVERT_TYPE enumType = CONVERT_TYPE.Numberic)
        {
            // Returns the raw cell value when the column exists and is not DBNull. Otherwise it
            // returns a default chosen by enumType: 0 for Numberic, "" for String, and null for
            // Date, Time and DateTime. Any CONVERT_TYPE not listed in the switch also returns
            // null. Callers test for null only to catch the date and time cases.
            object retValue = null;
            // The Contains test must come first. Because && short-circuits, IsNull and the indexer
            // are never reached for a missing column, which would otherwise throw
            // ArgumentException. A null dtRow throws NullReferenceException here.
            if (dtRow.Table.Columns.Contains(strFieldName) == true && dtRow.IsNull(strFieldName) == false)
            {
                retValue = dtRow[strFieldName];
            } 
            if (retValue == null)
            {
                switch (enumType)
                {
                    case CONVERT_TYPE.Date:
                    case CONVERT_TYPE.Time:
                    case CONVERT_TYPE.DateTime:
                        break;
                    case CONVERT_TYPE.Numberic:
                        retValue = 0;
                        break;
                    case CONVERT_TYPE.String:
                        retValue = "";
                        break;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Maps a DataTableList id to its display caption. The PLU table gets its caption from
        /// AppFunctions.GetCaption. The data-menu tables are looked up in m_mapDataMenuList, and
        /// the store-menu tables in m_mapStoreMenuList. An id not listed returns "".
        /// </summary>
        private string GetDataTypeString(int nDataType)
        {
            string retValue = "";
            switch (nDataType)
            {
                #region Tool 메뉴
                case (int)CCommCodeID.DataTableList.PLU_TABLE:
                    retValue = AppFunctions.GetCaption(AppCaptionCategory.TOOL_MENU, "TOOL_PLU", "PLU");
                    break;
                #endregion

                #region Data 메뉴
                case (int)CCommCodeID.DataTableList.DEPART_TABLE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.DEPARTMENT];
                    break;
                // The group table is labelled with the RANDOMWEIGHT entry of the data menu map.
                case (int)CCommCodeID.DataTableList.GROUP_TABLE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.RANDOMWEIGHT];
                    break;
                case (int)CCommCodeID.DataTableList.REPORT_TABLE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.REPORT];
                    break;
                case (int)CCommCodeID.DataTableList.PRINT_TABLE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.PRINT];
                    break;
                case (int)CCommCodeID.DataTableList.ETCOPTION_TABLE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.ETCOPTION];
                    break;
                case (int)CCommCodeID.DataTableList.SCANNERINTERFACEMAPPING:
                    retValue = m_mapDataMenuList[DataSubMenuCode.SCANNERINTERFACEMAPPING];
                    break;
                case (int)CCommCodeID.DataTableList.CAPTIONCONTROLLMAPPING:
                    retValue = m_mapDataMenuList[DataSubMenuCode.CAPTIONCONTROLLMAPPING];
                    break;
                case (int)CCommCodeID.DataTableList.LABELCAPTIONLIST:
                    retValue = m_mapDataMenuList[DataSubMenuCode.LABELCAPTIONLIST];
                    break;
                case (int)CCommCodeID.DataTableList.TTF_FONT_MANAGEMENT:
                    retValue = m_mapDataMenuList[DataSubMenuCode.TTF_FONT_MANAGEMENT];
                    break;
                case (int)CCommCodeID.DataTableList.SCALELINK:
                    retValue = m_mapDataMenuList[DataSubMenuCode.SCALELINK];
                    break;
                case (int)CCommCodeID.DataTableList.CATEGORYNAME:
                    retValue = m_mapDataMenuList[DataSubMenuCode.CATEGORYNAME];
                    break;
                case (int)CCommCodeID.DataTableList.SCROLLMESSAGE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.SCROLLMESSAGE];
                    break;
                case (int)CCommCodeID.DataTableList.BACK_GROUND_IMAGE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.BACKGROUND];
                    break;
                case (int)CCommCodeID.DataTableList.TARE_TABLE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.TARE];
                    break;
                case (int)CCommCodeID.DataTableList.ORIGIN_TABLE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.ORIGIN];
                    break;
                case (int)CCommCodeID.DataTableList.INGREDIENT_TABLE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.INGREDIENT];
                    break;
                case (int)CCommCodeID.DataTableList.NUTRITION_TABLE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.NUTRITION];
                    break;
                case (int)CCommCodeID.DataTableList.BARCODE_TABLE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.BARCODE];
                    break;
                case (int)CCommCodeID.DataTableList.DISCOUNT_TABLE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.DISCOUNT];
                    break;
                case (int)CCommCodeID.DataTableList.TAX_TABLE:
                    retValue = m_mapDataMenuList[DataSubMenuCode.TAX];
                    break;
                #endregion
                #region Store 메뉴
                case (int)CCommCodeID.DataTableList.USER_TABLE:
                    retValue = m_mapStoreMenuList[StoreSubMenuCode.CLERK];
                    break;
                case (int)CCommCodeID.DataTableList.CUST_TABLE:
                    retValue = m_mapStoreMenuList[StoreSubMenuCode.CUSTOMER];
                    break;
                case (int)CCommCodeID.DataTableList.LABEL_TABLE:
                    retValue = m_mapStoreMenuList[StoreSubMenuCode.LABELFORMAT];
                    break;
                case (int)CCommCodeID.DataTableList.MSG_TABLE:
                    retValue = m_mapStoreMenuList[StoreSubMenuCode.SCROLLMSG];
                    break;
                case (int)CCommCodeID.DataTableList.MOVIE_LIST_TABLE:
                    retValue = m_mapStoreMenuList[StoreSubMenuCode.ADVERTISEMENT];
                    break;
                case (int)CCommCodeID.DataTableList.APP_EXECUTE_FILE_TABLE:
                    retValue = m_mapStoreMenuList[StoreSubMenuCode.APPLICATIONFILE];
                    break;
                #endregion
            }
            return retValue;
        }

        /// <summary>
        /// Decides the status from CommState alone: an OK reply gives Complete, a not-finished
        /// reply gives Processing, and anything else gives Fail with that state copied into
        /// nErrorCode. The direct cast throws InvalidCastException if iRecvData is not a SendData.
        /// </summary>
        private TransStatus CheckRecvMultiDataFromScale(string strScaleKey, int nWorkType, IData iRecvData, out int nErrorCode)
        {
            TransStatus nResStatus = TransStatus.Ready;
            nErrorCode = (int)DefCommErrCode.ZALDETOR_TRANS_OK; // 정상
            SendData tmpData = (SendData)iRecvData;

            switch (tmpData.CommState)
            {
                case (int)DefCommErrCode.ZALDETOR_TRANS_OK: // 정상
                    nResStatus = TransStatus.Complete;
                    break;
                case (int)DefCommErrCode.ZALDETOR_TRANS_NOT_FINISH: // 진행중
                    nResStatus = TransStatus.Processing;
                    break;
                default:
                    nErrorCode = tmpData.CommState;
                    nResStatus = TransStatus.Fail;
                    break;
            }
            return nResStatus;
        }

        /// <summary>
        /// Returns the whole shared m_CommTransInfo.Data array, but only when the scale key is
        /// registered and Data is an IData array. Otherwise it returns an empty array, so the
        /// result is never null.
        /// </summary>
        private IData[] GetParameterData(string strScaleKey, TransType nTransType)
        {
            IData[] retIData = new IData[0];
            if (m_mapScaleSendInfo.ContainsKey(strScaleKey) == true)
            {
                if (m_CommTransInfo.Data is IData[])
                {
                    retIData = m_CommTransInfo.Data as IData[];
                }
            }
            return retIData;
        }
        /// <summary>
        /// Handles replies for parameter transfers. With an OK reply, BASIC_INFO_SET completes,
        /// while DOWNLOAD_DATA and UPLOAD_DATA store the reply before completing; any other work
        /// type stays Ready. A not-finished reply gives Processing only for BASIC_INFO_GET and
        /// REMOTE_SERVICE, and otherwise stays Ready.
        /// </summary>
        private TransStatus CheckRecvParameterFromScale(string strScaleKey, int nWorkType, IData iRecvData, out int nErrorCode)
        {
            TransStatus nResStatus = TransStatus.Ready; // 정상
            // Because of the as-cast, a reply that is not a SendData becomes null, and reading
            // CommState on the next step then throws NullReferenceException.
            SendData tmpData = iRecvData as SendData;
            nErrorCode = (int)DefCommErrCode.ZALDETOR_TRANS_OK; // 정상

            switch (tmpData.CommState)
            {
                case (int)DefCommErrCode.ZALDETOR_TRANS_OK: // 정상
                    switch (nWorkType)
                    {
                        case (int)DefCommErrCode.ZALDETOR_TRANS_BASIC_INFO_SET:
                            nResStatus = TransStatus.Complete;
                            break;
                        case (int)DefCommErrCode.ZALDETOR_TRANS_DOWNLOAD_DATA:
                        case (int)DefCommErrCode.ZALDETOR_TRANS_UPLOAD_DATA:
                            // The reply is stored per scale key along with its record count, so
                            // the received records can be picked up after the transfer completes.
                            StRecvDataFromScale tmp = new StRecvDataFromScale();
                            tmp.strScaleKey = strScaleKey;
                            tmp.DataType = tmpData.GetDataType();
                            tmp.TransType = nWorkType;
                            tmp.nResult = tmpData.CommState;
                            tmp.nRecvCount = tmpData.arrData.Count;
                            tmp.objRecvData = tmpData.arrData;
                            m_mapScaleRecvData.Add(strScaleKey, tmp);
                            nResStatus = TransStatus.Complete;
                            break;
                    }
                    break;
                case (int)DefCommErrCode.ZALDETOR_TRANS_NOT_FINISH: // 진행중
                    switch (nWorkType)
                    {
                        case (int)DefCommErrCode.ZALDETOR_TRANS_BASIC_INFO_GET:
                        case (int)DefCommErrCode.ZALDETOR_TRANS_REMOTE_SERVICE:
                            nResStatus = TransStatus.Processing;
                            break;
                    }
                    break;
                // Any state other than OK or not-finished is a failure, and the scale's own state
                // code is returned in nErrorCode.
                default:

                    nErrorCode = tmpData.CommState;
                    nResStatus = TransStatus.Fail;
                    break;
            }
            return nResStatus;
        }

        /// <summary>
        /// Chooses the PLU to send for this step. Download and DeleteOne take the element at the
        /// scale's nCurrentDataIndex from the shared array. DeleteAll sends an empty Plu. UploadAll
        /// sends a request Plu. An unregistered key or any other transfer type returns null.
        /// </summary>
        private IData GetPluData(string strScaleKey, TransType nTransType)
        {
            // nCurrentDataIndex 를 사용하여 데이터 추출
            Plu Data = null;
            if (m_mapScaleSendInfo.ContainsKey(strScaleKey) == true)
            {
                CScaleSendInfo item = m_mapScaleSendInfo[strScaleKey];
                switch (nTransType)
                {
                    case TransType.Download:
                        Data = GetDownPLUData(item.nCurrentDataIndex);
                        break;
                    case TransType.DeleteAll:
                        Data = new Plu();
                        break;
                    case TransType.DeleteOne:
                        Data = GetDownPLUData(item.nCurrentDataIndex);
                        break;
                    case TransType.UploadAll:
                        Data = new Plu();
                        // 데이터뿐만 아니라 수신해야 할 개수를 넘겨주어야 한다.
                        Data.nDepart = 1;// Count가 1이면, 전체조회
                        Data.nPLU = 1; // 문서 이상.
                        break;
                }
            }
            return Data;
        }
        /// <summary>
        /// Only Download and DeleteOne produce an image record, taken at nCurrentDataIndex. Every
        /// other transfer type, and an unregistered scale key, returns null.
        /// </summary>
        private IData GetPluImageData(string strScaleKey, TransType nTransType)
        {
            // nCurrentDataIndex 를 사용하여 데이터 추출
            Plu_image Data = null;
            if (m_mapScaleSendInfo.ContainsKey(strScaleKey) == true)
            {
                CScaleSendInfo item = m_mapScaleSendInfo[strScaleKey];
                switch (nTransType)
                {
                    case TransType.Download:
                    case TransType.DeleteOne:
                        Data = GetDownPLUImageData(item.nCurrentDataIndex);
                        break;
                }
            } 
            return Data;
        }

        /// <summary>
        /// Requires m_CommTransInfo.Data to be a Plu array; any other array type throws
        /// InvalidCastException. An index at or past the end returns null. Only the upper bound is
        /// checked, so a negative index throws IndexOutOfRangeException.
        /// </summary>
        private Plu GetDownPLUData(int nDataIndex)
        {
            Plu retData = null;
            Plu[] arrPLUData = (Plu[])m_CommTransInfo.Data;
            if (nDataIndex < arrPLUData.GetLength(0))
            {
                retData = arrPLUData[nDataIndex];
            }
            return retData;
        }
        /// <summary>
        /// Works the same way as GetDownPLUData, but requires the shared data to be a Plu_image
        /// array.
        /// </summary>
        private Plu_image GetDownPLUImageData(int nDataIndex)
        {
            Plu_image retData = null;
            Plu_image[] arrPLUImageData = (Plu_image[])m_CommTransInfo.Data;
            if (nDataIndex < arrPLUImageData.GetLength(0))
            {
                retData = arrPLUImageData[nDataIndex];
            }
            return retData;
        }

        /// <summary>
        /// Steps a PLU transfer one reply at a time. The status starts as Success, so any work type
        /// or state combination not matched below also returns Success.
        /// </summary>
        private TransStatus CheckRecvPLUDataFromScale(string strScaleKey, int nWorkType, IData iRecvData, out int nErrorCode)
        {
            TransStatus nResStatus = TransStatus.Success; // 정상
            SendData tmpData = (SendData)iRecvData;
            nErrorCode = (int)DefCommErrCode.ZALDETOR_TRANS_OK; // 정상
            
            switch (tmpData.CommState)
            {
                case (int)DefCommErrCode.ZALDETOR_TRANS_OK: // 정상
                    switch (nWorkType)
                    {
                        case (int)DefCommErrCode.ZALDETOR_TRANS_BASIC_INFO_SET:
                        case (int)DefCommErrCode.ZALDETOR_TRANS_DOWNLOAD_DATA:
                        case (int)DefCommErrCode.ZALDETOR_TRANS_DELETE_DATA:
                            // The transfer is finished only when the reply is for the last index.
                            // For example, with 3 records, indexes 0 and 1 give SendNext and index
                            // 2 gives Complete. With a total count of 0, index 0 never equals -1,
                            // so the result is SendNext.
                            if(m_mapScaleSendInfo[strScaleKey].nCurrentDataIndex == m_mapScaleSendInfo[strScaleKey].nTotalDataCount -1)
                            {
                                nResStatus = TransStatus.Complete;
                            }
                            else
                            {
                                nResStatus = TransStatus.SendNext;
                            }
                            break;
                        case (int)DefCommErrCode.ZALDETOR_TRANS_BASIC_INFO_GET:
                            // A basic-info read stores the received records and their count per
                            // scale key, as the parameter path does, and then completes.
                            StRecvDataFromScale tmp = new StRecvDataFromScale();
                            tmp.strScaleKey = strScaleKey;
                            tmp.DataType = tmpData.GetDataType();
                            tmp.TransType = nWorkType;
                            tmp.nResult = tmpData.CommState;
                            tmp.nRecvCount = tmpData.arrData.Count;
                            tmp.objRecvData = tmpData.arrData;
                            m_mapScaleRecvData.Add(strScaleKey, tmp);
                            nResStatus = TransStatus.Complete;
                            break;
                        case (int)DefCommErrCode.ZALDETOR_TRANS_OTHER: // 기타 코드
                            nResStatus = TransStatus.Complete;
                            break;
                        case (int)DefCommErrCode.ZALDETOR_TRANS_UPLOAD_DATA:
                            // With UploadAll the result is SendNext, so the next reply is awaited.
                            // Any other upload gives Success after a single reply.
                            if (m_CommTransInfo.TransType != TransType.UploadAll) //전체PLU요청이 아닌경우, 수신 카운트는 1개 이므로, 정상으로 처리
                            {
                                nResStatus = TransStatus.Success;
                            }
                            else
                            {
                                nResStatus = TransStatus.SendNext;
                            }
                            break;
                    }
                    break;
                // A not-finished reply gives Processing only for download, basic-info read and
                // other work types. Any other work type keeps the initial Success.
                case (int)DefCommErrCode.ZALDETOR_TRANS_NOT_FINISH: // 진행중
                    switch (nWorkType)
                    {
                        case (int)DefCommErrCode.ZALDETOR_TRANS_DOWNLOAD_DATA:
                        case (int)DefCommErrCode.ZALDETOR_TRANS_BASIC_INFO_GET:
                        case (int)DefCommErrCode.ZALDETOR_TRANS_OTHER: // 기타 코드
                            nResStatus = TransStatus.Processing;
                            break;
                    }
                    break;
                // Any other state is reported as Fail, with the scale's state code in nErrorCode.
                default:
                    nErrorCode = tmpData.CommState;
                    nResStatus = TransStatus.Fail;
                    break;
            }
            return nResStatus;
        }

        /// <summary>
        /// Sends the request to a helper chosen by transfer type, passing the data type and the
        /// scale's current index; Upload and UploadAll share one helper. An unregistered scale key,
        /// or a transfer type not listed, returns null.
        /// </summary>
        private IData GetTableData(string strScaleKey, TransType nTransType, AppDefines.DataType nDataType)
        {
            // nCurrentDataIndex 를 사용하여 데이터 추출
            IData retIData = null;

            if (m_mapScaleSendInfo.ContainsKey(strScaleKey) == true)
            {
                CScaleSendInfo item = m_mapScaleSendInfo[strScaleKey];
                switch (nTransType)
                {
                    case TransType.Download:
                        retIData = GetDownTableData(nDataType, item.nCurrentDataIndex);
                        break;
                    case TransType.Upload:
                    case TransType.UploadAll:
                        retIData = GetUploadAllTableData(nDataType, item.nCurrentDataIndex);
                        break;
                    case TransType.DeleteAll:
                        retIData = GetDeleteAllTableData(nDataType, item.nCurrentDataIndex);
                        break;
                    case TransType.DeleteOne:
                        retIData = GetDeleteOneTableData(nDataType, item.nCurrentDataIndex);
                        break;
                }
            }
            return retIData;
        }
    }
}
