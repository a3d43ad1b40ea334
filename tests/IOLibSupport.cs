using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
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
            // done runs once per try: a try that opens a connection must not be repeated after it holds.
            for (int i = 0; i < ms / 50; i++, Thread.Sleep(50)) if (done()) return true;
            return false;
        }
    }

    /// <summary>
    /// Debian's pyftpdlib on a free loopback port as a 7200 scale's FTP server: user "scale", password
    /// "secret" unless others are given, a temp folder with the scale's /image folder.
    /// </summary>
    sealed class ScaleFtpServer : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "scale-ftp-" + Guid.NewGuid().ToString("N"));
        public readonly int Port = IOLibSupport.FreePort();
        readonly Process m_ftpd;
        readonly List<string> m_lstLog = new List<string>();

        public ScaleFtpServer(string strUser = "scale", string strPassword = "secret")
        {
            Directory.CreateDirectory(Path.Combine(Root, "image"));
            m_ftpd = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                $"-m pyftpdlib -i 127.0.0.1 -p {Port} -w -d {Root} -u \"{strUser}\" -P \"{strPassword}\"") { UseShellExecute = false, RedirectStandardError = true });
            m_ftpd.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (m_lstLog) m_lstLog.Add(e.Data); };
            m_ftpd.BeginErrorReadLine();
            if (!IOLibSupport.WaitFor(() => { try { new TcpClient("127.0.0.1", Port).Close(); return true; } catch (SocketException) { return false; } }))
                throw new InvalidOperationException("pyftpdlib did not start");
        }

        /// <summary>
        /// The files stored completely, each time one was (pyftpdlib's log).
        /// </summary>
        public string[] Stored()
        {
            lock (m_lstLog) return m_lstLog.Where(l => l.Contains(" STOR ") && l.Contains("completed=1")).Select(l => l.Split(new[] { " STOR " }, StringSplitOptions.None)[1].Split(' ')[0]).ToArray();
        }

        public void Dispose()
        {
            m_ftpd.Kill();
            m_ftpd.WaitForExit();
            Directory.Delete(Root, true);
        }
    }
}
