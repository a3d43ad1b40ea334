// Connection kinds, work types, result codes and protocol characters that Cl5k files write as Zaldetor.X.
namespace Zaldetor
{
    internal static class ConnectKind
    {
        public const int Tcp = 1;
        public const int Serial = 2;
        public const int KIND_ETHERNET = 1;
        public const int KIND_SERIAL = 2;
    }

    internal static class INFO
    {
        public const int CONNET_KIND_ETH = 1;
        public const int CONNET_KIND_COM = 2;
    }

    internal static class UserDefine
    {
        public static class ConnectDevice
        {
            public const int ETHERNET = 1;
            public const int SERIAL = 2;
        }
    }

    internal static class Def
    {
        public const int TCPIP = 1;
        public const int RS232 = 2;
        public const int MEMORY_DOWN = 1000;
        public const int MEMORY_UP = 2000;
        public const int MEMORY_UP_ONE = 2001;
        public const int MEMORY_UP_ALL = 2002;
        public const int MEMORY_DELETE_ONE = 5000;
        public const int MEMORY_DELETE_ALL = 5001;
        public const int SUCCESS = 1;
        public const int FAIL = 0;
        public const int ERR_INVALID_PARAM = -1003;
        public const int CMS_OK = 1;
        public const int CMS_FAIL_COMM = -84;
        public const int CMS_ERR_SEAL = -97;
        public const int CMS_FAIL_PRND_MEM = -89;
        public const int CS_CMD_CANT_FOR_SERRING = 0x97;
        public const int CS_CANT_DELETE_FOR_PRND = 0x86;
        public const byte CMD_DOWN = (byte)'W';
        public const byte CMD_EOT = 0x0A;
        public const byte RES_ERROR = (byte)'E';
        public const int CHAR_TO_BASE_H = 16;
    }
}

// Spellings of the 5010 (Cl5kJr) files written as Zaldetor.X, or bare in files that import Zaldetor and share no narrower namespace.
namespace Zaldetor
{
    /// <summary>Cl5kJr Plu.cs (bare) and report.cs (Zaldetor.Define): binary PLU frame sizes, result and state codes.</summary>
    internal static class Define
    {
        public const int COMM_PACKET_SIZE = 4096;                   // comment in report.cs

        // connection kind
        public const int CS_CONNECT_ETHERNET = 1;
        public const int CS_CONNECT_SERIAL = 2;

        // nResult and nCommState codes
        public const int CL_ERR_NONE = 1;                           // frame complete / good reply
        public const int CL_ERR_SEND_FAIL = 0;
        public const int CL_ERR_SERIAL_RECIEVE_NONE = 0;            // receive state dropped
        public const int CL_ERR_SEND_AGAIN = 6;                     // more direct-ingredient frames to send
        public const int CL_ERR_READ_AGAIN = 7;                     // more direct-ingredient frames to read
        public const int CL_ERR_SERIAL_RECIEVE_AGAIN = 8;           // frame not complete yet
        public const int CL_ERR_PLU_INVALID_PLU = -1003;            // wrong parameter
        public const int CL_ERR_SCALE_EMPTY_DATA = -99;             // PLU 0: end of the list
        public const int CL_ERR_SERIAL_NO = -89;                    // scale code 0x99
        public const int CL_ERR_SCALE_DB_FULL = -95;                // scale code 0x95, PLU 0xFFFF

        // scale error bytes at offset 14 of an error reply
        public const int CS_ERR_SERIAL_NO = 0x99;
        public const int CS_ERR_SCALE_FULL = 0x95;
        public const uint CS_EMPTY_PLU = 0;

        // direct-ingredient steps and chunk sizes (450 first, then 600 as the literals in Plu.cs)
        public const int CS_FIRST_SEND = 1;
        public const int CS_SECOND_SEND = 2;
        public const int CS_THIRD_SEND = 3;
        public const int CS_MAX_DIRECT_IN_PACKET_450_SIZE = 450;
        public const int CS_MAX_DIRECT_IN_PACKET_600_SIZE = 600;

        // firmware and data versions
        public const int CS_VERSION_21 = 21;
        public const int CS_VERSION_8 = 8;
        public const int CS__UWP206 = 206;                          // logistics data version (GaltaVia VERSION.CL5K_DATA_206)

        // frame characters
        public const char C_COLON = ':';
        public const char C_COMMA = ',';

