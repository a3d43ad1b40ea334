// Per-file spellings of connection kinds, work types, result and comm-state codes and protocol characters used by the Cl5k packet builders and parsers.
namespace Cl5k
{
    internal static class ASCII
    {
        public const byte LF = 0x0A;
    }

    internal static class CODE
    {
        public const byte CR = 0x0D;
        public const byte LF = 0x0A;
    }

    internal enum COMM_ERROR
    {
        SEND_FIAL = 0,
        SEND_CONTINUE = 6,
    }

    /// <summary>
    /// Connection kinds here use 1 for the network link and 2 for the serial link. Connect,
    /// ConnectType, Device, DeviceKind, LIB_CONSTANT and ZaldetorDefine keep the same pair as int
    /// constants, so a number taken from one class compares equal to the matching member of
    /// another.
    /// </summary>
    internal static class CONNECT_KIND
    {
        /// <summary>
        /// CONNECT_KIND.ETHERNET is 1, which also equals every OK and success code in the file, so
        /// an int holding 1 does not show by itself whether it came from a kind or a result.
        /// </summary>
        public const int ETHERNET = 1;
        public const int SERIAL = 2;
    }

    internal static class CONTROLCODE
    {
        public const byte LF = 0x0A;
    }

    /// <summary>
    /// The nested Department.Name is the letter 'D' as a byte and equals Constant.ASCII_D,
    /// EN.COMMAOPERATOR.D and IRecordNetwork.CHAR_D.
    /// </summary>
    internal static class CarCode
    {
        public static class Department
        {
            public const byte Name = (byte)'D';
        }
    }

    /// <summary>
    /// The colon, comma and equals bytes here are repeated under other names in Constant,
    /// DefinePacket and EN.COMMAND; each copy is a separate constant, so changing one leaves the
    /// others unchanged.
    /// </summary>
    internal static class ChArCode
    {
        public const byte Colon = (byte)':';
        public const byte Comma = (byte)',';
        public const byte Equal = (byte)'=';
        public const byte LF = 0x0A;
    }

    internal static class CheckFail
    {
        /// <summary>
        /// The value -97 recurs as CmdResult.NOT_PACKET_BUFFER, CommRet.RecvError,
        /// ConstDefine.COMMSTATE_ERR_CMD, Defines.CommState.SYSTEM_ERR,
        /// GaltaViaComm.RESULT_CHKPACKET_ERROR and several enum members, so a check against any one
        /// of them matches the same result.
        /// </summary>
        public const int HEADER = -97;
    }

    /// <summary>
    /// CmdResult mixes returned codes with MIN_RECV_SIZE. Its 8 equals CommRet.RecvContinue,
    /// Defines.CommState.SHORT_RECV_TEXT and DefineValue.EIGHT, so comparing a result with
    /// MIN_RECV_SIZE also succeeds for those states.
    /// </summary>
    internal static class CmdResult
    {
        public const int OK = 1;
        /// <summary>
        /// The value -1003 recurs as Defines.FormatError.INVALID_UPLOAD_NO,
        /// EN.RESULT.ERR_INVALID_NO, GaltaViaComm.RESULT_SEND_DEPARTNO_ERROR,
        /// IRecordNetwork.ERROR_EMPTY_COMMAND_DATA, ScaleResultCode.InputRange and others under
        /// different names.
        /// </summary>
        public const int INVALID_PARAM = -1003;
        public const int NOT_PACKET_BUFFER = -97;
        public const int MIN_RECV_SIZE = 8;
    }

    /// <summary>
    /// CommInfo has no member equal to 0, so default(CommInfo), or a field never assigned, holds 0.
    /// That value is neither SUCCESS nor DISCONNECTED, and Enum.IsDefined returns false for it.
    /// </summary>
    internal enum CommInfo
    {
        SUCCESS = 1,
        DISCONNECTED = 12,
    }

    /// <summary>
    /// The work codes 1000, 2000, 2001, 2002, 5000 and 5001 recur in CommService, CMD_IN_MODEL,
    /// EN.WORK, EnumData.JobType, ScaleManager, ScaleSetup.WorkType, Work.Type, WorkKind,
    /// WorkingTask and ZaldetorDefine, and partly in Defines.WorkType and IRecordNetwork. The name
    /// given to 2002 differs from class to class. The enum forms need a cast before they can be
    /// compared with the int forms, for example (int)CommMain.WorkType.UploadAll ==
    /// CommService.WORK_UPLOAD, which is 2000 == 2000.
    /// </summary>
    internal static class CommMain
    {
        public enum WorkType
        {
            Download = 1000,
            UploadAll = 2000,
            UploadOne = 2001,
            UploadNemOne = 2002,
            DeleteOne = 5000,
            DeleteAll = 5001,
        }
    }

    /// <summary>
    /// Success, RecvError and RecvContinue are 1, -97 and 8. Those are the same numbers as
    /// CmdResult.OK, CheckFail.HEADER and CmdResult.MIN_RECV_SIZE.
    /// </summary>
    internal static class CommRet
    {
        public const int Success = 1;
        public const int RecvError = -97;
        public const int RecvContinue = 8;
    }

    internal static class CommService
    {
        public const int WORK_DOWNLOAD_ONE = 1000;
        public const int WORK_UPLOAD = 2000;
        public const int WORK_UPLOAD_ONE = 2001;
        public const int WORK_UPLOAD_FROM = 2002;
        public const int WORK_DELETE_ONE = 5000;
        public const int WORK_DELETE_ALL = 5001;
    }

    internal static class CommSubState
    {
        public const int SEND_EX_DATA = 1;
        public const int ALL_EX_DATA = 2;
    }

    /// <summary>
    /// Like KIND, Session, EnumData.ConnType and ScaleSetup.ProcKind, this enum has no zero member.
    /// An unassigned value of it is 0 and therefore matches neither link kind.
    /// </summary>
    internal enum ConnType
    {
        LAN_TCP_CLIENT = 1,
        SERIAL_RS232 = 2,
    }

    internal static class Connect
    {
        public const int KIND_ETHERNET = 1;
        public const int KIND_SERIAL = 2;
    }

    internal static class ConnectType
    {
        public const int ETHERNET = 1;
        public const int SERIAL = 2;
        public const int Ethernet = 1;
        public const int Serial = 2;
    }

