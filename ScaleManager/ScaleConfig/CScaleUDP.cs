using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AlteVik;

namespace ScaleConfig
{
    /// <summary>
    /// Network scan: sends a discovery datagram to the scales' UDP port and hands each reply, with the bare IP
    /// of its sender, to OnReceiveUDPData (on the receive thread). The target address and port are settings
    /// of Config.cfg ([SCAN] ADDRESS, default the broadcast address; PORT, default the port given); the
    /// replies arrive on the port the datagram went out from.
    /// </summary>
    public class CScaleUDP
    {
        public const string SESSION_SCAN = "SCAN";
        public const string KEY_ADDRESS = "ADDRESS";
        public const string KEY_PORT = "PORT";

        /// <summary>
        /// The discovery request: 'S' and the query flag.
        /// </summary>
        static readonly byte[] m_arrDiscovery = new byte[] { 0x53, 0x03 };

        public delegate void ReceiveUDPScaleIP(string strScaleIP, byte[] arrRecvData, int nRecvData);
        public event ReceiveUDPScaleIP OnReceiveUDPData;

        readonly int m_nPort;
        UdpClient m_udpClient = null;
        Thread m_thrReceive = null;

        public CScaleUDP(int nPort)
        {
            m_nPort = nPort;
        }

        /// <summary>
        /// Opens the socket and starts receiving; 1 when running, 0 when the socket cannot be opened.
        /// </summary>
        public int RunUDPServer()
        {
            if (m_udpClient != null)
            {
                return 1;
            }
            try
            {
                m_udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
                m_udpClient.EnableBroadcast = true;
            }
            catch (SocketException)
            {
                m_udpClient = null;
                return 0;
            }
            m_thrReceive = new Thread(ReceiveLoop);
            m_thrReceive.IsBackground = true;
            m_thrReceive.Start(m_udpClient);
            return 1;
        }

        public void StartScaleScan()
        {
            string strAddress = WinAPI.GetInIStrValue(SESSION_SCAN, KEY_ADDRESS, IPAddress.Broadcast.ToString(), AppPath.AppConfigFilePath);
            int nPort = WinAPI.GetInIIntValue(SESSION_SCAN, KEY_PORT, m_nPort.ToString(), AppPath.AppConfigFilePath);
            if (m_udpClient != null)
            {
                m_udpClient.Send(m_arrDiscovery, m_arrDiscovery.Length, new IPEndPoint(IPAddress.Parse(strAddress), nPort));
            }
        }

        public void StopScaleScan()
        {
            if (m_udpClient != null)
            {
                m_udpClient.Close();
                m_udpClient = null;
            }
        }

        void ReceiveLoop(object objClient)
        {
            UdpClient udpClient = (UdpClient)objClient;
            while (true)
            {
                IPEndPoint ipSender = new IPEndPoint(IPAddress.Any, 0);
                byte[] arrRecv;
                try
                {
                    arrRecv = udpClient.Receive(ref ipSender);
                }
                catch (Exception)
                {
                    // Closed by StopScaleScan.
                    return;
                }
                ReceiveUDPScaleIP handler = OnReceiveUDPData;
                if (handler != null)
                {
                    handler(ipSender.Address.ToString(), arrRecv, arrRecv.Length);
                }
            }
        }
    }

    /// <summary>
    /// The network settings a scale reports in its scan reply.
    /// </summary>
    public class ScaleNetCardInfo
    {
        public char cmd_flag;
        public char[] ver = new char[2];
        public char[] mac = new char[6];
        public char[] sip = new char[4];
        public char[] gw = new char[4];
        public char[] smask = new char[4];
        public UInt16 sport;
        public UInt16 aport;
        public char[] aip = new char[4];
        public UInt16 cport;
        public UInt16 dport;
        public char exptime;
        public char baud;
        public char cfg_flag;
    }
}
