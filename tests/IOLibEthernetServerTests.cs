/*
 * Tests the Ethernet Server against real loopback TCP clients that stand in for scales. Each test
 * picks a free port, starts listening and connects with TcpClient. It sees the server only through
 * its two callbacks, which push frame text and state codes into the shared concurrent queues.
 * Callbacks run on the server's threads, so assertions poll the queues with WaitFor. The tests
 * cover accepting, receiving, replying and stopping, two clients sending at once, a failing data
 * callback, and stopping while clients hang up or stay connected.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GaltaVia.Data.Structure;
using Xunit;
using Zaldetor;
using Zaldetor.Ethernet;
using static Tests.IOLibSupport;

namespace Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the two queues start empty in every test.
    /// </summary>
    public class IOLibEthernetServerTests
    {
        /// <summary>
        /// Server threads enqueue here while the test thread reads, which is why this is a
        /// concurrent queue.
        /// </summary>
        readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
        /// <summary>
        /// Holds the StCode of each RecvSate the state callback gets, in the order they were
        /// reported.
        /// </summary>
        readonly ConcurrentQueue<int> states = new ConcurrentQueue<int>();

        /// <summary>
        /// The data callback decodes only the first from.RecvSize bytes of buf, so bytes past the
        /// frame are ignored; it prefixes them with from.Name and a colon.
        /// </summary>
        Server StartServer(int port)
        {
            var server = new Server(
                (from, buf) => { received.Enqueue(from.Name + ":" + Encoding.ASCII.GetString(buf, 0, from.RecvSize)); return 1; },
                (from, data) => { states.Enqueue(((RecvSate)data).StCode); return 1; });
            // A failed start fails the test here, before any client tries to connect.
            Assert.Equal(ERROR_CODE.SUCCESS, server.StartListen("127.0.0.1", port, 5));
            return server;
        }

        static TcpClient Connect(int port)
        {
            // Set only inside the lambda, on the attempt that connects.
            TcpClient scale = null;
            // Retries every 50 ms for up to 10 s, because the listener may not accept yet; WaitFor
            // stops at the first true, so exactly one client is kept.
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
                // 18 is the full length of the ASCII frame, so the whole string is written in one
                // call.
                stream.Write(Encoding.ASCII.GetBytes("i00F070,01L003:abc"), 0, 18);
                Assert.True(WaitFor(() => received.Count == 1));
                Assert.Equal("127.0.0.1:i00F070,01L003:abc", string.Join("", received));
                // State 10 must already be among the reported codes by the time data arrives.
                Assert.Contains(10, states);

                var answer = new SendData { btBuffer = Encoding.ASCII.GetBytes("C00F070:O0001.") };
                answer.SetSubData(9);
                // SendData picks the connection by remote address and port, so the client's own
                // ephemeral port names this link.
                var local = (IPEndPoint)scale.Client.LocalEndPoint;
                Assert.Equal(ERROR_CODE.SUCCESS, server.SendData("127.0.0.1", local.Port, answer));
                var buf = new byte[64];
                // One Read is expected to return the whole 14-byte reply, unchanged from btBuffer.
                Assert.Equal("C00F070:O0001.", Encoding.ASCII.GetString(buf, 0, stream.Read(buf, 0, buf.Length)));

                Assert.True(server.IsListen());
                // Stops while this client is still connected.
                Assert.Equal(ERROR_CODE.SUCCESS, server.StopListen());
            }
            // Not wrapped in WaitFor: the listening socket must already be closed when StopListen
            // returns, so connecting is refused at once.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port));
        }

        [Fact]
        public void TwoScalesSendingAtOnceEachGetTheirOwnBytes()
        {
            // nCalls counts entries into the data callback, across both connections.
            int port = FreePort(), nCalls = 0;
            // The second call sets this. The first call waits on it for up to 3 s, which keeps the
            // first frame's handling open while the second frame arrives.
            var second = new ManualResetEventSlim();
            var server = new Server(
                (from, buf) =>
                {
                    // the first frame is still being handled when the second one comes in
                    if (Interlocked.Increment(ref nCalls) == 1) second.Wait(3000);
                    else second.Set();
                    // No name prefix here, so the texts can be compared directly.
                    received.Enqueue(Encoding.ASCII.GetString(buf, 0, from.RecvSize));
                    return 1;
                },
                (from, data) => { states.Enqueue(((RecvSate)data).StCode); return 1; });
            Assert.Equal(ERROR_CODE.SUCCESS, server.StartListen("127.0.0.1", port, 5));
            try
            {
                using (var scale1 = Connect(port))
                using (var scale2 = Connect(port))
                {
                    // Both connections are accepted before anything is written.
                    Assert.True(WaitFor(() => states.Count(s => s == 10) == 2));
                    scale1.GetStream().Write(Encoding.ASCII.GetBytes("AAAA"), 0, 4);
                    // Scale 2 writes only after the first call has started and is blocked.
                    Assert.True(WaitFor(() => nCalls == 1));
                    scale2.GetStream().Write(Encoding.ASCII.GetBytes("BBBB"), 0, 4);
                    Assert.True(WaitFor(() => received.Count == 2));
                    // Sorted because the two calls can finish in either order. "BBBB" twice would
                    // mean the second frame overwrote the bytes the first call still held.
                    Assert.Equal(new[] { "AAAA", "BBBB" }, received.OrderBy(s => s).ToArray());
                }
            }
            finally
            {
                // In finally, so a failed assertion still stops the listener and frees the port.
                server.StopListen();
            }
        }

        [Fact]
        public void AFrameWhoseHandlingFailsClosesOnlyItsScaleAndSaysSo()
        {
            int port = FreePort();
            var server = new Server(
                (from, buf) =>
                {
                    string text = Encoding.ASCII.GetString(buf, 0, from.RecvSize);
                    // Makes handling fail only for the frame "bad".
                    if (text == "bad") throw new FormatException(text);
                    received.Enqueue(text);
                    return 1;
                },
                (from, data) => { states.Enqueue(((RecvSate)data).StCode); return 1; });
            Assert.Equal(ERROR_CODE.SUCCESS, server.StartListen("127.0.0.1", port, 5));
            try
            {
                using (var good = Connect(port))
                using (var bad = Connect(port))
                {
                    // Both links must be accepted before "bad" is sent.
                    Assert.True(WaitFor(() => states.Count(s => s == 10) == 2));
                    bad.GetStream().Write(Encoding.ASCII.GetBytes("bad"), 0, 3);
                    // Bounds the Read: if the server kept the socket open, Read would throw after
                    // 5 s instead of hanging.
                    bad.ReceiveTimeout = 5000;
                    // Read returns 0 only when the server has closed this connection.
                    Assert.Equal(0, bad.GetStream().Read(new byte[8], 0, 8));
                    // State 5 must be reported for the failed connection.
                    Assert.True(WaitFor(() => states.Contains(5)));

                    // the other scale goes on: each of its next frames still comes in
                    good.GetStream().Write(Encoding.ASCII.GetBytes("one"), 0, 3);
                    // The good connection's receive loop must outlive the other one's failure;
                    // each frame is awaited before the next is sent.
                    Assert.True(WaitFor(() => received.Count == 1));
                    good.GetStream().Write(Encoding.ASCII.GetBytes("two"), 0, 3);
                    Assert.True(WaitFor(() => received.Count == 2));
                    // Frames from one connection are expected in the order they were sent.
                    Assert.Equal(new[] { "one", "two" }, received.ToArray());
                }
            }
            finally
            {
                server.StopListen();
            }
        }

        [Fact]
        public void StoppingWhileScalesHangUpStopsCleanly()
        {
            int port = FreePort();
            var server = StartServer(port);
            // ToList runs all 20 connects now; Select alone is lazy.
            var scales = Enumerable.Range(0, 20).Select(i => Connect(port)).ToList();
            // Waits until all 20 are accepted, so every one is a live link when the clients close.
            Assert.True(WaitFor(() => states.Count(s => s == 10) == 20));
            scales.ForEach(scale => scale.Close());
            // StopListen races with the server noticing 20 hang-ups, and must still return
            // SUCCESS.
            Assert.Equal(ERROR_CODE.SUCCESS, server.StopListen());
        }

        [Fact]
        public void StoppingWithAClientConnectedClosesThatClient()
        {
            int port = FreePort();
            var server = StartServer(port);
            using (var scale = Connect(port))
            {
                // The link must be accepted before stopping, otherwise there would be no accepted
                // client to close.
                Assert.True(WaitFor(() => states.Contains(10)));
                Assert.Equal(ERROR_CODE.SUCCESS, server.StopListen());
                scale.ReceiveTimeout = 5000;
                // Read returning 0 within 5 s shows StopListen also closes accepted connections,
                // not only the listener.
                Assert.Equal(0, scale.GetStream().Read(new byte[8], 0, 8));
            }
        }
    }
}
