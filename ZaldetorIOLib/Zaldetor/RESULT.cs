/*
 * Gives every result and state name that callers use a constant of its own, each one an alias of a
 * STATE value, so many names share a value: FAIL, FAILURE, ERR and NACK are all STATE.FAIL.
 * Because these are constants, their values are copied into each caller when it is built, and
 * callers must be rebuilt when STATE changes.
 */
namespace Zaldetor
{
    /// <summary>
    /// Results and comm states of Scales and the interpreters, under their many names, with the values of STATE.
    /// </summary>
    public static class RESULT
    {
        /// <summary>
        /// Aliases of one value compare equal, so one switch can name only one of FAIL, FAILURE,
        /// ERR and NACK; naming two would make duplicate case labels, which do not compile.
        /// </summary>
        public const int FAIL = STATE.FAIL;
        public const int FAILURE = STATE.FAIL;
        public const int ERR = STATE.FAIL;
        public const int NACK = STATE.FAIL;
        public const int SUCCESS = STATE.SUCCESS;
        public const int OK = STATE.SUCCESS;
        public const int COMPLETE = STATE.SUCCESS;
        public const int COMM_SUCCESS = STATE.SUCCESS;
        public const int ACK_OK = STATE.SUCCESS;
        public const int COMM_EXPECT_COUNT_OK = STATE.SUCCESS;
        /// <summary>
        /// CONTINUE and RECEIVE map to different socket states: the first to data still waiting to
        /// be sent, the second to a packet still expected from the scale.
        /// </summary>
        public const int CONTINUE = STATE.SOCK_SEND_REMAIN;
        public const int RECEIVE = STATE.SOCK_NEED_MORE_PACKET;
        public const int COMM_REPEAT = STATE.SOCK_NEED_MORE_PACKET;
        public const int COMM_EXPECT_COUNT_REPEAT = STATE.SOCK_NEED_MORE_PACKET;
        public const int SUCCESS_ONLY_SELFMETRIC = STATE.SOCK_RECV_REMAIN;     // a key upload's step done, the next one to ask
        public const int ACK_BUSY = STATE.SCALE_ERR_PROCESS_ING;
        /// <summary>
        /// Four unrelated names share SCALE_ERR_DEFAULT, so a caller cannot tell these cases apart
        /// by value.
        /// </summary>
        public const int ERROR_ABNORMAL_OPERATION = STATE.SCALE_ERR_DEFAULT;
        public const int ERROR_INSUFFICIENT_CONDITION_OTHER1 = STATE.SCALE_ERR_DEFAULT;
        public const int ERROR_INSUFFICIENT_CONDITION_OTHER2 = STATE.SCALE_ERR_DEFAULT;
        public const int FAIL_KEY_POLE_NOT_SET = STATE.SCALE_ERR_DEFAULT;
        public const int NAK_FLOWCONTROL_UNKNOWN_CMD = STATE.SCALE_ERR_UNKNOWNDATA;
        public const int INVALID_DATA = STATE.SCALE_ERR_PACKET;
        /// <summary>
        /// Every parameter error name maps to the same LIB_ERR_WRONG_PARAMETER value.
        /// </summary>
        public const int INVALID_PARAM = STATE.LIB_ERR_WRONG_PARAMETER;
        public const int COMM_INVALID_PARAMETER = STATE.LIB_ERR_WRONG_PARAMETER;
        public const int INEFFCTIVE_PARAMETER = STATE.LIB_ERR_WRONG_PARAMETER;
        public const int RECEIVE_PARAM_INVALID = STATE.LIB_ERR_WRONG_PARAMETER;
        public const int ERR_NO_PARAMETER = STATE.LIB_ERR_WRONG_PARAMETER;
        public const int ERR_INVALID_NO = STATE.LIB_ERR_WRONG_PARAMETER;
        public const int ERR_NOT_INITIALIZED = STATE.SOCK_ERR_NEED_INIT;
        public const int ERR_DEVICE_IS_ALREADY_OPENNED = STATE.LIB_ERR_SOCKET_OPENED;
        public const int ERR_DEVICE_IS_NOT_EXIST = STATE.LIB_ERR_SCALE_NOT_FOUND;
        public const int ERR_DEVICE_IS_NOT_EXIST_IN_LIST = STATE.LIB_ERR_SCALE_NOT_FOUND;
        public const int ERR_FAIL_TO_CLOSE_DEVICE = STATE.LIB_ERR_SOCKET_CANT_CLOSE;
        public const int FAIL_MODEL_NOT_MATCH = STATE.LIB_ERR_NOTSUPPORT_IN_THISMODEL;
    }
}
