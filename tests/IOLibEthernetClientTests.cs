/*
 * Drives the Ethernet Client against a loopback TcpListener that plays the scale. It checks what
 * the client sends, what reaches its data callback and which state codes its state callback
 * reports. Each test builds its client through NewClient, which wires both callbacks into the two
 * queues. The test then polls those queues with WaitFor while the peer socket reads and writes on
 * the test thread. The order is fixed: Open, accept, wait for state 4, then send.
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
    public class IOLibEthernetClientTests
    {
        /// <summary>
        /// Filled from the client's callbacks and polled by the test, hence concurrent queues;
        /// xUnit builds a new instance for each test, so each test starts with both empty.
        /// </summary>
        readonly ConcurrentQueue<int> states = new ConcurrentQueue<int>();
        readonly ConcurrentQueue<string> replies = new ConcurrentQueue<string>();

        Client NewClient(int port, int nRetry)
        {
            var client = new Client(5200, "1.89.1,1.8,3", 0, "127.0.0.1", port, 1000, nRetry);
            client.SetCallBackRecvState((from, data) => { states.Enqueue(((RecvSate)data).StCode); return 1; });
            // Decodes only the first from.RecvSize bytes of buf, so each queued reply is exactly
            // the bytes received and not the rest of the buffer.
            client.SetCallBackRecvData((from, buf) => { replies.Enqueue(Encoding.ASCII.GetString(buf, 0, from.RecvSize)); return ERROR_CODE.ZALDETOR_PARSE_COMPLETE; });
            return client;
        }

        static SendData Request(string s) { return new SendData { btBuffer = Encoding.ASCII.GetBytes(s) }; }

        [Fact]
        public void SendsRequestHandsReplyToCallbackAndReportsConnectAndClose()
        {
            var peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            var client = NewClient(((IPEndPoint)peer.LocalEndpoint).Port, 3);
            // Open is expected to return 1 here, while the refused case below ignores its result
            // and checks the state code instead.
            Assert.Equal(1, client.Open());
            using (Socket scale = peer.AcceptSocket())
            {
                // State 4 is awaited before sending, so the request goes out over a connection the
                // peer has already accepted.
                Assert.True(WaitFor(() => states.Contains(4)));
                Assert.Equal(ERROR_CODE.SUCCESS, client.SendData(Request("R88A\n")));
                var buf = new byte[64];
                Assert.Equal("R88A\n", Encoding.ASCII.GetString(buf, 0, scale.Receive(buf)));
                // The reply goes out in one write and must reach the callback as one piece, since
                // it is compared whole below.
                scale.Send(Encoding.ASCII.GetBytes("W8L0026:V=313839.S=31.W=3138.C=3.M=C4."));
                Assert.True(WaitFor(() => replies.Count == 1));
                Assert.Equal("W8L0026:V=313839.S=31.W=3138.C=3.M=C4.", string.Join("", replies));
            }
            // Leaving the using block disposes the peer socket, which closes the link from the
            // scale's side; the client must then report state 5 and drop to not open.
            Assert.True(WaitFor(() => states.Contains(5)));
            Assert.True(WaitFor(() => !client.IsOpen()));
            peer.Stop();
        }

        [Fact]
        public void RefusedConnectionReportsCannotOpen()
        {
            // FreePort gives a port with no listener, so the connect is refused.
            var client = NewClient(FreePort(), 3);
            client.Open();
            // The failure must surface only as -1002, never as the state 4 the other tests wait
            // for.
            Assert.True(WaitFor(() => states.Contains(-1002)));
            Assert.DoesNotContain(4, states);
        }

        [Fact]
        public void UnansweredRequestIsResentRetryTimesThenReportsNoResponse()
        {
            var peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            // A retry count of 2 means the request goes out three times: once, then twice more
            // while no reply arrives.
            var client = NewClient(((IPEndPoint)peer.LocalEndpoint).Port, 2);
            client.Open();
            using (Socket scale = peer.AcceptSocket())
            {
                Assert.True(WaitFor(() => states.Contains(4)));
                client.SendData(Request("R88A\n"));
                // The limit is 15000 ms because all three sends and their unanswered waits come
                // before the no-response state.
                Assert.True(WaitFor(() => states.Contains(ERROR_CODE.ZALDETOR_PARSE_NO_RESPONSE), 15000));
                var buf = new byte[64];
                var got = new StringBuilder();
                while (scale.Available > 0) got.Append(Encoding.ASCII.GetString(buf, 0, scale.Receive(buf)));
                Assert.Equal("R88A\nR88A\nR88A\n", got.ToString());
                Assert.Equal("RETRY OVER", STATE.StateText[ERROR_CODE.ZALDETOR_PARSE_NO_RESPONSE]);
            }
            client.Close();
            peer.Stop();
        }
    }
}
