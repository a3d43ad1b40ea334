using System.Collections.Generic;

namespace AlteVik.AppDefines
{
    /// <summary>
    /// A transfer session: its values are the scale library's work types (Zaldetor.WORK), since
    /// AppCommManager sends WorkType = (int)TransType.
    /// </summary>
    public enum TransType
    {
        Download = Zaldetor.WORK.DOWNLOAD,
        Upload = Zaldetor.WORK.UPLOAD,
        UploadAll = Zaldetor.WORK.UPLOAD_ALL,
        DeleteOne = Zaldetor.WORK.DELETE_ONE,
        DeleteAll = Zaldetor.WORK.DELETE_ALL,
        InfoTrans = Zaldetor.WORK.DELETE_ONE,
        ManualPopUpDown = 9001,
        SDUpload = 9002,
    }

    /// <summary>
    /// What a transfer carries. The files name one value several ways: the table and store names of
    /// the dispatch (AppCommManager.SendReceive) are the DATA_* values of their builders (AppCommManager.TablesReportsStore), and
    /// every type whose payload is an array of records takes a value the item counts count by length.
    /// PLU is 1002 (a delete-all of it is one request), PLU images 1005 and the slide show 2027 (both
    /// over FTP).
    /// </summary>
    public enum DataType
    {
        Unknown = 0,

        // Counted by the array length (GetDataMaxCount4Download/Upload).
        FnAdLogo = 1002, PLU = FnAdLogo,
        FnAnimation = 1005, PLUIMAGE = FnAnimation,
        FnConfigFile = 1010, DATA_DEPART = FnConfigFile, FUNCTIONKEY = DATA_DEPART,
        FnConfigFile_v3 = 1011, DATA_DISCOUNT = FnConfigFile_v3, DEPTIMAGE = DATA_DISCOUNT,
        FnConfigFile_v4 = 1012, DATA_DISCOUNT_KEY = FnConfigFile_v4, ABC = DATA_DISCOUNT_KEY,
        FnKeyHeaderFile = 1013, DATA_GROUP = FnKeyHeaderFile, IDPSETTING = DATA_GROUP,
        FnScalingGap = 1014, DATA_NUTRITION = FnScalingGap, NUTRITION = DATA_NUTRITION,
        KeyV2ImageFile = 1015, DATA_TAX = KeyV2ImageFile, NMTRNTNTBAGDATA = DATA_TAX,
        FnExtOption = 1016, DATA_TARE = FnExtOption, NMTTAREWEIGHT = DATA_TARE,
        FnAgingInfo = 1017, DATA_SALEMSG = FnAgingInfo, NMTEXCPPLU = DATA_SALEMSG,
        FnAgingData = 1018, DATA_ORIGIN = FnAgingData, REMINDERDISCOUNT1 = DATA_ORIGIN,
        FnUpdate = 1019, DATA_NATION = FnUpdate, PIGGYBACK = DATA_NATION,
        FnSns = 1020, DATA_BARCODE = FnSns, UNIT = DATA_BARCODE,
        FnMenu = 1021, DATA_SYMBOL = FnMenu, ALPHABETKEYBOARD = DATA_SYMBOL,
        FnConfig4 = 1022, DATA_INGREDIENT = FnConfig4, QUERTYKEYBOARD = DATA_INGREDIENT,
        FnMaxCount2 = 1023, DATA_KTRACE = FnMaxCount2, COUPON = DATA_KTRACE,
        FnMaxCount3 = 1024, DATA_CLASSINFO = FnMaxCount3, BATCH = DATA_CLASSINFO,
        FnTitleMsg = 1025, DATA_PARTINFO = FnTitleMsg, VEPLU = DATA_PARTINFO,
        FileSysMgr_File = 1026, DATA_USEINFO = FileSysMgr_File, VE_FUNCTIONKEY = DATA_USEINFO,
        Ext_Config_File = 1027, DATA_SLAUINFO = Ext_Config_File, PINCODESETTING = DATA_SLAUINFO,
        GetVersion = 1028, DATA_TRACEABILITY = GetVersion, PINCODEPERMISSION = DATA_TRACEABILITY,
        Get_Cfg_Magic_No = 1029, DATA_SLAUGHT = Get_Cfg_Magic_No, FUNCTIONKEY_BRAZILIAN_PORTUGUESE = DATA_SLAUGHT,
        Send_AD_and_Move_Imgs = 1030, DATA_CUTTING = Send_AD_and_Move_Imgs, FUNCTIONKEY_CHINESE = DATA_CUTTING,
        Send_AD_Video = 1031, DATA_CLERK = Send_AD_Video, STORENAME = DATA_CLERK,
        KeyV2DelReserve = 1032, DATA_STORE = KeyV2DelReserve, STOREADDRESS1 = DATA_STORE,
        KeyV2DelAllReserve = 1033, DATA_CUSTOMER = KeyV2DelAllReserve, STOREADDRESS2 = DATA_CUSTOMER,
        KeyV2ImageList = 1034, DATA_SCROLLMSG = KeyV2ImageList, STOREADDRESS3 = DATA_SCROLLMSG,
        FnOption = 1035, DATA_SCANNERMAP = FnOption, STOREIMGNAME1 = DATA_SCANNERMAP,
        DGetRecordCount = 1036, DATA_CAPTION = DGetRecordCount, STOREIMGNAME3 = DATA_CAPTION,
        KeyV2KeyFile = 1037, REPORT = KeyV2KeyFile,
        KeyV2AllKeyFile = 1038,
        DGetPictureInfo = 1039,

