// Work types, result and comm-state codes, model ids and packet sections that Cl5k files write as GaltaVia.X (directly or through the Scale alias).
namespace GaltaVia
{
    internal static class CommState
    {
        public const int CMD_DOWNLOAD = 1000;
        public const int CMD_UPLOAD = 2000;
        public const int CMD_UPLOAD_ONE = 2001;
        public const int CMD_UPLOAD_ALL = 2002;
        public const int CMD_DELETE = 5000;
        public const int CMD_DELETE_ALL = 5001;
        public const int CMD_OK = 1;
        public const int CMD_ERR_ETC = 0;
        public const int CMD_UPLOADING_ALL = -101;
        public const int CMD_SCALE_DATA_EMPTY = -98;
        public const int CMD_SCALE_DATA_FULL = -89;
        public const int CMD_COMM_REJECT_ERR = -82;
        public const int CMD_INVALID_STATE = -1003;
        public const int Ready = 1;
        public const int RecvData = -101;
        public const int AllEnd = -99;
        public const int NoData = -98;
        public const int IllegalFormat = -97;
        public const int IllegalSize = -96;
        public const int Locked = -86;
        public const int WriteReadError = -84;
        public const int InvalidScale = -1004;
        public const int SYKECHECKERROR = -254;
        public const int Idle = 1;                  // Cl5kJr SaleMsg: state of a good reply; ChangeStateForUploadAll maps it to -101
    }

    internal enum DEVICEKIND
    {
        ETHERNET = 1,
        SERIAL = 2,
    }

    internal static class DefineResult
    {
        public const int PARAM_ERR = -1003;
    }

    internal static class DefineSer
    {
        public const int SEND_BUFFER_MAX_SIZE = 4096;
    }

    internal static class INFO
    {
        public const int SCMD_T_DOWNLOAD = 1000;
        public const int SCMD_T_UPLOAD = 2000;
        public const int SCMD_T_UPLOAD_ONE = 2001;
        public const int SCMD_T_UPLOAD_ALL = 2002;
        public const int SCMD_T_DELETE = 5000;
        public const int SCMD_T_DELETE_ALL = 5001;
        public const int HD_RESPONSE_ACK = 1;
        public const int HD_DOWNLOAD_WRITE_DONE = 1;
        public const int HD_DELETE_DONE = 1;
        public const int HD_RESPONSE_NAK = 0;
        public const int HD_UPLOAD_DONE = -99;
        public const int SCALE_STATE_RECV_NULL = -98;
        public const int HD_DOWNLOAD_WRITE_ERR = -97;
        public const int HD_ERR_FULL_BUF = -89;
        public const int HD_ERR_FULL_LIST = -88;
    }

    internal static class ModelInfo
    {
        public const int ID_CL5000 = 5000;
        public const int ID_CL5200 = 5200;
        public const int ID_CL5210 = 5210;
        public const int ID_CL5500 = 5500;
        public const int ID_CL6000 = 6000;
        public const int ID_CL7200 = 7200;

        public enum ScannerSection
        {
            DATASTART = 2,
            DEPARTNO = 3,
            PLUNO = 4,
            DATAEND = 5,
        }
    }

    internal static class RET
    {
        public const int RESULT_SUCCESS = 1;
        public const int RESULT_FAIL = 0;
        public const int RESULT_FAIL_PARAM = -1003;
    }

    internal enum SCALE_COMM_STATE
    {
        COMM_OK = 1,
        END_COMMUNICATION = -99,
        SAVE_ALL_COUNT = -101,
        COMM_INVALID_FORMAT_ERROR = -97,
        COMM_OVER_DATA_ERROR = -89,
        COMM_ADDR_ERROR = -82,
        COMM_CHECKSUM_ERROR = -254,
    }

    internal enum SCALE_WORK_RESULT
    {
        OK = 1,
        CANCEL = 0,
        ING = 8,
        INVALID_FORMAT = -1003,
    }

    internal enum SCALE_WORK_TYPE
    {
        DOWNLOAD = 1000,
        UPLOAD = 2000,
        UPLOAD_ONE = 2001,
        UPLOAD_ALL = 2002,
        DELETE = 5000,
        DELETE_ALL = 5001,
    }

    internal enum ScaleCmd
    {
        SetMode = 1000,
        GetInfo = 2000,
        GetInfoOne = 2001,
        GetInfoF04 = 2002,
        DelInfoOne = 5000,
        DelInfo = 5001,
    }

    internal static class WorkType
    {
        public const int Write = 1000;
        public const int Read = 2000;
        public const int ReadOne = 2001;
        public const int ReadAll = 2002;
        public const int DeleteOne = 5000;
        public const int DeleteAll = 5001;
    }