    /// <summary>
    /// The refuse codes SC02_REFUSE and EC82_REFUSE are both 0x82. The checksum codes
    /// SC02_ERR_CHECKSUM and EC99_ERR_CHECKSUM are both 0x99, which is decimal 153.
    /// </summary>
    internal static class ConstDefine
    {
        public const byte ASCII_C = (byte)'C';
        public const byte ASCII_E = (byte)'E';
        public const byte ASCII_O = (byte)'O';
        public const byte ASCII_R = (byte)'R';
        public const byte ASCII_W = (byte)'W';
        public const int BUFFER_SIZE_4096 = 4096;
        /// <summary>
        /// COMMSTATE_FINISH and COMMSTATE_FAIL are 1 and 0, the same values as PACKET_OK and
        /// PACKET_NONE below, so an int holding 1 reads as either pair's success.
        /// </summary>
        public const int COMMSTATE_FINISH = 1;
        public const int COMMSTATE_FAIL = 0;
        public const int COMMSTATE_ERR_CMD = -97;
        /// <summary>
        /// COMMSTATE_ERR_CHKSUM is -99, while EC99_ERR_CHECKSUM is 0x99 (153). The two share digits
        /// but not a value, so one cannot stand in for the other.
        /// </summary>
        public const int COMMSTATE_ERR_CHKSUM = -99;
        public const int PACKET_OK = 1;
        public const int PACKET_NONE = 0;
        public const int SC02_REFUSE = 0x82;
        public const int SC02_ERR_CHECKSUM = 0x99;
        public const int EC82_REFUSE = 0x82;
        public const int EC86_NOT_FOUND_NO = 0x86;
        public const int EC97_FAIL = 0x97;
        public const int EC99_ERR_CHECKSUM = 0x99;
    }

    /// <summary>
    /// These letters are byte constants and can be stored into a byte buffer without a cast. The
    /// char-valued enums RB110_ASCII and SPECIAL_CODE have int members and need an explicit (byte)
    /// cast for the same job.
    /// </summary>
    internal static class Constant
    {
        public const byte ASCII_C = (byte)'C';
        public const byte ASCII_COLON = (byte)':';
        public const byte ASCII_COMMA = (byte)',';
        public const byte ASCII_D = (byte)'D';
        public const byte ASCII_E = (byte)'E';
        public const byte ASCII_EQUAL = (byte)'=';
        public const byte ASCII_L = (byte)'L';
        public const byte ASCII_LF = 0x0A;
        public const byte ASCII_O = (byte)'O';
        public const byte ASCII_R = (byte)'R';
        public const byte ASCII_W = (byte)'W';
    }

    /// <summary>
    /// CMD_IN_MODEL has no zero member either, so its default value is an unnamed 0 rather than any
    /// of the six work codes.
    /// </summary>
    internal enum CMD_IN_MODEL
    {
        DOWNLOAD_K_TRACE_PART = 1000,
        UPLOAD_ALL_K_TRACE_PART = 2000,
        UPLOAD_ONE_K_TRACE_PART = 2001,
        UPLOAD_NEXT_K_TRACE_PART = 2002,
        DELETE_ONE_K_TRACE_PART = 5000,
        DELETE_ALL_K_TRACE_PART = 5001,
    }

    internal static class DBTable
    {
        public const int Plu = 1;
    }

    internal static class DEVICE
    {
        public const byte LF = 0x0A;
    }

    internal static class DefinePacket
    {
        public const byte C = (byte)'C';
        public const byte COLON = (byte)':';
        public const byte COMMA = (byte)',';
        public const byte E = (byte)'E';
        public const byte EQ = (byte)'=';
        public const byte L = (byte)'L';
        public const byte O = (byte)'O';
        public const byte R = (byte)'R';
        public const byte V = (byte)'V';
        public const byte W = (byte)'W';

        /// <summary>
        /// ELEVEN and SEVENTEEN are plain numbers with no link to the letters above. As enum
        /// members they need a cast before use as ints, for example (int)DefinePacket._VALUE.ELEVEN
        /// gives 11.
        /// </summary>
        public enum _VALUE
        {
            ELEVEN = 11,
            SEVENTEEN = 17,
        }
    }

    internal static class DefineValue
    {
        public const int ZERO = 0;
        public const int MIN = 1;
        /// <summary>
        /// EIGHT equals CmdResult.MIN_RECV_SIZE and CommRet.RecvContinue.
        /// </summary>
        public const int EIGHT = 8;
    }

    /// <summary>
    /// CommState holds int constants that compare directly with ints. FormatError, OK, SystemError,
    /// WorkData, WorkType and WriteError are enums and need a cast first.
    /// </summary>
    internal static class Defines
    {
        public static class CommState
        {
            public const int OK = 1;
            public const int ERR = 0;
            public const int OK_CONT = 6;
            public const int SHORT_RECV_TEXT = 8;
            public const int RETRY_ACK = -101;      // ask the next record (upload all), as -101 elsewhere
            /// <summary>
            /// RETRY_ACK and RETRY_ENQ are both -101, so no comparison can tell which one was
            /// meant. The same -101 is EnumData.CommState.NEXT_RECV_WAIT,
            /// Response.RETURN_SUCCESS_NEXT and ScaleComm.COMM_UPLOADALL_STEP1.
            /// </summary>
            public const int RETRY_ENQ = -101;
            public const int PROC_ERR = -16;
            public const int MEM_FULL = -89;
            public const int OVER = -90;
            public const int DATA_ERR = -96;
            public const int SYSTEM_ERR = -97;
        }

        /// <summary>
        /// FormatError puts a negative code, -1003, next to the positive 0x90 (144), so the sign
        /// alone separates the two kinds of failure here.
        /// </summary>
        public enum FormatError
        {
            INVALID_UPLOAD_NO = -1003,
            ENQ_LIMIT_OVER = 0x90,
        }

        /// <summary>
        /// ACK and ENQ both equal 1. A switch on this enum can carry only one of them as a case
        /// label, because the other would be a duplicate case at compile time. Enum.ToString for 1
        /// returns one of the two names, with no guarantee which.
        /// </summary>
        public enum OK
        {
            ACK = 1,
            ENQ = 1,
        }

