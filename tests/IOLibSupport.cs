using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor;
using Zaldetor.Ethernet;

namespace Tests
{
    /// <summary>Loopback ports and waiting for callbacks, for the I/O library tests.</summary>
    static class IOLibSupport
    {
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// A link as Scales.SendDataToScale leaves it before it asks an interpreter for the bytes:
        /// WorkType, WorkData, BackupSendData and TempData set.
        /// </summary>
        public static Client Link(int nModel, string strVer, int nWorkType, IData item)
        {
            var conn = new Client(nModel, strVer, 1, "127.0.0.1", 20304, 1000, 1, (PROTOCOL_TYPE)nModel, "");
            var send = new SendData { WorkType = nWorkType };
            send.arrData.Add(item);
            var temp = new SendData { WorkType = nWorkType };
            temp.arrData.Add(item);
            conn.WorkType = nWorkType;
            conn.WorkData = item.GetCode();
            conn.BackupSendData = send;
            conn.TempData = temp;
            return conn;
        }

        /// <summary>What Scales does to the receive state before each frame it sends.</summary>
        public static void ClearReceive(ScaleDevice conn)
        {
            Array.Clear(conn.m_arrRecvBuffer, 0, conn.m_arrRecvBuffer.Length);
            conn.m_nRecvCurSize = 0;
            conn.m_nRecvExpectSize = 0;
        }

        public static bool WaitFor(Func<bool> done, int ms = 10000)
        {
            for (int i = 0; i < ms / 50 && !done(); i++) Thread.Sleep(50);
            return done();
        }
    }
}