        DATA_MOVIEFILE = 1040, STOREIMGNAME2 = DATA_MOVIEFILE,
        REMOTE_CONTROL = 2027, SlideShow = REMOTE_CONTROL,
        CATEGORYNAME = 1041, CategoryImage = CATEGORYNAME, DATA_CATEGORY = CATEGORYNAME,
        LABEL = 1042,
        KEY = 1043,
        KEYV2 = 1044,
        PARAMETER = 1045,
        MULTIDATA = 1046,
        DATETIMESYNC = 1047,
        LABELDELETE = 1048,
        DISCOUNT = 1049,

        DWorkRequest = 1100,
        FA1Request = 1101,
        DGetRecord = 1102,
        DGetMaxCounts = 1103,
        DGetMaxCStr = 1104,
        DGetMaxCStr2 = 1105,
        DGetMaxCStr3 = 1106,
        DGetMaxCStr4 = 1107,
        DGetMaxCStr5 = 1108,
        DGetMaxCStr6 = 1109,
        DGetMaxCStr7 = 1110,
        DGetDailyPLUCount = 1111,
        DGetCurrentDateTime = 1112,
        DGetMemoryTotalSize = 1113,
        DGetRestFreeBlock = 1114,
        DGetMaxENonPackaging = 1115,
        DGetMaxEPackaging = 1116,
        DGetMaxNewPackaging = 1117,
        DGetMaxScaleType = 1118,
        DGetMaxYear = 1119,
        DGetMaxSubBarcodeType = 1120,
    }

    /// <summary>
    /// Where one scale's transfer stands after a reply.
    /// </summary>
    public enum TransStatus
    {
        Ready,
        Wait,
        SendNext,
        Processing,
        Complete,
        Success,
        Fail,
    }

    public enum TransStep
    {
        OpenScale,
        SendScale,
    }

    /// <summary>
    /// The state the progress dialog shows for a scale.
    /// </summary>
    public enum SendState
    {
        Working,
        Complete,
        Fail,
    }

