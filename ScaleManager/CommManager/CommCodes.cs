using AlteVik.AppDefines;

namespace CommManager
{
    /// <summary>
    /// A button of the transfer dialog.
    /// </summary>
    public enum Action
    {
        Start,
        Cancel,
        Close,
    }

    /// <summary>
    /// The data-type flag of a reply's first record (IData.GetCode(), ENUM_SCALE_TYPE of the scale
    /// library), by the names AppCommManager dispatches on. Each flag sits under the name whose
    /// reply check fits it: records read in rows under TBL_*, the rest under STR_*. Names the
    /// library has no record for take values no record has.
    /// </summary>
    public enum CodeData
    {
        REC_PLU = 1,
        UPD_PLU = 0,                // Plu_image (and the other FTP file records): its reply is checked as a PLU's
        STR_IMG_NAME = 2,
        TRANS_KEY = 3,
        UPD_KEY = 33,
        REC_KEY = 3000,
        RECV_PARAMETER = 42,
        LABEL_NOT_SEQUENCE = 45,
        DATE_TIME = 46,

        TBL_DEPT = 4,
        TBL_BARCODE = 5,
        TBL_HOTKEY = 6,
        TBL_GROUP = 7,
        TBL_TARE = 8,
        TBL_TAX = 9,
        TBL_COUPON1 = 10,
        TBL_COUPON2 = 11,
        TBL_MISC = 12,
        TBL_PREDETERMINED = 13,
        TBL_REPORT = 14,
        TBL_WEIGHTAREA = 15,
        TBL_SCALE = 18,
        TBL_TIME = 19,
        TBL_TRACE = 20,
        TBL_ORIGIN = 21,
        TBL_LICENSE = 22,
        TBL_STORAGE = 28,
        TBL_LICENSE_KEY = 29,
        TBL_MESSAGE = 30,
        TBL_SCROLLING = 31,
        TBL_CLERK = 32,
        TBL_TAREOPTION = 40,
        TBL_KTRACE_SLAUGHT = 23,
        TBL_KTRACE_USE = 24,
        TBL_KTRACE_PART = 25,
        TBL_KTRACE_GRADE = 27,

        STR_AD_TXT = 9009,
        STR_CUST_TXT = 9010,
        STR_DTE_TXT = 9011,
        STR_HOTKEY = 26,
        STR_REC_TXT = 9012,
        STR_SIGN_TXT = 38,
        STR_MAC_TXT = 44,
        STR_OPTION = 9002,
        STR_VIEWING = 9003,
        STR_COUPON_MESSAGE = 9004,
        STR_STORE_COMMON = 9005,

        RPT_SUMMARY = 61,
        RPT_CLERKS = 62,
        RPT_TTLPLU = 63,
        RPT_ERROR = 64,
        RPT_DAILY = 65,
        RPT_DEPTSUMM = 66,
        RPT_HOURLY = 67,
        RPT_PERIOD = 68,
        RPT_NA_PRICE_CHANGE = 69,
        RPT_DISABLE = 9006,

        ACK = 9007,
        STX_ACK = 9008,
    }

    /// <summary>
    /// Failure states of a reply (values of Zaldetor.STATE).
    /// </summary>
    public static class CommProtocol
    {
        public enum CommState
        {
            CHECKSUM_ERROR = Zaldetor.STATE.SCALE_ERR_CHECKSUM,
            FULLMEMORY = Zaldetor.STATE.SCALE_ERR_FULLDATA,
            EMPTY_PARAM = Zaldetor.STATE.SCALE_ERR_NONE_PARAM,
            REPORT_EMPTY = Zaldetor.STATE.SCALE_ERR_ENDOFDATA,
            PLU_EMPTY = Zaldetor.STATE.SCALE_ERR_EMPTY,
            PACKET_ERROR = Zaldetor.STATE.SCALE_ERR_PACKET,
        }
    }