        /// <summary>
        /// These codes are positive hex values. 0x82, 0x86 and 0x97 equal ConstDefine.EC82_REFUSE,
        /// EC86_NOT_FOUND_NO and EC97_FAIL, while -89 and -97 elsewhere are different numbers.
        /// </summary>
        public enum SystemError
        {
            ACK_NOT_ALLOWED = 0x82,
            DATA_ALREADY_EXIST = 0x86,
            OUT_OF_MEMORY = 0x89,
            ENQ_CONFLICT = 0x97,
        }

        public enum WorkData
        {
            DATA_CONT_IN_SA_DATA = 3003,
        }

        /// <summary>
        /// This WorkType covers only 1000 to 2002 and has no member for 5000 or 5001.
        /// </summary>
        public enum WorkType
        {
            DATA_DATE_TIME = 1000,
            DATA_CONT_IN = 2000,
            DATA_CONT_ITEM = 2001,
            DATA_UPLOAD_N = 2002,
        }

        public enum WriteError
        {
            INGREDIENT_DATA = 0x96,
        }
    }

    internal static class Device
    {
        public const int KIND_ETHERNET = 1;
        public const int KIND_SERIAL = 2;
        public const int RESULT_SUCCESS = 1;
    }

    /// <summary>
    /// Each kind has two spellings: Ethernet and KIND_TCPIP_CLIENT are both 1, and Serial and
    /// KIND_SERIAL_PORT are both 2.
    /// </summary>
    internal static class DeviceKind
    {
        public const int Ethernet = 1;
        public const int Serial = 2;
        public const int KIND_TCPIP_CLIENT = 1;
        public const int KIND_SERIAL_PORT = 2;
    }

    internal static class EN
    {
        public static class COMMAND
        {
            public const byte COLON = (byte)':';
            public const byte COMMA = (byte)',';
            public const byte L = (byte)'L';
        }

        public static class COMMAOPERATOR
        {
            public const byte D = (byte)'D';
            public const byte EQUAL = (byte)'=';
            public const byte T = (byte)'T';
            public const byte V = (byte)'V';
        }

        public static class COMM_STATE
        {
            public const int OK = 1;
            /// <summary>
            /// ERR_RECEIVE is -84, which equals ERROR_STATE.CN_COMM_RECV_ZERO, PACKET.NORESPONSE
            /// and WriteResult.STORE_RECV_FAIL.
            /// </summary>
            public const int ERR_RECEIVE = -84;
            public const int NO_FILED = -98;
        }

        public static class RESULT
        {
            public const int OK = 1;
            public const int ERR = 0;
            public const int ERR_INVALID_NO = -1003;
        }

        /// <summary>
        /// REV_CMD mixes byte letters with int codes. ERROR_EOR is 0x98 (152) and TABLE_FULL is
        /// 0x89 (137); both fit in a byte, so a received byte compares with them after the usual
        /// widening to int.
        /// </summary>
        public static class REV_CMD
        {
            public const byte OK = (byte)'O';
            public const byte OKENQ = (byte)'W';
            public const byte OKLINEFEED = (byte)'R';         // a read's reply without a record (R..:E99 past the last)
            public const byte ERROR = (byte)'E';
            public const int ERROR_EOR = 0x98;
            public const int TABLE_FULL = 0x89;
        }

        public enum WORK
        {
            AUTO_DOWNLOAD = 1000,
            AUTO_UPLOAD = 2000,
            AUTO_UPLOAD_ONE = 2001,
            AUTO_UPLOAD_NEXT = 2002,
            MANUAL_DELETE = 5000,
            MANUAL_DELETE_ALL = 5001,
        }
    }

    /// <summary>
    /// FLOW_CONTROL 0x84 and UNKNOWN_CMD 0x95 equal ScaleResultCode.ReadWrite and
    /// ScaleResultCode.Reserved, but as enum members they need a cast before being compared with
    /// those ints.
    /// </summary>
    internal enum ERRORCODE
    {
        FLOW_CONTROL = 0x84,
        UNKNOWN_CMD = 0x95,
    }

    /// <summary>
    /// ERROR_STATE mixes small states (1, 0, 8, 2), negative codes (-82 down to -1003) and positive
    /// hex codes (0x82 to 0x99) in one enum. S_OK and CN_UPLOAD_DONE share 1, so they are
    /// interchangeable in any comparison, and a switch can name only one of them.
    /// </summary>
    internal enum ERROR_STATE
    {
        S_OK = 1,
        S_FALSE = 0,
        CN_UPLOAD_DONE = 1,
        SA_CN_DOWNLOAD_YET = -101,
        RECV_DONE = 8,
        SA_CN_UPLOAD_DONE = -99,
        RECV_FORMAT_ERROR = -97,
        RECV_DATA_ERROR = -96,
        SA_CN_DATA_TOO_BIG = -89,
        CN_COMM_RECV_ZERO = -84,
        /// <summary>
        /// SA_CN_NOT_ALLOWED_CODE is -82, while CN_COMM_RECV_EXCEEDED is 0x82, which is 130.
        /// Likewise SA_CN_UPLOAD_DONE is -99 but CN_COMM_NOT_ALLOWED_CODE is 0x99, which is 153. A
        /// slip in sign or base therefore selects a different member.
        /// </summary>
        SA_CN_NOT_ALLOWED_CODE = -82,
        SA_CN_INVALID_CODE = -1003,
        /// <summary>
        /// NEXT_BLOCK_NOT_EXIST is plain 2, written in hex like the codes after it.
        /// </summary>
        NEXT_BLOCK_NOT_EXIST = 0x02,
        CN_COMM_RECV_EXCEEDED = 0x82,
        CN_COMM_DATA_ERROR = 0x95,
        CN_COMM_INVALID_LENGTH = 0x96,
        CN_COMM_NOT_ALLOWED_CODE = 0x99,
    }

    internal static class EnumData
    {
        /// <summary>
        /// PACKET_OK, READ_OK and DATA_NO_ERR all equal 1, so ToString on a value of 1 prints one
        /// of these three names, with no guarantee which.
        /// </summary>
        public enum AppStateRead
        {
            PACKET_OK = 1,
            READ_OK = 1,
            DATA_NO_ERR = 1,
            PACKET_NG = -97,
            PACKET_VALIDATE_FAILED = -254,
        }

