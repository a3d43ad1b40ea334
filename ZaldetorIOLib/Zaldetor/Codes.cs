namespace Zaldetor
{
    /// <summary>
    /// Link kinds, as GetKind returns them.
    /// </summary>
    public enum MODULE
    {
        NET = 1,
        SERIAL = 2,
        FTP = 3,
    }

    /// <summary>
    /// RecvFrom.Type of the Ethernet links.
    /// </summary>
    public static class SCALE_CONNECT_TYPE
    {
        public const int CONNECT_ETHERNET = 1;
        public const int CONNECT_SERIAL = 2;
        public const int CONNECT_ETHERNET_SERVER = 8;
    }

    /// <summary>
    /// Parser family of a scale; each value is the model code.
    /// </summary>
    public enum PROTOCOL_TYPE
    {
        NONE = 0,
        // The scale setup's "any command protocol": Scales then takes the model's own.
        _CL_CMD = NONE,
        // The main program's default (the model's own) and its FN protocol, which has no parser of its own.
        Default = NONE,
        FN = NONE,
        P3000 = 3000,
        P5000 = 5000,
        P5010 = 5010,
        P5200 = 5200,
        P5210 = 5210,
        P5500 = 5500,
        P6000 = 6000,
        P7000 = 7000,
        P7200 = 7200,
    }

    /// <summary>
    /// Results of the link classes and of the receive callback. The codes reported as states have their text in STATE.StateText.
    /// </summary>
    public static class ERROR_CODE
    {
        public const int UNDEFINED_ERROR = 0;
        public const int SUCCESS = 1;
        public const int ZALDETOR_PARSE_FAIL = 0;
        public const int ZALDETOR_PARSE_COMPLETE = 1;
        public const int ZALDETOR_PARSE_INACCURATE = 8;
        public const int ZALDETOR_PARSE_NO_RESPONSE = -79;
        public const int UNEXPECTED_DATA_SIZE = -105;
        public const int ZALDETOR_SOCK_NULL_IP = -101;
        public const int ZALDETOR_SOCK_NULL_PORT = -102;
        public const int ZALDETOR_SOCK_NON_DEFINED = -103;
        public const int ZALDETOR_SOCK_NOT_CONNECTED = -104;
        public const int FAIL_SOCKET_OPEN = -1002;
    }

    /// <summary>
    /// Result and comm state of a parsed reply as Scales and Cl5kJr read them, with the values of STATE.
    /// </summary>
    public enum ProtocolState
    {
        PROTOCOL_SYNC_STATE_FAIL = STATE.FAIL,
        PROTOCOL_SYNC_STATE_SUCCESS = STATE.SUCCESS,
        PROTOCOL_SYNC_STATE_WAIT_LAST_RESPONSE = STATE.SUCCESS_INCLUDE,
        PROTOCOL_SYNC_STATE_WAIT_RESPONSE_MANUAL_LABELS = STATE.SOCK_RECV_REMAIN,
        PROTOCOL_SYNC_STATE_WAIT_RESPONSE = STATE.SOCK_NEED_MORE_PACKET,
        PROTOCOL_SYNC_STATE_REBOOT = STATE.SUCCESS_NEED_REBOOTSCALE,
        PROTOCOL_SYNC_STATE_DISCONNECT = STATE.SUCCESS_NEED_DISCONNECT,
        PROTOCOL_SYNC_STATE_WAIT_RESPONE_EMPTY = STATE.SCALE_ERR_EMPTY,
        frameACK = STATE.SUCCESS,
        SuccessReceived = STATE.SUCCESS,
        EndOfWork = STATE.SUCCESS,
        AckToUpperDevice = STATE.SCALE_ERR_GO_NEXT,
        DataCommState_AllItemTransmissionCompleted = STATE.SCALE_ERR_ENDOFDATA,
        DataCommState_AllItemErrorCanNotRead = STATE.SCALE_ERR_UNKNOWNDATA,
        DataCommState_PCSendingFailure = STATE.SCALE_ERR_PACKET,
        Recvchecksum_Error = STATE.SCALE_ERR_CHECKSUM,
    }

    /// <summary>
    /// Builder result that means more packets of the same record follow (STATE.SOCK_SEND_REMAIN).
    /// </summary>
    internal enum PACKET_SIZE
    {
        Send_GroupIntegrity = STATE.SOCK_SEND_REMAIN,
    }

    /// <summary>
    /// PLU schema field levels (LibConfig _LEVEL): 3 is fixed by the scale.
    /// </summary>
    internal enum LEVEL
    {
        LEVEL_3 = 3,
    }

    /// <summary>
    /// Table ids of LibConfig.GetTableSchema.
    /// </summary>
    internal enum Schema_id
    {
        PLU = 1,
    }
}
