// Per-file spellings of connection kinds, work types, result and comm-state codes and frame values used by the
// 5010 (Cl5kJr) packet builders and parsers. All 5010 frames are: cmd(2) id(4) ','(1) len(2) ':'(1) body ':'(1)
// sum(1) CR(1), so header 10, trailer 3, error code at offset 14 when len is 5. States follow GaltaVia's STATE: 1 good
// reply, -101 ask for the next entry, -99 end of the list (number 0), -95 scale code 0x95 or number 0xFFFF,
// -89 scale code 0x99, -97 nothing received, -84 reply without an error code, -254 checksum; results: 1 frame
// complete, 8 not complete yet, 0 receive state dropped, -1003 wrong parameter.
namespace Cl5kJr
{
    /// <summary>Plu.cs: frame control characters.</summary>
    internal enum CLConstant
    {
        CS_NULL = 0x00,
        CS_LF = 0x0A,
        CS_CR = 0x0D,
    }

    /// <summary>Plu.cs: work types.</summary>
    internal static class CLProtocol
    {
        public const int PLU_DOWNLOAD = 1000;
        public const int PLU_UPLOAD = 2000;
        public const int PLU_UPLOAD_ONE = 2001;
        public const int PLU_UPLOAD_ALL = 2002;
        public const int PLU_DELETE_ONE = 5000;
        public const int PLU_DELETE_ALL = 5001;
    }

    /// <summary>Clerk.cs: connection kind, work types, frame bytes, offsets, results and states of the clerk frames.</summary>
    internal static class K200K3xx
    {
        public const int PACKET_SIZE = 4096;
        public const int OFFSET_COMMAND = 7;        // length word; 5 marks an error reply
        public const int OFFSET_DATA = 10;          // comment in Clerk.cs
        public const int OFFSET_ERROR = 14;
        public const int POSITION_SIZE = 3;         // trailer ':' sum CR, comment in Clerk.cs

        /// <summary>Connection kind.</summary>
        internal enum Line
        {
            ETHERNET = 1,
            SERIAL = 2,
        }

        /// <summary>Work types.</summary>
        internal enum CmdType
        {
            DWL_CL = 1000,
            UPL_CL_SEQ = 2002,
            ERASE_CL = 5000,
        }

        /// <summary>States, used negated where Clerk.cs writes a minus (comments there give -89, -95, -254).</summary>
        internal enum CommState
        {
            PACKET = 1,             // good record; upload all maps it to -ENDOFDATA
            ENDOFRCV = 1,           // good reply
            ENDOFDATA = 101,        // -101: ask for the next clerk
            ACK_50 = 99,            // -99: clerk number 0, end of the list
            RCV_CLEAR = 97,         // -97: nothing received
            DATA_NO = 89,
            DATA_TYPE = 95,
            CHECKSUM = 254,
        }

        /// <summary>Results.</summary>
        internal enum ERROR
        {
            NONE = 1,               // frame complete
            SIZE_NEGATIVE = 8,      // frame not complete yet
            SIZE_ZERO = 0,          // receive state dropped
            WRONG_INDEX = -1003,
        }

        /// <summary>Error-reply recognition: length word 5, otherwise -BCR.</summary>
        internal enum ACK
        {
            EXTENDED = 5,
            BCR = 84,
        }

        /// <summary>Scale error bytes.</summary>
        internal enum ECHO
        {
            DATA_TYPE = 0x99,
            COMMAND = 0x95,
        }

        /// <summary>First frame byte.</summary>
        internal enum COMMAND_IDX
        {
            WRITE = 'W',
            READ = 'R',
            NONE = 'N',
        }

        /// <summary>Second frame byte (picked: no other 5010 type uses 'E').</summary>
        internal enum COMMAND_ACTION
        {
            CL = 'E',
        }

        /// <summary>Frame end.</summary>
        internal enum COMMAND_EXTENSION
        {
            DELIMITER_PACKET = 0x0D,
        }

        /// <summary>Separators (comments in Clerk.cs).</summary>
        internal enum DELIMITER
        {
            RQST = ',',
            RESULT = ':',
        }
    }

    /// <summary>Group.cs: connection kind.</summary>
    internal enum Connect_Kind
    {
        ENET_CLIENT = 1,
        SERIAL_PORT = 2,
    }

    /// <summary>Group.cs and Key.cs: work types (Group's UPLOAD is the upload-all step).</summary>
    internal enum WORK_TYPE
    {
        DOWNLOAD = 1000,
        UPLOAD = 2002,
        DELETE = 5000,
        DATA_DOWNLOAD = 1000,
        DATA_UPLOAD = 2000,
        DATA_UPLOAD_ERR = 2001,
        DATA_UPLOAD_TEST = 2002,
    }

    /// <summary>Group.cs: results and states.</summary>
    internal enum ERR_CODE
    {
        SUCCESS = 1,
        WAIT_DATA = 8,
        GENERAL_ERROR = 0,
        EMPTY_PACKET = -99,
        INVALID_GROUPNUMBER = -95,      // scale code 0x95, number 0xFFFF
        NORECORD_SPACE = -89,           // scale code 0x99
        ERR_MSGID = -84,
        PACKET_ERROR = -254,
        WEIGHING_NUMBER_EXTEND = 0xFFFF,
    }