        /// <summary>
        /// RECV_OK is the only positive member. Every failure or wait state is negative, and 0 is
        /// unnamed.
        /// </summary>
        public enum CommState
        {
            RECV_OK = 1,
            NEXT_RECV_WAIT = -101,
            SKIP_NONEWRITE = -102,
            PACKET_ERR = -97,
            RECV_MESSAGE_ERR = -96,
            RECV_NAME_ERR = -95,
            RECV_MEMORY_OVER = -89,
            SCALE_WRITE_STATE_ERR_WRITING = -16,
        }

        public enum ConnType
        {
            ETHERNET = 1,
            RS232C = 2,
        }

        /// <summary>
        /// YEAR, MONTH and DAY run from 0 to 2 with no gaps, so after a cast to int they index a
        /// three-element array directly. TimeHandling below follows the same pattern for its three
        /// members.
        /// </summary>
        public enum DateHandling
        {
            YEAR = 0,
            MONTH = 1,
            DAY = 2,
        }

        public enum JobType
        {
            DOWNLOAD = 1000,
            UPLOAD = 2000,
            UPLOAD_ONE = 2001,
            UPLOAD_ALL = 2002,
            DELETE_ONE = 5000,
            DELETE_ALL = 5001,
        }

        /// <summary>
        /// The values 0, 1, 3 and 0xCB (203) are not contiguous, so these members cannot be walked
        /// as a range or used as dense array indexes.
        /// </summary>
        public enum JobTypeDetail
        {
            MESSAGE_BASIC = 0,
            MESSAGE_EFFECT = 1,
            MESSAGE_STREAM = 0xCB,
            WAIT_TIME = 3,
        }

        public enum TimeHandling
        {
            HOURS = 0,
            MINUTES = 1,
            SECONDS = 2,
        }

        /// <summary>
        /// SUN to SAT run from 0 to 6, and MAX is 7, the count of the days before it. MAX therefore
        /// works as a loop bound or array length, and wrapping with it is exact: (6 + 1) % 7 gives
        /// 0, so the day after SAT is SUN.
        /// </summary>
        public enum WeekNum
        {
            SUN = 0,
            MON = 1,
            TUE = 2,
            WED = 3,
            THR = 4,
            FRI = 5,
            SAT = 6,
            MAX = 7,
        }
    }

    /// <summary>
    /// CONNECT_ERROR is 0, so default(ErrorInfo), or an unassigned field, reads as a connection
    /// error rather than as an unnamed value.
    /// </summary>
    internal enum ErrorInfo
    {
        CONNECT_ERROR = 0,
        CONNECTED = 1,
        RECVING_CONTINUE = 8,
    }

    /// <summary>
    /// GaltaViaComm and ScaleComm use the same three numbers: 1 for a good packet, 6 for a direct
    /// send and -1003 for the department-number error.
    /// </summary>
    internal static class GaltaViaComm
    {
        public const int RESULT_PACKET_OK = 1;
        public const int RESULT_DIRECT_SEND = 6;
        public const int RESULT_CHKPACKET_ERROR = -97;
        public const int RESULT_SEND_DEPARTNO_ERROR = -1003;
    }

    internal static class IRecordNetwork
    {
        public const byte CHAR_CTRL = (byte)':';     // ends a reply's "L" + length field, as ':' does in every other reply of the family
        public const byte CHAR_LF = 0x0A;
        public const byte CHAR_CARET = (byte)'^';
        public const byte CHAR_COMMA = (byte)',';
        public const byte CHAR_DOT = (byte)'.';
        public const byte CHAR_EQUAL = (byte)'=';
        public const byte CHAR_ONE = (byte)'1';
        public const byte CHAR_TWO = (byte)'2';
        public const byte CHAR_THREE = (byte)'3';
        public const byte CHAR_C = (byte)'C';
        public const byte CHAR_D = (byte)'D';
        public const byte CHAR_E = (byte)'E';
        public const byte CHAR_K = (byte)'K';
        public const byte CHAR_L = (byte)'L';
        public const byte CHAR_M = (byte)'M';
        public const byte CHAR_N = (byte)'N';
        public const byte CHAR_P = (byte)'P';
        public const byte CHAR_Q = (byte)'Q';
        public const byte CHAR_R = (byte)'R';
        public const byte CHAR_S = (byte)'S';
        public const byte CHAR_T = (byte)'T';
        public const byte CHAR_V = (byte)'V';
        public const byte CHAR_W = (byte)'W';
        public const byte CHAR_X = (byte)'X';
        public const byte CHAR_Y = (byte)'Y';
        public const byte CHAR_b = (byte)'b';
        public const byte CHAR_h = (byte)'h';
        public const byte CHAR_n = (byte)'n';
        public const byte CHAR_y = (byte)'y';
        /// <summary>
        /// CMD_RESPONSE is 'W' and CMD_RESULT is 'O', the same bytes as CHAR_W and as
        /// PacketArCode.Write and PacketArCode.Result. CMD_FORMAT 'F' appears elsewhere only as
        /// SPECIAL_CODE.F.
        /// </summary>
        public const byte CMD_RESPONSE = (byte)'W';
        public const byte CMD_FORMAT = (byte)'F';
        public const byte CMD_RESULT = (byte)'O';

        public const int TYPE_UPLOAD_BY_TIME = 2000;
        public const int TYPE_UPLOAD_ONE = 2001;
        public const int TYPE_UPLOAD_BY_NEXT_NO = 2002;

        /// <summary>
        /// DATA_SCALE to DATA_TAX run from 61 to 68, and each of them minus 60 gives its _CODE
        /// partner. For example, DATA_PLU 63 − 60 = 3 = DATA_PLU_CODE. DATA_DELETE 69 has no _CODE
        /// partner.
        /// </summary>
        public const int DATA_SCALE = 61;
        public const int DATA_CLERK = 62;
        public const int DATA_PLU = 63;
        public const int DATA_NONPLU = 64;
        public const int DATA_GROUP = 65;
        public const int DATA_DEPT = 66;
        public const int DATA_TIME = 67;
        public const int DATA_TAX = 68;
        public const int DATA_DELETE = 69;

        public const int DATA_SCALE_CODE = 0x01;
        public const int DATA_CLERK_CODE = 0x02;
        public const int DATA_PLU_CODE = 0x03;
        public const int DATA_NONPLU_CODE = 0x04;
        public const int DATA_GROUP_CODE = 0x05;
        public const int DATA_DEPT_CODE = 0x06;
        public const int DATA_TIME_CODE = 0x07;
        public const int DATA_TAX_CODE = 0x08;

