// Connection kinds, work types, result codes and protocol characters that 005 files write as Zaldetor.X.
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