        // frame: cmd(2) no(4) ','(1) len(2) ':'(1) body ':'(1) sum(1) CR(1); body of 147 (basic) / 344 (logistics)
        public const int CS_SIZE_COMMAND = 1;
        public const int CS_SIZE_MESSAGE_CODE = 4;
        public const int CS_SIZE_COMMAND_NO = 4;
        public const int CS_SIZE_COLON = 1;
        public const int CS_SIZE_PACKET_LENGTH = 2;
        public const int CS_SIZE_RESERVED = 1;                      // closing ':'
        public const int CS_SIZE_CHECKSUM = 1;
        public const int CS_SIZE_ETX = 1;                           // CR
        public const int CS_SIZE_NULL = 1;
        public const int CS_SIZE_NO = 14;                           // offset of the first field of an upload reply (10 + 4-byte number)
        public const int CS_SIZE_PLUNO = 4;
        public const int CS_SIZE_DEPART_CODE = 2;
        public const int CS_SIZE_PLU_CODE = 4;
        public const int CS_SIZE_SELNUM = 1;
        public const int CS_SIZE_NAME_PLU = 40;
        public const int CS_SIZE_NAME_LABELID = 5;
        public const int CS_SIZE_GROUP_CODE = 2;
        public const int CS_SIZE_LABEL_CODE = 2;
        public const int CS_SIZE_COUNTRY_CODE = 2;
        public const int CS_SIZE_UNIT = 1;
        public const int CS_SIZE_FIXED_WEIGHT = 4;
        public const int CS_SIZE_ITEMCODE_PLU = 4;
        public const int CS_SIZE_PIECES_PLU = 2;
        public const int CS_SIZE_QUAT_SYMBOL = 1;
        public const int CS_SIZE_UNIT_PRICE_UNIT = 1;
        public const int CS_SIZE_UNIT_PRICE = 4;
        public const int CS_SIZE_NUM = 1;
        public const int CS_SIZE_PAR_COUNT = 1;
        public const int CS_SIZE_TARE_PERCASE = 2;
        public const int CS_SIZE_SPECIAL_PRICE = 4;
        public const int CS_SIZE_TARE = 4;
        public const int CS_SIZE_BARCODE_CODE = 2;
        public const int CS_SIZE_PRODUCED_PLU = 2;
        public const int CS_SIZE_PACKED_PACKED = 2;
        public const int CS_SIZE_TIME = 1;
        public const int CS_SIZE_SELL = 4;
        public const int CS_SIZE_INGREDIENT = 2;
        public const int CS_SIZE_TRACEABILITY = 2;
        public const int CS_SIZE_NUTRIFACT = 2;
        public const int CS_SIZE_GTIN_CODE = 18;                    // picked: Cl5k Plu.cs caps GTIN at 18
        public const int CS_SIZE_NAME_KOREA_PLU = 20;               // picked: Cl5k Plu.cs caps LOT and serial number at 20
        public const int CS_SIZE_RESERVED_PLU = 129;                // rest of the 344-byte logistics body
    }

    /// <summary>Cl5kJr LabelCaption.cs (bare and Zaldetor.GlobalDef): caption frame values, result and state codes.</summary>
    internal static class GlobalDef
    {
        public const int PORT_ETHERNET = 1;
        public const int PORT_SERIAL = 2;
        public const int WT_DOWNLOAD_CAPTION = 1000;
        public const int WT_UPLOAD_ALL_CAPTION = 2002;
        public const int WT_DELETE_ONE_CAPTION = 5000;
        public const int MAX_PACKET_SIZE = 4096;
        public const int DEVICE_PC = 0;                             // source id field, zero as in the other 5010 builders
        public const byte NULL_CHAR = 0x00;
        public const byte CR_CHAR = 0x0D;
        public const int PACKET_LENGTH_OFFSET = 7;
        public const int PACKET_NO_OFFSET = 10;
        public const int PACKET_FORMAT_NOT_RECEIVED = 10;           // header bytes needed before the length is read
        public const int PACKET_FORMAT_EXCEPT_LENGTH_SIZE = 10;     // header size
        public const int PACKET_FORMAT_SIZE = 36;                   // upload reply cap, as the literal 36 in the other 5010 parsers
        public const int SUCCESS = 1;
        public const int FAIL = 0;
        public const int RECV_ENOUGH = 1;
        public const int INVALID_PLU_NUMBER = -1003;
        public const int COMMUNICATION_SUCCEED = 1;
        public const int MULTI_COMMUNICATION_PROGRESS = -101;
        public const int NO_MORE_DATA = -99;
        public const int COMMUNICATION_FAIL = -97;
        public const int SEND_FAIL = -84;
        public const int ALREADY_STARTED = -89;                     // scale code 0x99
        public const int MEMORY_FULL = -95;                         // scale code 0x95, number 0xFFFF
        public const int PACKET_CRC_ERROR = -254;
        public const int NAK_MODIFIED_ABORT = 0x99;
        public const int NAK_MEMORYFULL = 0x95;
        public const int NAK_PACKET_CRC_ERROR = 0xFE;
    }

    /// <summary>Cl5kJr report.cs: connection kind.</summary>
    internal enum CommKind
    {
        COMM_TYPE_ETHERNET = 1,
        COMM_TYPE_SERIAL = 2,
    }

    /// <summary>Cl5kJr report.cs: nResult codes (frame complete, frame not complete yet).</summary>
    internal enum CommError
    {
        COMM_OK = 1,
        COMM_INTERPRETE_ERR = 8,
    }