    /// <summary>Group.cs: first byte of a good reply, and the good-reply states.</summary>
    internal static class MG5201_Packet_Ack
    {
        public const int ACK = 'G';
        public const int GROUP_DOWNLOAD = 1;
        public const int GROUP_UPLOAD = 1;
    }

    /// <summary>Group.cs: group command byte ('Q', comments in Group.cs) and the read-done state.</summary>
    internal static class MG5201_Packet_CommandNo
    {
        public const int SEND1_GROUP_DOWNLOAD = 'Q';
        public const int SEND2_READ_CONFIRM = 'Q';
        public const int E101_READ_GROUP = 'Q';
        public const int E101_READ_CONFIRM_WEIGHT = 1;      // good record; upload all maps it to -101
    }

    /// <summary>Group.cs: frame end, error-reply byte and scale error bytes.</summary>
    internal static class MG5201_Packet_Command_StndMessage_ID
    {
        public const int END = 0x0D;
        public const int NAK = 'N';
        public const int ERR_CAPACITY_OVER = 0x99;
        public const int INVALID_GROUPNUNMBER = 0x95;
    }

    /// <summary>Group.cs: first byte covered by the checksum.</summary>
    internal static class MG5201_Packet_Command_StndMessage_Position
    {
        public const int DATA_START_POS = 2;
    }

    /// <summary>Group.cs: body lengths (number 4 + name 32; number only).</summary>
    internal static class MG5201_Packet_Data_Size
    {
        public const int GROUP_DOWNLOAD = 36;
        public const int GROUP_UPLOAD = 4;
        public const int GROUP_DELETE = 4;
    }

    /// <summary>Group.cs: state when nothing was received.</summary>
    internal enum MG5201_Packet_Error
    {
        NAK = -97,
    }

    /// <summary>Group.cs: first frame byte of a write and a read request.</summary>
    internal static class MG5201_Packet_Send
    {
        public const int WRQ = 'W';
        public const int RRQ = 'R';
    }

    /// <summary>Group.cs: work buffer size and header bytes needed before the length is read.</summary>
    internal static class MG5201_Packet_Size
    {
        public const int MAXSIZE_OF_PACKET = 4096;
        public const int MIN_VALID_LENGTH = 10;
    }

    /// <summary>Group.cs: group number 0 from the scale, end of the list.</summary>
    internal enum MGS_CONFIG
    {
        APPENTRY_NUMBER_ERR = 0,
    }

    /// <summary>Key.cs: results.</summary>
    internal enum RES
    {
        DONE = 1,
        NOT = 0,
    }

    /// <summary>LabelCaption.cs: length word of an error reply.</summary>
    internal static class Format
    {
        public const int ACKNAK_SIZE = 5;
    }

    /// <summary>Nutrition.cs: results and states (comments in Nutrition.cs give -99, -95, -254).</summary>
    internal static class GaltaViaResult
    {
        public const int Success = 1;
        public const int UploadEnd = -99;
        public const int UploadNoExist = -95;
        public const int Invalid = -254;
    }

    /// <summary>Origin.cs: scale error bytes (0x99 maps to -89 in Origin.cs).</summary>
    internal enum Cl5000JrError
    {
        ERR_OUT_OF_RANGE = 0x99,
        ERR_INDEX_NOT_FOUND = 0x95,
    }

    /// <summary>Origin.cs: work types.</summary>
    internal enum EControlTypeCl5kJr
    {
        eDownload = 1000,
        eUpload = 2000,
        eUploadOne = 2001,
        eUploadAll = 2002,
        eDeleteOne = 5000,
    }

    /// <summary>Origin.cs: work buffer size.</summary>
    internal enum ZaldetorBufferSize
    {
        BUFFER_SIZE_4096 = 4096,
    }

    /// <summary>Origin.cs: states.</summary>
    internal enum ZaldetorCommResult
    {
        ACK = 1,
        NAK_END_DATA = -95,
        RECV_ERR = -84,
        PACKET_ERR = -254,
    }

    /// <summary>Origin.cs: connection kind.</summary>
    internal enum ZaldetorConnKind
    {
        Ethernet = 1,
        Serial = 2,
    }

    /// <summary>Origin.cs: offsets of the length word and of the error byte.</summary>
    internal enum ZaldetorPacketPosition
    {
        POSITION_LENGTH = 7,
        POSITION_ERROR = 14,
    }

    /// <summary>Origin.cs: results.</summary>
    internal enum ZaldetorResult
    {
        OK = 1,
        ERR_NACK = 8,
        ERR_NODATA = -1003,
    }

    /// <summary>Origin.cs: name width and length word of an error reply.</summary>
    internal enum ZaldetorStringLength
    {
        LEN_32 = 32,
        LEN_ERROR = 5,
    }