        /// <summary>
        /// MIN_SCALE_NO, MIN_NONPLU_NO, MIN_DEPT_NO and MIN_TAX_NO start at 1. The other four
        /// minimums start at 0, so number 0 is valid for those kinds only.
        /// </summary>
        public const int MIN_SCALE_NO = 1;
        public const int MIN_CLERK_NO = 0;              // Report.SetNextUploadNo starts the clerk report at 0
        public const int MIN_PLU = 0;                   // Report.SetNextUploadNo starts the PLU report at 0
        public const int MIN_NONPLU_NO = 1;
        public const int MIN_GROUP_NO = 0;              // Report.SetNextUploadNo starts the group report at 0
        public const int MIN_DEPT_NO = 1;
        public const int MIN_SEQ_NO = 0;                // Report.SetNextUploadNo starts the hourly report at 0
        public const int MIN_TAX_NO = 1;

        /// <summary>
        /// PASS and nUPLOAD_PER_TIME are both 1, and nCANCEL_COMMAND and ERROR_RCODE_CANCEL are
        /// both 0, so these pairs compare equal.
        /// </summary>
        public const int PASS = 1;
        public const int nUPLOAD_PER_TIME = 1;
        public const int nCANCEL_COMMAND = 0;
        public const int ERROR_RCODE_CANCEL = 0;
        public const int ERROR_EMPTY_COMMAND_DATA = -1003;
        public const int ERROR_EMPTY_PACKET = -97;

        /// <summary>
        /// AMOUNT_DATA to PCREDIT2SALE_CODE run from 1 to 18 with no gaps, so the highest value,
        /// 18, is also the count. The last name ends in _CODE but continues the same run.
        /// </summary>
        public const int AMOUNT_DATA = 1;
        public const int CHANGE_DATA = 2;
        public const int CUST_COUNT = 3;
        public const int DISCOUNT_DATA = 4;
        public const int NEGATIVE_DATA = 5;
        public const int OVERRIDE_DATA = 6;
        public const int PREPACK_DATA = 7;
        public const int REPACK_DATA = 8;
        public const int RETURN_DATA = 9;
        public const int VOID_DATA = 10;
        public const int PCASH_DATA = 11;
        public const int PCHECK_DATA = 12;
        public const int PCREDIT_DATA = 13;
        public const int PCOUPON_DATA = 14;
        public const int PBONUS_DATA = 15;
        public const int PNOTE_DATA = 16;
        public const int PPIN_DATA = 17;
        public const int PCREDIT2SALE_CODE = 18;
    }

    internal static class KEY
    {
        /// <summary>
        /// BENCH to DIRECTION_CONTROL run from 1 to 9 without gaps, and 0 is not a key type.
        /// </summary>
        public static class KEY_TYPE
        {
            public const int BENCH = 1;
            public const int POLE = 2;
            public const int HANGIG = 3;
            public const int SELF = 4;
            public const int DOUBLE_KEYBOARD = 5;
            public const int CL5200_BENCH = 6;
            public const int Dual_BENCH = 7;
            public const int Kitchen_POLE = 8;
            public const int DIRECTION_CONTROL = 9;
        }

        /// <summary>
        /// These four values match KeyParam.SELF_METRIC_TYPE exactly. Only the KeyParam copy adds
        /// CODE_10_0 = 4.
        /// </summary>
        public static class SELF_METRIC_TYPE
        {
            public const int CODE_4x5_5 = 0;
            public const int CODE_5x5_0 = 1;
            public const int CODE_5x6_0 = 2;
            public const int CODE_6x7_0 = 3;
        }

        /// <summary>
        /// KEY_DESIGN 4 and KEY_PLUIMAGE 5 equal WorkHandler.STEP.DESIGN and
        /// WorkHandler.STEP.PRODUCT.
        /// </summary>
        public static class SEND_STEP
        {
            public const int KEY_DESIGN = 4;
            public const int KEY_PLUIMAGE = 5;
        }
    }

    /// <summary>
    /// LEN_START and LEN_SIZE are enum members, so arithmetic or indexing with them needs a cast,
    /// for example (int)KEYV2_CN_PACKET_DATA.LEN_START gives 11.
    /// </summary>
    internal enum KEYV2_CN_PACKET_DATA
    {
        LEN_START = 11,
        LEN_SIZE = 4,
    }

    internal enum KIND
    {
        ETHERNET = 1,
        SERIAL = 2,
    }

    internal static class KeyParam
    {
        /// <summary>
        /// CONFIG_KEY_CLASSIC is 3. The V2 codes sit at 3001, 3002 and 3004 to 3007, and 3003 is
        /// unused in this class.
        /// </summary>
        public const int CONFIG_KEY_CLASSIC = 3;
        public const int CONFIG_KEY_PLU_IMG_FILENAME_CLASSIC = 2;
        public const int CONFIG_KEY_V2_KEYPAD = 3002;
        public const int CONFIG_KEY_V2_CATEGORY = 3001;
        public const int CONFIG_KEY_V2_PAGE = 3004;
        public const int CONFIG_KEY_V2_CATEGORY_DELETE = 3005;
        public const int CONFIG_KEY_V2_PAGE_DELETE_BY_CATEGORY = 3006;
        public const int CONFIG_KEY_V2_CATEGORY_DELETE_ALL = 3007;
        /// <summary>
        /// KEY_METRIC_ALPHABET is 1, equal to KEY_METRIC_TYPE.ALPHABEMT and
        /// KEY_DEVICE_TYPE.ALPHABET. The two nested classes give identical values for 0 and 1.
        /// </summary>
        public const int KEY_METRIC_ALPHABET = 1;

        public static class KEY_METRIC_TYPE
        {
            public const int SMALL = 0;
            public const int ALPHABEMT = 1;
        }

        public static class KEY_DEVICE_TYPE
        {
            public const int SMALL = 0;
            public const int ALPHABET = 1;
        }

        public static class SELF_METRIC_TYPE
        {
            public const int CODE_4x5_5 = 0;
            public const int CODE_5x5_0 = 1;
            public const int CODE_5x6_0 = 2;
            public const int CODE_6x7_0 = 3;
            public const int CODE_10_0 = 4;
        }
    }

