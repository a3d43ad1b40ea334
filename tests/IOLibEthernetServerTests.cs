/*
 * Runs the Ethernet Server on a loopback port and plays the scale with a TcpClient. It checks
 * accept, the data and state callbacks, a reply sent back to one connection, and shutdown.
 * StartServer wires both callbacks into queues and starts listening, and Connect retries until the
 * listener takes connections. Replies are addressed by the peer's IP and its own local port, which
 * is how the server tells its connections apart here.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using GaltaVia.Data.Structure;
using Xunit;
using Zaldetor;
using Zaldetor.Ethernet;
using static Tests.IOLibSupport;

namespace Tests
{
    public class IOLibEthernetServerTests
    {
        /// <summary>
        /// Each entry is the sender's Name, a colon and the bytes received; filled from the
        /// server's callbacks and polled by the test.
        /// </summary>
        readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
        readonly ConcurrentQueue<int> states = new ConcurrentQueue<int>();

        Server StartServer(int port)
        {
            // The data callback decodes only from.RecvSize bytes of the buffer; the state callback
            // keeps just the StCode of each RecvSate.
            var server = new Server(
                (from, buf) => { received.Enqueue(from.Name + ":" + Encoding.ASCII.GetString(buf, 0, from.RecvSize)); return 1; },
                (from, data) => { states.Enqueue(((RecvSate)data).StCode); return 1; });
            Assert.Equal(ERROR_CODE.SUCCESS, server.StartListen("127.0.0.1", port, 5));
            return server;
        }

        static TcpClient Connect(int port)
        {
            TcpClient scale = null;
            // Retries inside WaitFor because a connect made before the listener is ready throws
            // SocketException; scale stays null if every try fails.
            Assert.True(WaitFor(() => { try { scale = new TcpClient("127.0.0.1", port); return true; } catch (SocketException) { return false; } }));
            return scale;
        }

        [Fact]
        public void AcceptsPassesBytesAnswersAndStops()
        {
            int port = FreePort();
            var server = StartServer(port);
            using (var scale = Connect(port))
            {
                var stream = scale.GetStream();
                // 18 is the byte length of the ASCII frame, so the whole frame goes in one write.
                stream.Write(Encoding.ASCII.GetBytes("i00F070,01L003:abc"), 0, 18);
                Assert.True(WaitFor(() => received.Count == 1));
                Assert.Equal("127.0.0.1:i00F070,01L003:abc", string.Join("", received));
                // By the time the data has arrived, state 10 has already been reported for this
                // connection.
                Assert.Contains(10, states);

                var answer = new SendData { btBuffer = Encoding.ASCII.GetBytes("C00F070:O0001.") };
                answer.SetSubData(9);
                // The server finds the connection by the client's address and port, so the test's
                // own local port is the one to pass.
                var local = (IPEndPoint)scale.Client.LocalEndPoint;
                Assert.Equal(ERROR_CODE.SUCCESS, server.SendData("127.0.0.1", local.Port, answer));
                var buf = new byte[64];
                // A single Read is expected to return the whole 14-byte answer.
                Assert.Equal("C00F070:O0001.", Encoding.ASCII.GetString(buf, 0, stream.Read(buf, 0, buf.Length)));

                Assert.True(server.IsListen());
                Assert.Equal(ERROR_CODE.SUCCESS, server.StopListen());
            }
            // After StopListen the port accepts nothing, so a fresh connect is refused.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port));
        }

        [Fact]
        public void StoppingWithAClientConnectedClosesThatClient()
        {
            int port = FreePort();
            var server = StartServer(port);
            using (var scale = Connect(port))
            {
                Assert.True(WaitFor(() => states.Contains(10)));
                Assert.Equal(ERROR_CODE.SUCCESS, server.StopListen());
                // The timeout makes a missing close fail the test rather than block it; Read
                // returning 0 means the server closed the connection.
                scale.ReceiveTimeout = 5000;
                Assert.Equal(0, scale.GetStream().Read(new byte[8], 0, 8));
            }
        }
    }
}
