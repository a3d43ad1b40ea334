/*
 * Drives a scale over a serial line, mirroring the network link. Open opens the port, starts a
 * one-second retry timer and a background reader thread, and reports the connected state. SendData
 * writes a packet, keeps a copy of it and starts a reply deadline. The reader passes each chunk to
 * the receive callback and clears the deadline, unless the parser says the reply is incomplete, in
 * which case it restarts it. The timer tick resends the kept packet up to Retry times after
 * Timeout milliseconds without bytes and then reports failure. These three paths share
 * m_blOnTimeOut, m_dtmRetryTimeStamp, m_nRetriedCount and m_arrBackupData.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using GaltaVia.Data;
using GaltaVia.Data.Structure;

namespace Zaldetor.Serial
{
    /// <summary>
    /// Scale device on a serial line (System.IO.Ports.SerialPort), the counterpart of Ethernet.Client: the same
    /// reply timeout and resends, replies handed to the receive callback as they arrive. RecvFrom.Name is the
    /// port name and RecvFrom.Port -1. A serial line has no connect event, so Open reports the connected state itself.
    /// A reader thread hands the bytes on (mono's SerialPort raises no DataReceived on Linux).
    /// </summary>
    public class Port : ScaleDevice, IConnect
    {
        public new const int Code = 2;
        public new const string Name = "SERIAL";

        public byte[] arrResetData = new byte[6];
        public bool useDtNutri { get; set; }
        public int Timeout { get; set; }
        public int Retry { get; set; }
        public string mStrCountry { get; set; }

        /// <summary>
        /// The port is its own session; Cl5k reads the country through Session like on an Ethernet.Client.
        /// </summary>
        public Port Session { get { return this; } }

        /// <summary>
        /// Created in the constructor and never replaced, so IsOpen, Open and Close all act on this
        /// one port.
        /// </summary>
        private readonly SerialPort m_serial;
        private readonly RecvFrom recvFrom = new RecvFrom();
        private SockReceiveDelegate m_dgtCallBackRecvData;
        private DataReceiveDelegate m_dgtCallBackRecvState;
        /// <summary>
        /// Created once on the first Open and disposed by Close, so a later Open creates it again.
        /// </summary>
        private Timer m_tRetryTimer;
        private byte[] m_arrBackupData;
        /// <summary>
        /// Retries done for the current packet; SendData resets it to 0 and each resend adds 1.
        /// </summary>
        private int m_nRetriedCount;
        /// <summary>
        /// True while a reply is awaited; the tick acts only while it is set, and any bytes read
        /// clear it.
        /// </summary>
        private bool m_blOnTimeOut;
        private DateTime m_dtmRetryTimeStamp;

        public Port(int nModel, string strVer, int nId, string strPort, int nBaudrate, int nDataBits, int nParity, int nStopBits,
            int nTimeout, int nRetry, PROTOCOL_TYPE nProtocol, string strCountry = "")
        {
            // Sets ScaleInfo and ProtocolType before anything else, so the interpreters find the
            // model even before the port opens.
            GetScaleOfModel(nModel, strVer, nProtocol);
            m_serial = new SerialPort(strPort, nBaudrate, (Parity)nParity, nDataBits, (StopBits)nStopBits);
            // A read gives up after 200 ms, so ReadLoop wakes up regularly to check whether the
            // port is still open and can end after Close.
            m_serial.ReadTimeout = 200;
            Timeout = nTimeout;
            Retry = nRetry;
            mStrCountry = strCountry;
            recvFrom.Id = nId;
            recvFrom.Name = strPort;
            recvFrom.Port = -1;
            recvFrom.Type = SCALE_CONNECT_TYPE.CONNECT_SERIAL;
            // 10240-byte buffer for collecting a reply, inherited from GaltaViaDevice;
            // arrTransData starts empty.
            m_arrRecvBuffer = new byte[10240];
            arrTransData = new List<IData>();
        }

        public new int GetKind() { return Code; }
        public new int GetCode() { return Code; }
        public new string GetName() { return Name; }
        public new bool IsOpen() { return m_serial.IsOpen; }

        public new int SetCallBackRecvData(SockReceiveDelegate dgtRecvData)
        {
            m_dgtCallBackRecvData = dgtRecvData;
            return ERROR_CODE.SUCCESS;
        }

        public new int SetCallBackRecvState(DataReceiveDelegate dgtRecvState)
        {
            m_dgtCallBackRecvState = dgtRecvState;
            return ERROR_CODE.SUCCESS;
        }

        public new int Open()
        {
            try
            {
                // Opening an already open port is skipped, so a second Open does not fail here.
                if (!m_serial.IsOpen) m_serial.Open();
            }
            catch (Exception)
            {
                // Reports the open failure through the state callback and also returns it.
                ReportState(ERROR_CODE.FAIL_SOCKET_OPEN);
                return ERROR_CODE.FAIL_SOCKET_OPEN;
            }
            // Ticks at once and then every 1000 ms, so a timeout is noticed at one-second steps:
            // with Timeout 1000 a resend comes between one and two seconds after the write.
            if (m_tRetryTimer == null) m_tRetryTimer = new Timer(RetryTimer_Tick, null, 0, 1000);
            // Background thread, so it never keeps the process alive; it ends when the port closes
            // or a read fails.
            new Thread(ReadLoop) { IsBackground = true }.Start();
            // There is no connect event on a serial line, so state 4 is reported here directly.
            ReportState(4);
            return ERROR_CODE.SUCCESS;
        }

        public new int Close()
        {
            // The timer is stopped and the deadline cleared first, so no resend can follow the
            // close.
            if (m_tRetryTimer != null) m_tRetryTimer.Dispose();
            m_tRetryTimer = null;
            m_blOnTimeOut = false;
            // Closing a port that is not open returns UNDEFINED_ERROR and reports no state.
            if (!m_serial.IsOpen) return ERROR_CODE.UNDEFINED_ERROR;
            m_serial.Close();
            ReportState(5);
            return ERROR_CODE.SUCCESS;
        }

        public override int SendData(IData iData)
        {
            // Nothing is written and no deadline starts when the port is closed.
            if (!m_serial.IsOpen) return ERROR_CODE.ZALDETOR_SOCK_NOT_CONNECTED;
            m_nRetriedCount = 0;
            // iData must be a SendData, or the cast throws; its buffer is kept so the timer can
            // resend exactly the same bytes.
            m_arrBackupData = ((SendData)iData).btBuffer;
            m_serial.Write(m_arrBackupData, 0, m_arrBackupData.Length);
            // With Retry 0 no deadline is started, so a packet that gets no answer is never resent
            // or reported.
            if (Retry > 0)
            {
                m_dtmRetryTimeStamp = DateTime.Now;
                m_blOnTimeOut = true;
            }
            return ERROR_CODE.SUCCESS;
        }

        private void ReadLoop()
        {
            // One 1024-byte buffer serves every read; the callback receives the whole array, and
            // only the first recvFrom.RecvSize bytes are new.
            byte[] btBuffer = new byte[1024];
            while (m_serial.IsOpen)
            {
                int nRecvLen;
                try
                {
                    nRecvLen = m_serial.Read(btBuffer, 0, btBuffer.Length);
                }
                catch (TimeoutException)
                {
                    // A read timeout only means no bytes arrived within 200 ms; the loop checks
                    // IsOpen and tries again.
                    continue;
                }
                catch (Exception)
                {
                    // Any other read failure, such as the port closing under the read, ends the
                    // thread.
                    return;
                }
                // Any bytes count as an answer, so the deadline stops even before the reply is
                // parsed.
                m_blOnTimeOut = false;
                recvFrom.RecvSize = nRecvLen;
                // When the parser reports ZALDETOR_PARSE_INACCURATE, the deadline restarts, so the
                // rest of the reply gets a full Timeout and the tick can resend the packet when it
                // does not come.
                if (m_dgtCallBackRecvData != null && m_dgtCallBackRecvData(recvFrom, btBuffer) == ERROR_CODE.ZALDETOR_PARSE_INACCURATE)
                {
                    m_dtmRetryTimeStamp = DateTime.Now;
                    m_blOnTimeOut = true;
                }
            }
        }

        private void RetryTimer_Tick(object stateInfo)
        {
            // Does nothing unless a deadline is running and more than Timeout milliseconds have
            // passed since the last write or incomplete chunk.
            if (!m_blOnTimeOut || (DateTime.Now - m_dtmRetryTimeStamp).TotalMilliseconds <= Timeout) return;
            m_blOnTimeOut = false;
            // Example with Retry 3: the send and three resends make four writes; at the fifth
            // expiry the count is 3, which is not below Retry, so failure is reported. With Retry
            // 0 the only way to get here is an incomplete parse, and the first expiry reports.
            if (m_nRetriedCount >= Retry)
            {
                // With retries exhausted the state is no response; with Retry 0 it can only follow
                // an incomplete parse, so it is reported as a parse failure.
                ReportState(Retry > 0 ? ERROR_CODE.ZALDETOR_PARSE_NO_RESPONSE : ERROR_CODE.ZALDETOR_PARSE_FAIL);
                return;
            }
            // Resends the bytes kept by the last SendData and starts a new deadline.
            m_serial.Write(m_arrBackupData, 0, m_arrBackupData.Length);
            m_dtmRetryTimeStamp = DateTime.Now;
            m_blOnTimeOut = true;
            m_nRetriedCount++;
        }

        private void ReportState(int nCode)
        {
            if (m_dgtCallBackRecvState == null) return;
            RecvSate recvSate = new RecvSate();
            recvSate.StCode = nCode;
            // The text is taken from STATE.StateText using the code as the index.
            recvSate.StText = STATE.StateText[nCode];
            m_dgtCallBackRecvState(recvFrom, recvSate);
        }
    }
}
