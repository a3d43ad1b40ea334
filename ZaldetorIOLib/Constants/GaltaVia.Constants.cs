// Work types, result and comm-state codes, model ids and packet sections that 005 files write as GaltaVia.X (directly or through the Scale alias).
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
            DATASTART = 0,
            DEPARTNO = 1,
            PLUNO = 2,
            DATAEND = 3,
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
    }
}
