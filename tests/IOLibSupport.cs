using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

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

        public static bool WaitFor(Func<bool> done, int ms = 10000)
        {
            for (int i = 0; i < ms / 50 && !done(); i++) Thread.Sleep(50);
            return done();
        }
    }
}
