using GaltaVia.Data;

namespace Zaldetor
{
    /// <summary>
    /// One link to a scale (Ethernet client, serial port, FTP). GetKind is the link kind (MODULE); replies and
    /// state changes come back through the two callbacks.
    /// </summary>
    public interface IConnect
    {
        const int KIND_NETWORK = 1;
        const int KIND_SERIAL = 2;

        int GetKind();
        int GetCode();
        string GetName();
        bool IsOpen();
        int Open();
        int Close();
        int SendData(IData iData);
        int SetCallBackRecvData(SockReceiveDelegate dgtRecvData);
        int SetCallBackRecvState(DataReceiveDelegate dgtRecvState);
    }

    /// <summary>
    /// Bytes read from a scale; returns ERROR_CODE.ZALDETOR_PARSE_COMPLETE or ZALDETOR_PARSE_INACCURATE (need more).
    /// </summary>
    public delegate int SockReceiveDelegate(RecvFrom clRecvFrom, byte[] btBuffer);

    /// <summary>
    /// Parsed data or a state (RecvSate) from a scale.
    /// </summary>
    public delegate int DataReceiveDelegate(RecvFrom clRecvFrom, IData iData);
}