    internal static class LIB_CONSTANT
    {
        public const int KIND_ETH = 1;
        public const int KIND_COM = 2;
    }

    /// <summary>
    /// ERROR_INTERNAL is 0, so an unassigned PACKET reads as an internal error. NORESPONSE is the
    /// shared -84.
    /// </summary>
    internal enum PACKET
    {
        ERROR_INTERNAL = 0,
        COMPLETE = 1,
        NORESPONSE = -84,
    }

    /// <summary>
    /// The field numbers have gaps: 7, 21, 27 to 29 and 32 to 34 are missing, among others. The
    /// members cannot be walked as a range, and a value such as 7 cast to PLUField is an unnamed
    /// member for which Enum.IsDefined returns false.
    /// </summary>
    internal enum PLUField
    {
        DEPART = 1,
        PLUNO = 2,
        PREFIX = 3,
        PLUTYPE = 4,
        WEIGHTUNIT = 5,
        UNITPRICE = 6,
        TAXNO = 8,
        GROUPNO = 9,
        NAME1 = 10,
        ITEMCODE = 11,
        TARENO = 12,
        TARE = 13,
        PIECE = 14,
        QTSYMBOL = 15,
        SELLDATE = 16,
        SELLTIME = 17,
        PACKDATE = 18,
        PACKTIME = 19,
        PRODUCEDATE = 20,
        COOKDATE = 22,
        TARELIMIT = 23,
        PERTARE = 24,
        INGREDIENT = 25,
        SPECIALINFO = 26,
        NAME2 = 30,
        NAME3 = 31,
        TRACE = 35,
        PICTURE = 36,
        NAMEFONTSIZE1 = 39,
        NAMEFONTSIZE2 = 40,
        NAMEFONTSIZE3 = 41,
        NAMEFONTSIZE4 = 42,
        NAMEFONTSIZE5 = 43,
        NAMEFONTSIZE6 = 44,
        NAMEFONTSIZE7 = 45,
        NAMEFONTSIZE8 = 46,
        BARCODEEX = 49,
        BONUS = 50,
        TRACE_ITEM_FLAG = 51,
        ORIGIN = 55,
        LINKEDPLUCOUNET = 60,
        LINKEDPLUDEPT1 = 61,
        LINKEDPLUDEPT2 = 62,
        COUPLEPLUDEPT = 64,
        LINKEDPLUNO1 = 65,
        LINKEDPLUNO2 = 66,
        COUPLEPLUNO = 68,
        REFPLUNO = 69,
        NUTRIFACT = 70,
        REFPLUDEPT = 71,
        SELLBYDATEFLAG = 76,
        SELLBYTIMEFLAG = 77,
        PACKEDDATEFLAG = 78,
        PACKEDTIMEFLAG = 79,
        LABEL1 = 80,
        LABEL2 = 81,
        BARCODE1 = 85,
        BARCODE2 = 86,
        MSG = 90,
        SPECIALPRICE = 91,
        NAME4 = 92,
        NAME5 = 93,
        NAME6 = 94,
        NAME7 = 95,
        NAME8 = 96,
        DIRECTINGREDIENT_LEN = 98,
        DIRECTINGREDIENT = 99,
        FIXEDWEIGHT = 100,
        PICTUREFILE = 101,
        GTINTYPE = 121,
        GTIN = 122,
        NETWEIGHTDECIMAL = 123,
        UNITCONTAINED = 124,
        LOTNO = 125,
        SERIAL_NUMBER = 126,
    }

    /// <summary>
    /// Read 'R' and Write 'W' equal ScaleCommand.PLU_READ_INPUT and ScaleCommand.PLU_WRITE_INPUT.
    /// Result 'O' and Error 'E' equal EN.REV_CMD.OK and EN.REV_CMD.ERROR.
    /// </summary>
    internal static class PacketArCode
    {
        public const byte Read = (byte)'R';
        public const byte Write = (byte)'W';
        public const byte Result = (byte)'O';
        public const byte Error = (byte)'E';
    }

    /// <summary>
    /// These members are char constants widened to int, so writing one into a byte buffer needs a
    /// cast, for example (byte)RB110_ASCII.COLON. SPECIAL_CODE and ScaleSetup.Action4Scale work the
    /// same way.
    /// </summary>
    internal enum RB110_ASCII
    {
        C = 'C',
        COLON = ':',
        R = 'R',
        W = 'W',
    }

    internal enum RB110_ASCII_CONSTANT
    {
        ADDRESS = 0,
    }

    /// <summary>
    /// HEADER_FOR_CONTROL is 3 more than HEADER, and COMMON is 4 more.
    /// </summary>
    internal enum RB110_PACKET_SIZE
    {
        HEADER = 10,
        HEADER_FOR_CONTROL = 13,
        COMMON = 14,
    }

    internal enum RespMainInfo
    {
        MAIN_EXIST = 0x82,
        SUBSERVICE_NONSUPPORT = 0x95,
    }

    /// <summary>
    /// RespMainInfo uses positive hex values and RespSubInfo uses negative ones, so the two sets
    /// never share a number.
    /// </summary>
    internal enum RespSubInfo
    {
        MAIN_NOT_MOUNTED = -1004,
        SUBSERVICE_SUPPORT_NONE = -1007,
    }

    internal static class Response
    {
        public const int RETURN_SUCCESS = 1;
        public const int RETURN_NAK = 0;
        /// <summary>
        /// RETURN_SUCCESS_NEXT is -101, the same number as Defines.CommState.RETRY_ACK, so a
        /// negative value here does not by itself mean failure.
        /// </summary>
        public const int RETURN_SUCCESS_NEXT = -101;
        public const int INVALID_PARAM = -1003;
        public const int NAK_STX = -97;
        public const int NUTRI_EX_ERR_OVER = -96;
        public const int NUTRI_EX_ERR_FULLDOWN = -99;
        public const int NUTRI_EX_ERR_NOMEMORY = -88;
    }

    /// <summary>
    /// The values 1, 2 and 4 are single distinct bits. The enum has no Flags attribute, so ToString
    /// on a combined value such as CHECK_SUCCESS | IGNORE (5) prints "5" rather than member names.
    /// </summary>
    internal enum ResultOfRecvPacket
    {
        CHECK_SUCCESS = 1,
        CHECK_FAIL = 2,
        IGNORE = 4,
    }