    /// <summary>
    /// Entries of the Data menu (AppInformation.GetDataSubMenuList).
    /// </summary>
    public enum DataSubMenuCode
    {
        DEPARTMENT,
        RANDOMWEIGHT,
        TAX,
        TARE,
        ORIGIN,
        INGREDIENT,
        NUTRITION,
        BARCODE,
        DISCOUNT,
        SCROLLMESSAGE,
        SCANNERINTERFACEMAPPING,
        LABELCAPTIONLIST,
        CATEGORYNAME,
        REPORT,
        PRINT,
        ETCOPTION,
        CAPTIONCONTROLLMAPPING,
        TTF_FONT_MANAGEMENT,
        SCALELINK,
        BACKGROUND,
        DISCOUNTKEY,
        SALEMESSAGE,
        SYMBOL,
        COUNTRY,
        TRACEABILITY,
        SLAUGHTERHOUSE,
        CUTTINGHALL,
        KTRACEABILITY,
        KTRACEGRADE,
        KTRACEPART,
        KTRACEUSE,
        KTRACESLAUGHTERHOUSE,
    }

    /// <summary>
    /// Entries of the Store menu (AppInformation.GetStoreSubMenuList).
    /// </summary>
    public enum StoreSubMenuCode
    {
        CLERK,
        CUSTOMER,
        LABELFORMAT,
        SCROLLMSG,
        ADVERTISEMENT,
        APPLICATIONFILE,
        StoreLogo,
        Nutri,
        STORE,
    }

    /// <summary>
    /// Decimal mark of prices and weights; the files call the point three ways.
    /// </summary>
    public enum AppDelimiter
    {
        Point = 0,
        Dotmark = Point,
        Kilogram = Point,
        Comma = 1,
    }

    /// <summary>
    /// Reply states of the table and report checks (values of Zaldetor.STATE).
    /// </summary>
    public enum CommErrorCode
    {
        Com_Scale_Offline = Zaldetor.STATE.SUCCESS,
        Com_Writed_Off = Zaldetor.STATE.SCALE_ERR_EMPTY,
        Com_Doing = Zaldetor.ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONSE,
    }

    /// <summary>
    /// Sales reports an upload asks for, one per step.
    /// </summary>
    public enum REPORT_DATA_TYPE
    {
        REPORT_MIN = 0,
        REPORT_TYPE_PLU,
        REPORT_TYPE_SCALE,
        REPORT_TYPE_GROUP,
        REPORT_TYPE_CLERK,
        REPORT_TYPE_TAX,
        REPORT_TYPE_DEPART,
        REPORT_TYPE_HOURLY_DATA,
        REPORT_TYPE_DELETE1,
    }

    /// <summary>
    /// How a database cell is read when it is missing.
    /// </summary>
    public enum CONVERT_TYPE
    {
        Numberic,
        String,
        Date,
        Time,
        DateTime,
    }

    /// <summary>
    /// Model codes AppCommManager compares with.
    /// </summary>
    public enum ScaleModel
    {
        CL7200 = 7200,
    }

    /// <summary>
    /// One scale's progress in a transfer session.
    /// </summary>
    public class CScaleSendInfo
    {
        public string strScaleName;
        public string strScaleKey;
        public int nScaleTcpPort;
        public TransStep Step;
        public TransStatus Status;
        public int nTotalDataCount;
        public int nCurrentDataIndex;
    }

    /// <summary>
    /// The transfer session: what goes, how, and how many items.
    /// </summary>
    public class CCommTransInfo
    {
        public TransType TransType;
        public DataType DataType;
        public object Data;
        public ScaleNetworkType NetType;
        public int nMaxCount;
        public int nScaleCount;

        public void Reset()
        {
            Data = null;
            nMaxCount = 0;
            nScaleCount = 0;
        }
    }

    /// <summary>
    /// Sub data of a discount record (ZaldetorDefine.DATA_SUB_NO_DISCOUNT_* of the interpreter).
    /// </summary>
    public enum DataTpyeDiscount
    {
        PluPrm = 2,
        GTotalUnitType = 3,
        GTotalRandomType = 3,
        GTotalFixType = 3,
        Priority = 6,
    }

    /// <summary>
    /// PLU types (the scale's Weight/Count/Pcs).
    /// </summary>
    public enum PluType
    {
        RandomtWeightPLU = 1,
        UnitPricePLU = 2,
        FixedWeightPLU = 3,
    }

    public enum TareType
    {
        Fixed = 1,
    }
}