    /// <summary>SaleMsg.cs: connection kind.</summary>
    internal enum KindOfConnect
    {
        Ethernet = 1,
        Serial = 2,
    }

    /// <summary>SaleMsg.cs: work types.</summary>
    internal static class Commands
    {
        public const int DOWNLOAD = 1000;
        public const int UPLOAD_INITIAL = 2000;
        public const int UPLOAD_ONE = 2001;
        public const int UPLOAD_ALL = 2002;
        public const int DELETE_ONE = 5000;
    }

    /// <summary>SaleMsg.cs: results and states.</summary>
    internal static class ResultOfProtocol
    {
        public const int SUCCESS = 1;
        public const int EXPECTING_MORE = 8;
        public const int SITUATION_NOT_DEFINE = 0;
        public const int SALE_INDEX_INVALID = -1003;
        public const int COMM_NOT_CONNECTED = -97;
        public const int INTERPRETING_PACKET_RECVED_IS_INVALID = -84;
        public const int COMM_PLU_BUSY = -89;
        public const int COMM_PARAMETER_ERROR = -95;
        public const int CHKSUM_ERROR = -254;
    }

    /// <summary>ScrollMsg.cs: connection kind.</summary>
    internal enum CommunicationKind
    {
        Ethernet = 1,
        Serial = 2,
    }

    /// <summary>ScrollMsg.cs: results of the receive check (its own comment gives 0x08 for not complete yet).</summary>
    internal enum ReadPacket
    {
        SuccessRead = 1,
        RmoveBuffer___StartNewPacket = 0,
    }

    /// <summary>Symbol.cs: work types (eNO_* are the upload work types its receive check groups).</summary>
    internal enum Command
    {
        eSO_RD_DOWNLOAD = 1000,
        eNO_UPLOAD = 2000,
        eNO_DOWNLOAD = 2001,
        eNO_UPLOAD_ALL = 2002,
        eSO_WR_DELETE_ONE = 5000,
    }

    /// <summary>Symbol.cs: results and states.</summary>
    internal static class ResultValue
    {
        public const int P_Ready = 1;
        public const int S_StandBy = 1;
        public const int P_Ing = 8;
        public const int F_Packet = 0;
        public const int F_InvalidSendData = -1003;
        public const int R_Empty = -99;
        public const int R_NotExist = -95;
        public const int R_CommErrorRcv = -97;
        public const int R_NG = -84;
        public const int R_BcCode = -254;
    }

    /// <summary>Tax.cs: results.</summary>
    internal enum ACK_NACK
    {
        STX_ERROR = 8,              // frame not complete yet
        WRONG_PARAM = -1003,
    }

    /// <summary>Tax.cs: work buffer size and body lengths ("Data Length (10)", "(04)" in Tax.cs).</summary>
    internal static class Size
    {
        public const int PACKET_MAX = 4096;
        public const int DATA_LENGTH = 4;
        public const int TAX_DATA = 6;
    }

    /// <summary>Tax.cs: work types.</summary>
    internal enum TAX_CMD
    {
        DOWLOAD_NO_TAX = 1000,
        UPLOAD_ALL = 2002,
        DELETE_ONE_TAX = 5000,
    }

    /// <summary>VersionInfo.cs: connection kind.</summary>
    internal enum DEVICE_KIND
    {
        TCPIP_Client = 1,
        Serial = 2,
    }

    /// <summary>VersionInfo.cs: work type of the version query (ScaleConfig sends it with 2000; +1 and +2 also accepted).</summary>
    internal enum WORKTYPE
    {
        USB_TYPE2 = 2000,
    }

    /// <summary>VersionInfo.cs: states.</summary>
    internal enum CommandState
    {
        OFF_SUCCESS = 1,
        OFF_FAILURE = -254,
        OFF_SIZE_ERROR = -97,
        OFF_WAIT = -254,                // scale code 254
        COM_INVALID_RESPONSE = -84,
        PS_KEYLOCK = -89,               // scale code 153
        COM_BUFFER_OVERFLOW = -95,      // scale code 149
    }

    /// <summary>VersionInfo.cs: model numbers (GaltaVia GaltaVia.Model codes where one exists; CL_5KJ is what a 5010 reports at offset 11).</summary>
    internal enum SCALE_MODEL
    {
        CL3K = 3000,
        CBK_3500 = 3500,
        CL5K = 5000,
        CL_5KJ = 5010,
        CL5KA = 5200,
        CL5KA2 = 5210,
        CL5KE = 5500,
        CL7KE = 7200,
        CL5KJ = 5001,
        CBK_2KA = 2000,
        CBK_2KB = 2001,
    }

    /// <summary>Barcode: field widths of the barcode frame (body: number 4, type 1, format 18; a full reply is the 36 bytes its receive check caps at).</summary>
    internal static class ConstBarcode
    {
        public const int SIZE_OF_UInt32 = 4;
        public const int SIZE_OF_CHAR = 1;
        public const int SIZE_OF_BYTE = 1;
        public const int MAX_LEN_OF_FORMAT = 18;
    }
}