    /// <summary>
    /// SEND_FAIL is 0, so a result that was never assigned reads as a failed send.
    /// </summary>
    internal enum ResultOfSendPacket
    {
        SEND_FAIL = 0,
        SEND_SUCCESS = 1,
    }

    internal static class SCALE
    {
        public static class MODEL
        {
            /// <summary>
            /// Each model constant equals the number in its own name, for example CL5200 is 5200.
            /// </summary>
            public const int CL5000 = 5000;
            public const int CL5200 = 5200;
            public const int CL5500 = 5500;
            public const int CL7200 = 7200;
        }
    }

    /// <summary>
    /// SCALE_PACKET combines one success (1), a receive state (8), a zero failure and negative
    /// failures. The negative ones match codes such as -97 and -1003 used by the int classes.
    /// </summary>
    internal enum SCALE_PACKET
    {
        RESULT_SUCCESS = 1,
        RESULT_NORECV = 8,
        RESULT_FAIL_ERROR = 0,
        RESULT_FAIL_NODATA = -101,
        RESULT_FAIL_WORK_NODATA = -99,
        RESULT_FAIL_WORK_KEYDATA_OVER = -89,
        RESULT_FAIL_PARAM10 = -1003,
        RESULT_FAIL_SEND_PACKET_ERROR = -97,
    }

    /// <summary>
    /// Only 3 and 5 are named. Any other number cast to SCE_NATION is an unnamed value.
    /// </summary>
    internal enum SCE_NATION
    {
        EU = 3,
        RU = 5,
    }

    internal enum SEND_SECTION
    {
        LABEL_HEADER = 1,
        LABEL_DATA = 2,
        BITMAP_INFO_FIRST = 3,
        BITMAP_INFO_SECOND = 4,
        PRINT = 5,
    }

    /// <summary>
    /// LF sits alongside the char members, and all of them are int-typed enum members. Every one
    /// needs (byte) before it goes into a byte buffer.
    /// </summary>
    internal enum SPECIAL_CODE
    {
        LF = 0x0A,
        COMMA = ',',
        DOT = '.',
        COLON = ':',
        EQUAL = '=',
        C = 'C',
        D = 'D',
        E = 'E',
        F = 'F',
        L = 'L',
        N = 'N',
        R = 'R',
        W = 'W',
    }

    /// <summary>
    /// STATUS runs from 1 to 5 and has no zero member, so its default is unnamed.
    /// </summary>
    internal enum STATUS
    {
        NORMAL = 1,
        RCV_COMMAND_DATA = 2,
        BUSY_OTHERS = 3,
        CONDITION_OTHER_1 = 4,
        CONDITION_OTHER_2 = 5,
    }

    /// <summary>
    /// RESULT_PACKET_OK and COMM_END are both 1, and RESULT_PACKET_FAIL and COMM_STOP are both 0,
    /// so a packet result and a communication state compare equal.
    /// </summary>
    internal static class ScaleComm
    {
        public const int RESULT_PACKET_OK = 1;
        public const int RESULT_PACKET_FAIL = 0;
        public const int RESULT_DIRECT_SEND_NO_ACK = 6;
        public const int RESULT_SEND_DEPARTNO_ERROR = -1003;
        public const int COMM_END = 1;
        public const int COMM_UPLOADALL_STEP1 = -101;
        public const int COMM_STOP = 0;
        public const int COMM_UPLOADONE_NOECIST = -98;
        public const int COMM_DELETEALL_NOT_PROCESS = -86;
    }

    /// <summary>
    /// PLU_READ_INPUT and SERVER_INQUIRY are both 'R', so a byte check on 'R' cannot tell them
    /// apart. SERVER_ENQ '^' equals IRecordNetwork.CHAR_CARET.
    /// </summary>
    internal static class ScaleCommand
    {
        public const byte PLU_READ_INPUT = (byte)'R';
        public const byte PLU_WRITE_INPUT = (byte)'W';
        public const byte SERVER_ACK = (byte)'C';
        public const byte SERVER_ENQ = (byte)'^';
        public const byte SERVER_INQUIRY = (byte)'R';
    }

    internal static class ScaleManager
    {
        public enum SCALE_RESPONSE
        {
            OK = 1,
            ERROR = 0,
            ERR_OCCURRED_COMM1 = -97,
            INVALID_PARAMETER = -1003,
        }

        public const int WORK_TYPE_DOWNLOAD = 1000;
        public const int WORK_TYPE_UPLOAD = 2000;
        public const int WORK_TYPE_UPLOAD_ONE = 2001;
        public const int WORK_TYPE_UPLOAD_NEXT = 2002;
        public const int WORK_TYPE_DELETE = 5000;
        public const int WORK_TYPE_DELETE_ALL = 5001;
    }

    /// <summary>
    /// InputLength 0x96 (150) equals Defines.WriteError.INGREDIENT_DATA, and InputFormat 0x97
    /// equals ConstDefine.EC97_FAIL. These positive codes differ from the negative -97.
    /// </summary>
    internal static class ScaleResultCode
    {
        public const int Success = 1;
        public const int Fail = 0;
        public const int InputRange = -1003;
        public const int InputLength = 0x96;
        public const int InputFormat = 0x97;
        public const int ReadWrite = 0x84;
        public const int Reserved = 0x95;
    }

    internal static class ScaleSetup
    {
        /// <summary>
        /// ACK is 'O', which matches PacketArCode.Result, and RS is 'R', which matches
        /// PacketArCode.Read. These are int enum members, unlike the byte constants.
        /// </summary>
        public enum Action4Scale
        {
            ACK = 'O',
            ENQ = 'Q',
            RX = 'W',
            RS = 'R',
            X = 'X',
            D = 'D',
            C = 'C',
        }

        public enum Control
        {
            tNull = 0x00,
            tRN = 0x0A,
        }

        public enum Limit
        {
            INGREDIENTS_NO_MIN = 1,
        }

        /// <summary>
        /// BASIC_BUFFER_SIZE and MAX_DOWNLOAD_LEN share 4096, the same value as
        /// ConstDefine.BUFFER_SIZE_4096. ToString on 4096 returns one of the two names, with no
        /// guarantee which.
        /// </summary>
        public enum Memory
        {
            BCC_START = 0,
            BASIC_BUFFER_SIZE = 4096,
            MAX_DOWNLOAD_LEN = 4096,
        }