    internal enum eWORK
    {
        eDOWN_KEYPAD = 1000,
        eUP_KEYPAD = 2000,
        eUP_KEYPAD_ONE = 2001,
        eDELETE_KEYPAD_ONE = 5000,
        eDELETE_KEYPAD = 5001,
    }
}

namespace GaltaVia.Convert
{
    internal static class DefineResult
    {
        public const int DEFINE_RESULT_SUCCESS = 1;
    }
}

namespace GaltaVia.Data
{
    internal static class Result
    {
        public const int PACKET_COMPLETE = 1;
        public const int PACKET_INCOMPLETE = 8;
        public const int PACKET_ERROR = -97;
        public const int Sucess = 1;                // Cl5kJr ScrollMsg
        public const int Fail = 0;
        public const int NoNoInFile = -1003;        // number 0 in the data: wrong parameter
    }

    /// <summary>Comm states of Cl5k Label (RECEIVE, SEND) and Cl5kJr Tax; moved here from Cl5k so both files see one declaration.</summary>
    internal enum COMM_STATE
    {
        RECEIVE = 1,
        SEND = 6,
        FINISH = 1,                 // good reply
        IDLESTATUS_BYTE = -101,     // upload all: ask for the next entry
        INTERNAL_TAX_NONE = -99,    // entry number 0: end of the list
        RESPONSE_TIMEOUT = -97,     // nothing received
        BCC_ERROR = -254,
        ERROR_SCALE_ONLY = -254,    // scale code 0xFE
        TAX_DOWNLOADING = -89,      // scale code 0x99
        TAX_FILLDONE = -95,         // scale code 0x95, entry number 0xFFFF
    }

    /// <summary>Connection kinds of Cl5k LabelDeletion and Cl5kJr Key; moved here from Cl5k so both files see one declaration.</summary>
    internal enum CONNECT
    {
        SCALE_ETHERNET = 1,
        SCALE_COM = 2,
        ETHERNET = 1,
        SERIAL = 2,
    }

    /// <summary>Scale error bytes of Cl5k Key and result/state codes of Cl5kJr Key; moved here from Cl5k so both files see one declaration.</summary>
    internal static class ERROR
    {
        public const int SELF_NOT_SET = 0x50;
        public const int KEY_POLE_NOT_SET = 0x51;
        public const int MODEL_NOT_MATCH = 0x52;
        public const int NO_EXSIT_DEPARTMENT = -1003;   // department number 0: wrong parameter
        public const int NO_EXIST_RESPONSE = -97;       // comment in Cl5kJr Key.cs
        public const int NAK_NOT_EXIST_ERR = -84;       // comment in Cl5kJr Key.cs
        public const int CHILD_ERR = -89;               // scale code 0x99, comment in Cl5kJr Key.cs
        public const int DATA_FULL = -95;               // scale code 0x95, comment in Cl5kJr Key.cs
    }
}

// Names Cl5kJr report.cs writes fully qualified as GaltaVia.Packet.X.
namespace GaltaVia.Packet
{
    /// <summary>Comm states of the 5010 report parser.</summary>
    internal static class CommState
    {
        public const int STATE_OK = 1;
        public const int STATE_RECV_DATA_BCC_ERR = -254;
        public const int STATE_WORKTYPE_ERR = -101;     // good record before the type's last number: ask for the next one
        public const int STATE_REPEAT_END = 9;          // last number reached: must equal ProtocolState.PROTOCOL_SYNC_STATE_WAIT_LAST_RESPONSE
    }

    /// <summary>Report data types and the error-reply length of the 5010 report parser.</summary>
    internal static class ENUM
    {
        /// <summary>Report data types: the GetCode() of Report_* (ENUM_SCALE_TYPE.FLAG_FOR_*, 61-69 as the comments in report.cs).</summary>
        internal enum DATA_TYPE
        {
            SCALESTAT = 61,
            CLERK = 62,
            PLU = 63,
            NONPLU = 64,
            GROUP = 65,
            DEPT = 66,
            HOURLY = 67,
            TAX = 68,
            DELETE = 69,
        }

        /// <summary>Length word of an error reply (its code follows at offset 14).</summary>
        internal enum ERROR_CODE
        {
            WORK_TYPE_ERR = 5,
        }
    }

    /// <summary>Upload-all end markers of the report parser (record number 0 and 0xFFFF).</summary>
    internal enum PLURequestAll2Error
    {
        PLU_REQUEST_ALL_ERROR_END_ALL_TIMES = -99,
        PLU_REQUEST_ALL_ERROR_NONE = -95,
    }

    /// <summary>Work types of the report builder, as Zaldetor's WORK.</summary>
    internal enum WORK_TYPE
    {
        UPLOAD_ALL = 2002,
        DELETE_ONE = 5000,
        DELETE_ALL = 5001,
    }
}
