/*
 * Drives FTPClient against a pyftpdlib server on loopback. Each test gets its own server, server
 * root and local temp folder, and Dispose deletes them. SendData's first argument picks the job:
 * 1000 uploads, 2000 downloads and 5000 deletes, as the assertions show. The data callback records
 * RecvSize for each finished transfer.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using GaltaVia.Data.Structure;
using Xunit;
using Zaldetor;
using Zaldetor.FTPManager;
using static Tests.IOLibSupport;

namespace Tests
{
    /// <summary>Runs Debian's pyftpdlib on loopback as the scale's FTP server, with a user, a password and a temp folder.</summary>
    public class IOLibFtpTests : IDisposable
    {
        /// <summary>
        /// A fresh server process and root for each test instance.
        /// </summary>
        readonly ScaleFtpServer ftp = new ScaleFtpServer();
        readonly string local = Path.Combine(Path.GetTempPath(), "iolib-local-" + Guid.NewGuid().ToString("N"));
        readonly FTPClient client;
        readonly ConcurrentQueue<int> done = new ConcurrentQueue<int>();

        public IOLibFtpTests()
        {
            Directory.CreateDirectory(local);
            // The user and password match the ScaleFtpServer defaults, and ftp.Port is where that
            // server listens.
            client = new FTPClient(7200, 0, "127.0.0.1", ftp.Port, "scale", "secret");
            // Records only RecvSize, which these tests use to tell an upload from a download.
            client.SetCallBackRecvData((from, buf) => { done.Enqueue(from.RecvSize); return 1; });
            client.SetCallBackRecvState((from, data) => 1);
            // Opened once here, so every test starts with a ready client.
            client.Open();
        }

        public void Dispose()
        {
            ftp.Dispose();
            Directory.Delete(local, true);
        }

        [Fact]
        public void UploadsDownloadsAndDeletesAPluImage()
        {
            string file = Path.Combine(local, "apple.bmp");
            File.WriteAllText(file, "BM-apple");
            // The local file lands in the server's image folder under its bare file name.
            Assert.Equal(1, client.SendData(1000, "ftp://127.0.0.1", new Plu_image { strName = file }));
            Assert.True(WaitFor(() => done.Count == 1));
            Assert.Equal("BM-apple", File.ReadAllText(Path.Combine(ftp.Root, "image", "apple.bmp")));

            string down = Directory.CreateDirectory(Path.Combine(local, "down")).FullName;
            Assert.Equal(1, client.SendData(2000, "ftp://127.0.0.1", new Plu_image { strName = "apple.bmp", DestinationPath = down }));
            Assert.True(WaitFor(() => done.Count == 2));
            // An upload reports RecvSize 0 and a download reports 1, in that order.
            Assert.Equal(new[] { 0, 1 }, done.ToArray());
            Assert.Equal("BM-apple", File.ReadAllText(Path.Combine(down, "apple.bmp")));

            Assert.Equal(1, client.SendData(5000, "ftp://127.0.0.1", new Plu_image { strName = "apple.bmp" }));
            // Checked without WaitFor: the delete's callback has already run when SendData
            // returns.
            Assert.Equal(3, done.Count);
            Assert.False(File.Exists(Path.Combine(ftp.Root, "image", "apple.bmp")));
        }

        [Fact]
        public void DeletingAMissingFileFailsWithoutADoneCallback()
        {
            // A delete that fails returns 0 and raises no callback.
            Assert.Equal(0, client.SendData(5000, "ftp://127.0.0.1", new MovieFile { strName = "missing.mp4" }));
            Assert.Empty(done);
        }
    }
}