        public enum ProcKind
        {
            Ethernet = 1,
            Serial = 2,
        }

        public enum WorkType
        {
            Download = 1000,
            Upload = 2000,
            UploadOne = 2001,
            UploadAll = 2002,
            DeleteOne = 5000,
            DeleteAll = 5001,
        }
    }

    /// <summary>
    /// Locked 0x86 equals ConstDefine.EC86_NOT_FOUND_NO and Defines.SystemError.DATA_ALREADY_EXIST.
    /// NoData 0x98 equals EN.REV_CMD.ERROR_EOR.
    /// </summary>
    internal static class SendArCode
    {
        public const int Locked = 0x86;
        public const int NoData = 0x98;
        public const int Reserved = 0x99;
    }

    internal enum Session
    {
        ETHERNET = 1,
        SERIAL = 2,
    }

    /// <summary>
    /// TYPE starts at 1000, the same number as the download work code. Because it is a separate
    /// enum type, a TYPE value cannot be mixed with those codes without a cast.
    /// </summary>
    internal enum TYPE
    {
        NORMALMODE = 1000,
        SMARTHACCPMODULEMODE = 1001,
        SMARTHACCPMAINMODULEMODE = 1002,
        DEFORMATIONMODULEMODE = 1003,
    }

    internal static class Word_Radix
    {
        /// <summary>
        /// Sixteen is the base that Convert.ToInt32(string, int) and Convert.ToString(int, int)
        /// accept for hexadecimal text.
        /// </summary>
        public const int Hexa = 16;
    }

    internal static class Work
    {
        public static class Type
        {
            public const int CLERK_DOWNLOAD = 1000;
            public const int CLERK_UPLOAD = 2000;
            public const int CLERK_UPLOAD_ONE = 2001;
            public const int CLERK_UPLOAD_ALL = 2002;
            public const int CLERK_DELETE = 5000;
            public const int CLERK_DELETE_ALL = 5001;
        }
    }

    internal static class WorkHandler
    {
        public enum KEY_TYPE_SIZE
        {
            lenKeyType4 = 4,
            lenKeyType6 = 6,
        }

        /// <summary>
        /// KEY to PRODUCT run from 1 to 5 in steps of one, and 0 is not a step.
        /// </summary>
        public static class STEP
        {
            public const int KEY = 1;
            public const int PLU = 2;
            public const int CLERK = 3;
            public const int DESIGN = 4;
            public const int PRODUCT = 5;
        }
    }

    internal static class WorkKind
    {
        public const int UPLOAD_DOWNLOAD_FILE = 1000;
        public const int UPLOAD_FILE = 2000;
        public const int UPLOAD_FILE_ONE = 2001;
        public const int UPLOAD_FILE_ALL = 2002;
        public const int DELETE_FILE_ONE = 5000;
        public const int DELETE_FILE_ALL = 5001;
    }

    internal static class WorkParam
    {
        public const int KEY_MAX_CATEGORY = 100;
    }

    /// <summary>
    /// Only 2000 and 2001 are named here. The other work codes cast to WorkTypeInfo give unnamed
    /// values.
    /// </summary>
    internal enum WorkTypeInfo
    {
        VERSION_UPLOAD = 2000,
        VERSION_UPLOAD_ONE = 2001,
    }

    internal static class WorkingTask
    {
        public const int TASKID_DOWNLOAD = 1000;
        public const int TASKID_UPLOAD = 2000;
        public const int TASKID_UPLOADONE = 2001;
        public const int TASKID_UPLOADALL = 2002;
        public const int TASKID_DELETEONE = 5000;
        public const int TASKID_DELETEALL = 5001;
    }

    /// <summary>
    /// FAIL is 0, so an unassigned WriteResult reads as a failure. The negative members reuse -97,
    /// -84 and -1003 from elsewhere.
    /// </summary>
    internal enum WriteResult
    {
        SUCCESS = 1,
        FAIL = 0,
        ERROR = -97,
        STORE_RECV_FAIL = -84,
        STORE_ERROR_REGISTERNO_NOT_DEFINE = -1003,
    }

    internal static class ZaldetorDefine
    {
        public const int SOCK_TYPE_ETHER = 1;
        public const int SOCK_TYPE_COMM = 2;
        public const int RESULT_OK = 1;
        public const int RESULT_ERROR_NULL_DATA = -1003;
        public const int STATE_OK = 1;
        /// <summary>
        /// The TCP_STATE_ values reuse the six work codes 1000 to 5001. They compare equal to
        /// CommService and WorkingTask members even though their names describe states.
        /// </summary>
        public const int TCP_STATE_RECV_ALL_DATA = 1000;
        public const int TCP_STATE_SEND_ALL_DATA_MULTIPLE = 2000;
        public const int TCP_STATE_SEND_ONE_DATA_MULTIPLE = 2001;
        public const int TCP_STATE_SEND_NEXT_ONE_DATA_MULTIPLE = 2002;
        public const int TCP_STATE_DEL_ONE_DATA = 5000;
        public const int TCP_STATE_DEL_ALL_DATA = 5001;
        /// <summary>
        /// DATA_SUB_NO_PLU to DATA_SUB_NO_DISCOUNT_TARGET_BILL run from 0 to 9 with no gaps, so
        /// they index a ten-element array directly.
        /// </summary>
        public const int DATA_SUB_NO_PLU = 0;
        public const int DATA_SUB_NO_DEPT = 1;
        public const int DATA_SUB_NO_DISCOUNT_000 = 2;
        public const int DATA_SUB_NO_DISCOUNT_001 = 3;
        public const int DATA_SUB_NO_DISCOUNT_002 = 4;
        public const int DATA_SUB_NO_DISCOUNT_TABLE = 5;
        public const int DATA_SUB_NO_DISCOUNT_TABLE_SORT = 6;
        public const int DATA_SUB_NO_DISCOUNT_TABLE_END = 7;
        public const int DATA_SUB_NO_DISCOUNT_TARGET_ARTICLE = 8;
        public const int DATA_SUB_NO_DISCOUNT_TARGET_BILL = 9;
    }
}
