using System;

namespace AlteVik.AppDefines
{
    /// <summary>
    /// Country of the program; the name goes to the scale library as text.
    /// </summary>
    public enum AppCountryCodeName
    {
        UN, KR, AR, AM, AU, CA, CN, CRO, DE, FR, HU, IR, JO, KZ, LT, MN, MX, PL, RU, TH, TR, UA, UK, US, VE, VN, GEO_UTF8,
        SaudiArabia, Iraq, Indonesia, Taiwan, Europe,
        GLFine, Nutri, GLFreshFinder, GLFoodClassic,
    }

    /// <summary>
    /// Caption groups; each is a section of a caption file.
    /// </summary>
    public enum AppCaptionCategory
    {
        ScaleSetForm,
        BaseInformation_Device_ScaleConfig,
        FormMessageAskChangeData,
        Main_StatusMSG,
        MessageAlertCommon,
        CommManager,
        Message,
        MENU_DATA_TRANSFER,
        TOOL_MENU,
        MENU_DATA,
        MENU_STORE,
    }

    /// <summary>
    /// Link type of a scale, stored as CommType in the database and as NET_TYPE in Config.cfg.
    /// </summary>
    public enum ScaleNetworkType
    {
        Serial = 0,
        SerialPort = Serial,
        TcpIp = 1,
        TCPIP = TcpIp,
        TCP = TcpIp,
        IPV4 = TcpIp,
        Ethernet = TcpIp,
        LAN = TcpIp,
        FTP = 2,
        IPV6 = 3,
        WIFI = IPV6,
    }

    /// <summary>
    /// One registered scale.
    /// </summary>
    public class ScaleInfo
    {
        public ScaleNetworkType ScaleCommType;
        public int id;
        public int nListIndex;
        public string strModel;
        public int nType;
        public string strName;
        public string strVersion;
        public string strCountry;
        public int nCategory;
        public int nTimeout;
        public int nRetryNum;
        public string strIPAddress;
        public int nTcpPort;
        public string strSerialPort;
        public int nBaudrate;
        public int nDataBit;
        public int nParity;
        public int nStopBit;
        public string strScaleKey;
    }

    /// <summary>
    /// Data a transfer brought back from one scale.
    /// </summary>
    public struct StRecvDataFromScale
    {
        public string strScaleKey;
        public string strScaleName;
        public int DataType;
        public int TransType;
        public int nResult;
        public int nRecvCount;
        public object objRecvData;
    }

    /// <summary>
    /// Commands the main window sends to the panel it hosts.
    /// </summary>
    public enum AppFuncCode
    {
        Function_Save,
    }

    /// <summary>
    /// A panel of the main window.
    /// </summary>
    public interface IDataTransaction
    {
        bool OnCallFunctions(AppFuncCode functions);
        bool SendDataToMain(AppFuncCode functions);
        void ReceiveDataFromMain(StRecvDataFromScale recvData);
        void LoadCaption();
        bool ConfirmCloseForm();
    }

    /// <summary>
    /// Results of the database and of the scale library, and the version record's code.
    /// </summary>
    public enum ConstDefineControl
    {
        FailedCode = 0,
        SuccessCode = 1,
        Cde_Ver = 41, // VersionInfo.GetCode()
    }

    /// <summary>
    /// Link states that end a check: no answer after the retries, a connection refused, a model the
    /// library does not serve (values of Zaldetor.STATE).
    /// </summary>
    public enum ConstCodeCommControl
    {
        Code_Scale_Model_InvalidData = Zaldetor.STATE.SCALE_ERR_RETRYOVER,
        IGNORED = Zaldetor.STATE.LIB_ERR_SOCKET_CANT_OPEN,
        Code_Scale_Model_NotMatched = Zaldetor.STATE.LIB_ERR_NOTSUPPORT_IN_THISMODEL,
    }

    /// <summary>
    /// Link states that lead on to the version query.
    /// </summary>
    public enum ScaleConnectionStateCode
    {
        stISConnected = Zaldetor.STATE.SOCK_CONNECTED,
        stCheckVersion = Zaldetor.STATE.SUCCESS_INCLUDE,
    }

    /// <summary>
    /// Model codes of the scale library.
    /// </summary>
    public enum ScaleModelCode
    {
        CL3000 = 3000,
        CL3600 = 3600,
        CL5000 = 5000,
        CL5000J = 5010,
        CL5200 = 5200,
        CL5200J = 5210,
        CL5500 = 5500,
        CN1 = 6000,
        CL7200 = 7200,
    }

    /// <summary>
    /// Work types of the scale library.
    /// </summary>
    public enum TypeProtocol
    {
        _RESET = Zaldetor.WORK.DOWNLOAD,
    }

    /// <summary>
    /// Keys of ScaleManager.GetDicScaleType.
    /// </summary>
    public enum ScaleTypeCode
    {
        None = 0,
        Bench = 1,
        Pole = 2,
        Hanging = 3,
        Self = 4,
        DoubleBody = 5,
    }

    /// <summary>
    /// Command codes of CDBManager: an EX code and its statement.
    /// </summary>
    public enum SP : uint
    {
        EX_SP_SAVE_SCALE = 1006002,
        _SP_SAVE_SCALE = 3,
        EX_SP_DEL_SCALE = 1006003,
        _SP_DEL_SCALE = 4,
        EX_SP_SELECT_DATA = 1007001,
        _SP_SELECT_DIRECT_NUTRI = 1,
        _SP_SELECT_PLU = 10,
        _SP_SELECT_DEPARTMENT = 11,
        _SP_SELECT_GROUP = 12,
        _SP_SELECT_TAX = 13,
        _SP_SELECT_TARE = 14,
        _SP_SELECT_ORIGIN = 15,
        _SP_SELECT_INGREDIENT = 16,
        _SP_SELECT_BARCODE = 17,
        _SP_SELECT_DISCOUNT = 18,
        _SP_SELECT_SCROLLMSG = 19,
        _SP_SELECT_SCANNERMAP = 20,
        _SP_SELECT_LABELCAPTION = 21,
        _SP_SELECT_NUTRITION = 22,
        _SP_SELECT_SALEMSG = 40,
        _SP_SELECT_SYMBOL = 41,
        _SP_SELECT_DISCOUNTKEY = 42,
        _SP_SELECT_COUNTRY = 43,
        _SP_SELECT_TRACEABILITY = 44,
        _SP_SELECT_SLAUGHTERHOUSE = 45,
        _SP_SELECT_CUTTINGHALL = 46,
        _SP_SELECT_KTRACEABILITY = 47,
        _SP_SELECT_KTRACEGRADE = 48,
        _SP_SELECT_KTRACEPART = 49,
        _SP_SELECT_KTRACEUSE = 50,
        _SP_SELECT_KTRACESLAUGHTER = 51,
        _SP_SELECT_CLERK = 52,
        _SP_SELECT_CUSTOMER = 53,
        _SP_SELECT_STORE = 54,
        _SP_SELECT_SLIDESHOW = 56,
        _SP_SELECT_MOVIE = 57,
        _SP_SELECT_CATEGORYNAME = 58,
    }
}