    /// <summary>
    /// Reply states (values of Zaldetor.STATE) and, compared with the reply's work type, the work
    /// types (TransType) of the PLU and parameter checks.
    /// </summary>
    public enum DefCommErrCode
    {
        ZALDETOR_TRANS_OK = Zaldetor.STATE.SUCCESS,
        ZALDETOR_TRANS_NOT_FINISH = Zaldetor.ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONSE,
        ZALDETOR_TRANS_DOWNLOAD_DATA = TransType.Download,
        ZALDETOR_TRANS_DELETE_DATA = TransType.DeleteOne,
        ZALDETOR_TRANS_BASIC_INFO_SET = TransType.DeleteAll,
        ZALDETOR_TRANS_BASIC_INFO_GET = TransType.UploadAll,
        ZALDETOR_TRANS_UPLOAD_DATA = TransType.Upload,
        ZALDETOR_TRANS_OTHER = Zaldetor.WORK.FILE_UPLOAD,
        ZALDETOR_TRANS_REMOTE_SERVICE = TransType.ManualPopUpDown,
    }

    /// <summary>
    /// Reply states of the store check (values of Zaldetor.STATE).
    /// </summary>
    public static class CResult
    {
        public const int S_SUCCESS = Zaldetor.STATE.SUCCESS;
        public const int S_TCP_TIMEOUT = Zaldetor.STATE.SOCK_ERR_TIMEOUT;
    }

    /// <summary>
    /// The data types the store check compares with.
    /// </summary>
    public static class ScaleProtocol
    {
        public enum DataType
        {
            SlideShow = AlteVik.AppDefines.DataType.SlideShow,
            CategoryImage = AlteVik.AppDefines.DataType.CategoryImage,
        }
    }

    /// <summary>
    /// Table codes of the progress captions: the data-type flags of the records (CodeData).
    /// </summary>
    public static class CCommCodeID
    {
        /// <summary>
        /// Sub data of a scroll message: the whole message, or only its wait time (the interpreter's 0xCB and 0xE1).
        /// </summary>
        public const int DCC_TYPE_SCROLL_ADD = 0xCB;
        public const int DCC_TYPE_SCROLL_SCTW = 0xE1;

        public enum DataTableList
        {
            PLU_TABLE = CodeData.REC_PLU,
            DEPART_TABLE = CodeData.TBL_DEPT,
            GROUP_TABLE = CodeData.TBL_GROUP,
            TAX_TABLE = CodeData.TBL_TAX,
            TARE_TABLE = CodeData.TBL_TARE,
            ORIGIN_TABLE = CodeData.TBL_ORIGIN,
            BARCODE_TABLE = CodeData.TBL_BARCODE,
            DISCOUNT_TABLE = CodeData.TBL_COUPON1,
            NUTRITION_TABLE = CodeData.TBL_MISC,
            INGREDIENT_TABLE = CodeData.TBL_REPORT,
            SCROLLMESSAGE = CodeData.TBL_SCROLLING,
            SCANNERINTERFACEMAPPING = CodeData.TBL_TAREOPTION,
            LABELCAPTIONLIST = CodeData.STR_SIGN_TXT,
            CATEGORYNAME = CodeData.STR_MAC_TXT,
            USER_TABLE = CodeData.TBL_CLERK,
            CUST_TABLE = CodeData.TBL_LICENSE_KEY,
            LABEL_TABLE = CodeData.LABEL_NOT_SEQUENCE,
            MSG_TABLE = CodeData.TBL_MESSAGE,
            REPORT_TABLE = 9101,
            PRINT_TABLE = 9102,
            ETCOPTION_TABLE = 9103,
            CAPTIONCONTROLLMAPPING = 9104,
            TTF_FONT_MANAGEMENT = 9105,
            SCALELINK = 9106,
            BACK_GROUND_IMAGE = 9107,
            MOVIE_LIST_TABLE = 9108,
            APP_EXECUTE_FILE_TABLE = 9109,
        }
    }
}