    /// <summary>Cl5kJr Barcode: work buffer size.</summary>
    internal static class ConstGlobal
    {
        public const int BUFF_SIZE_NORMAL = 4096;
    }

    /// <summary>Cl5kJr Tax: scale error byte for a checksum error (comment in Tax.cs).</summary>
    internal enum ERROR_NODE
    {
        UNKNOWN_ERROR_WITH_CODE = 0xFE,
    }

    /// <summary>
    /// Cl5kJr Nutrition writes Zaldetor.Model.Port.Kind. Derives from GaltaVia's GaltaVia.Model so that code in namespace
    /// Zaldetor writing Model.X (ScaleDevice.cs, through its alias) still reaches GaltaVia's model classes.
    /// </summary>
    internal class Model : GaltaVia.Model
    {
        internal static class Port
        {
            /// <summary>Connection kind.</summary>
            internal static class Kind
            {
                public const int Ethernet = 1;
                public const int Serial = 2;
            }
        }
    }

    /// <summary>
    /// LibCl5kJr and Cl5kJr Barcode: data-type flags (TYPE_* = ENUM_SCALE_TYPE.FLAG_FOR_* of the routed data class; the
    /// OP_* and WEIGHT_BROADCAST cases all go to Report, so they take the nine report codes 61-69), work types,
    /// states and the bytes of the barcode frame.
    /// </summary>
    internal static class ScaleSubFlag
    {
        public const int TYPE_PLU = 1;                  // Plu
        public const int TYPE_KEY = 3;                  // Key
        public const int TYPE_BARCODE = 5;              // Barcode
        public const int TYPE_SYMBOL = 6;               // Symbol
        public const int TYPE_GROUP = 7;                // Group
        public const int TYPE_TAX = 9;                  // Tax
        public const int TYPE_NUTRITION = 12;           // Nutrition
        public const int TYPE_INGREDIENT = 14;          // Ingredient
        public const int TYPE_ORIGIN = 21;              // Origin
        public const int TYPE_STORE = 28;               // Store
        public const int TYPE_SALEMSG = 30;             // SaleMsg
        public const int TYPE_SCROLLMSG = 31;           // ScrollMsg
        public const int TYPE_CLERK = 32;               // Clerk
        public const int TYPE_CAPTION = 38;             // Label_Caption
        public const int TYPE_VERSION = 41;             // VersionInfo
        public const int TYPE_STOREDATA = 45;           // Label_info, through Cl5kJr.Label (picked: FLAG_FOR_LABEL_DATA)
        public const int OP_DATETIME_SET = 61;          // Report_scale
        public const int OP_DATETIME_GET = 62;          // Report_clerk
        public const int OP_SCALEUSER_SET = 63;         // Report_plu
        public const int OP_SCALEUSER_GET = 64;         // Report_nonplu
        public const int OP_CLEARALL_SELL = 65;         // Report_group
        public const int OP_FLASH_READ = 66;            // Report_depart
        public const int OP_FLASH_WRITE = 67;           // Report_hourly
        public const int OP_ALL_FEED = 68;              // Report_tax
        public const int WEIGHT_BROADCAST = 69;         // Report_delete

        public const int WORK_DOWNLOAD = 1000;
        public const int WORK_UPLOAD_ALL = 2002;
        public const int WORK_DELETE_ONE = 5000;

        public const int OK = 1;
        public const int FALSE = 0;
        public const int FAIL_BACK_AND_RESTART = 0;     // receive state dropped
        public const int FAIL_RECEIVE_AND_NEXT = 8;     // frame not complete yet
        public const int ERROR_INDEX = -1003;           // number 0: wrong parameter

        public const int STATE_OK = 1;
        public const int STATE_UPLOAD_FLAGS_NEXT = -101;
        public const int STATE_UPLOADING = -99;
        public const int STATE_BUFFER_DOESNT_EXIST = -97;
        public const int STATE_BCCError = -254;

        public const int ERROR_NO4HEADER = 84;          // negated: -84 when the reply has no error code
        public const int ERROR_NO18_MATCH_NOT_FOUND = 153;  // comment in Barcode.cs
        public const int ERROR_FORMAT_IS_WRONG = 149;       // comment in Barcode.cs
        public const int ERROR_BARCODE_NO18_MATCH_NOT_FOUND = -89;
        public const int ERROR_BARCODE_FORMAT_IS_WRONG = -95;

        public const int HEADER_BASE = 'W';
        public const int HEADER_UPLOAD_PROGRESS = 'R';
        public const int HEADER_BARCODE = 'B';          // comment in Barcode.cs
        public const int HEADER_OK0 = 'G';
        public const int HEADER_OK1 = 'N';
        public const int PORT_SEPERATOR1 = ',';
        public const int PORT_SEPERATOR2 = ':';         // comment in Barcode.cs
        public const int PORT_SEPERATOR3 = 0x0D;
        public const int NUMBER_TEN = 10;
        public const int SIZE_OF_INIT_RECV = 10;        // header: cmd(2) no(4) ','(1) len(2) ':'(1)
    }
}
