using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Xunit;
using Zaldetor;
using Zaldetor.ZaldetorIOLib;
using static Tests.IOLibSupport;

namespace Tests
{
    /// <summary>
    /// A Scales as the main program makes it (the shipped DalvaLix.ini, the data and state callbacks), every reply and
    /// state it reports kept in order.
    /// </summary>
    sealed class ScalesApp
    {
        /// <summary>
        /// Public so tests call Open, SendData, IsOpen and Close on it directly.
        /// </summary>
        public readonly Scales Scales;
        /// <summary>
        /// Every SendData passed to OnData, in arrival order. It is locked because callbacks run on
        /// library threads.
        /// </summary>
        readonly List<SendData> m_lstData = new List<SendData>();
        /// <summary>
        /// Pairs of a "Name_Port" key and a state code.
        /// </summary>
        readonly List<Tuple<string, int>> m_lstStates = new List<Tuple<string, int>>();

        public ScalesApp()
        {
            // The zero is passed as it stands; the two callbacks are the methods below.
            Scales = new Scales(0, LibConfig.Instance.ConfigPath, OnData, OnState);
        }

        int OnData(RecvFrom from, IData data)
        {
            // The cast expects every reply to be a SendData; any other IData would throw inside
            // the callback.
            lock (m_lstData) m_lstData.Add((SendData)data);
            return 1;
        }

        int OnState(RecvFrom from, IData data)
        {
            lock (m_lstStates) m_lstStates.Add(Tuple.Create(from.Name + "_" + from.Port, ((RecvSate)data).StCode));
            return 1;
        }

        public int[] States(string strKey)
        {
            // Returns this key's codes in the order they were reported.
            lock (m_lstStates) return m_lstStates.Where(s => s.Item1 == strKey).Select(s => s.Item2).ToArray();
        }

        public bool WaitState(string strKey, int nState, int ms = 5000)
        {
            // Defaults to 5 s, half of WaitFor's own default.
            return WaitFor(() => States(strKey).Contains(nState), ms);
        }

        /// <summary>Sends and waits for the reply that ends the job (the first whose CommState is not 8, "more to come").</summary>
        public SendData Job(Func<Scales, SendData, int> send, int nWorkType, params IData[] items)
        {
            var data = new SendData { WorkType = nWorkType };
            data.arrData.AddRange(items);
            int nSeen;
            // Counts the replies before sending, so replies from earlier jobs are never taken as
            // this job's.
            lock (m_lstData) nSeen = m_lstData.Count;
            // Send must return 1, meaning the job was accepted.
            Assert.Equal(1, send(Scales, data));
            SendData last = null;
            // Always looks at the newest reply since nSeen: four replies of 8 then a 1 end the job
            // at the 1. The job fails if 8 s pass with the newest still 8 or no reply at all.
            Assert.True(WaitFor(() => (last = Replies(nSeen).LastOrDefault()) != null && last.CommState != 8, 8000),
                "no final reply to work type " + nWorkType);
            return last;
        }

        public SendData[] Replies(int nFrom = 0)
        {
            // With no argument this is the whole history, which the tests use to check every
            // CommState of a job.
            lock (m_lstData) return m_lstData.Skip(nFrom).ToArray();
        }
    }

    /// <summary>stubs/scale.py, its log kept.</summary>
    sealed class ScaleStandIn : IDisposable
    {
        readonly Process m_proc;
        readonly List<string> m_lstLog = new List<string>();

        public ScaleStandIn(string strArgs, string strReady)
        {
            // Starts from the folder of the test assembly.
            string strDir = Path.GetDirectoryName(typeof(ScaleStandIn).Assembly.Location);
            // Walks up one folder at a time until stubs/scale.py is found. Past the root
            // GetDirectoryName gives null, and Path.Combine then throws.
            while (!File.Exists(Path.Combine(strDir, "stubs", "scale.py")))
                strDir = Path.GetDirectoryName(strDir);
            m_proc = new Process
            {
                StartInfo = new ProcessStartInfo("/usr/bin/python3", "-u stubs/scale.py --host 127.0.0.1 " + strArgs)
                {
                    WorkingDirectory = strDir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
                }
            };
            // Both streams go into one locked list, so ready and error lines are searched
            // together.
            m_proc.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_lstLog) m_lstLog.Add(e.Data); };
            m_proc.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (m_lstLog) m_lstLog.Add(e.Data); };
            m_proc.Start();
            // Reading can start only after Start, and the handlers must already be attached by
            // then.
            m_proc.BeginOutputReadLine();
            m_proc.BeginErrorReadLine();
            // On timeout the message carries the whole log so far.
            Assert.True(WaitFor(() => Logged(strReady), 5000), "stand-in did not start: " + string.Join("\n", Log()));
        }

        public string[] Log() { lock (m_lstLog) return m_lstLog.ToArray(); }
        public bool Logged(string strText) { return Log().Any(l => l.Contains(strText)); }

        public void Dispose()
        {
            // Kill is skipped once the process has exited, since killing an exited process throws.
            if (!m_proc.HasExited) m_proc.Kill();
            m_proc.WaitForExit(5000);
            m_proc.Dispose();
        }
    }

    /// <summary>Jobs 1-3 and 7 against a stand-in 5200 (1.89.1, data 1.8, nation 3) on a loopback TCP port.</summary>
    public class ScalesTcpTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own port and its own emulator.
        /// </summary>
        readonly int port = FreePort();
        readonly ScaleStandIn scale;
        readonly ScalesApp app = new ScalesApp();
        readonly string key;

        public ScalesTcpTests()
        {
            // The emulator prints "listening on" once it accepts connections.
            scale = new ScaleStandIn("--model 5200 --port " + port, "listening on");
            key = "127.0.0.1_" + port;
        }

        public void Dispose()
        {
            // Links are closed before the emulator goes, so the emulator logs each close.
            app.Scales.CloseAllOfScale();
            scale.Dispose();
        }

        /// <summary>
        /// The two trailing arguments are passed as they stand; Open("") leaves the version empty.
        /// </summary>
        int Open(string strVer = "1.89.1,1.8,3") { return app.Scales.Open(5200, strVer, "127.0.0.1", port, 1000, 1); }
        int Send(Scales s, SendData d) { return s.SendData("127.0.0.1", port, d); }

        [Fact]
        public void OpensReportsConnectedAndCloses()
        {
            Assert.Equal(1, Open());
            // Open returning 1 only starts the link; state 4 on the key arrives later and must be
            // awaited before sending.
            Assert.True(app.WaitState(key, 4));
            Assert.Equal(1, app.Scales.IsOpen("127.0.0.1", port));
            Assert.Equal(1, app.Scales.Close("127.0.0.1", port));
            // After Close the link is gone from the list, so IsOpen returns
            // ERR_DEVICE_IS_NOT_EXIST, not 0.
            Assert.Equal(RESULT.ERR_DEVICE_IS_NOT_EXIST, app.Scales.IsOpen("127.0.0.1", port));
            Assert.True(WaitFor(() => scale.Logged("link closed")));

            Assert.Equal(1, Open());
            // States add up under one key, so the second open makes the count of 4s reach 2.
            Assert.True(WaitFor(() => app.States(key).Count(s => s == 4) == 2));
            Assert.Equal(1, app.Scales.CloseAllOfScale());
            Assert.Equal(RESULT.ERR_DEVICE_IS_NOT_EXIST, app.Scales.IsOpen("127.0.0.1", port));
            Assert.True(WaitFor(() => scale.Log().Count(l => l.EndsWith("link closed")) == 2));
        }

        [Fact]
        public void DownloadsSeveralTypesAndUploadsAllOfThemBack()
        {
            Assert.Equal(1, Open());
            Assert.True(app.WaitState(key, 4));

            // One SendData with five records: each acknowledgement sends the next (CommState 8), the last ends with 1.
            var down = app.Job(Send, 1000,
                new Plu { nDepart = 1, nPLU = 17, nPLUType = 1, nUnitPrice = 1234, strName1 = "APPLE" },
                new Depart { nNo = 3, nSpeedKey = 5, strName = "FRUIT" },
                new Depart { nNo = 4, nSpeedKey = 6, strName = "MEAT" },
                new Group { nNo = 2, strName = "DRINKS" },
                new Tax { nNo = 5, nType = 1, nValue = 10 });
            // Five records give four replies of 8 followed by a 1.
            Assert.Equal(new[] { 8, 8, 8, 8, 1 }, app.Replies().Select(r => r.CommState));
            Assert.Equal(1, down.CommState);

            // Upload all: every record the stand-in holds, then its end answer (E99) gives 1 with the records collected.
            var departs = app.Job(Send, 2002, new Depart());
            Assert.Equal(1, departs.CommState);
            // Both departments come back in number order, with speed keys and names as sent.
            Assert.Equal(new[] { "3 5 FRUIT", "4 6 MEAT" }, departs.arrData.Cast<Depart>().Select(d => d.nNo + " " + d.nSpeedKey + " " + d.strName));
            var groups = app.Job(Send, 2002, new Group());
            // Code and records are joined into one string, so a mismatch shows both in one
            // message.
            Assert.Equal(new[] { "1 2 DRINKS" }, new[] { groups.CommState + " " + string.Join(",", groups.arrData.Cast<Group>().Select(g => g.nNo + " " + g.strName)) });
            var taxes = app.Job(Send, 2002, new Tax());
            Assert.Equal(new[] { "1 5 1 10" }, new[] { taxes.CommState + " " + string.Join(",", taxes.arrData.Cast<Tax>().Select(t => t.nNo + " " + t.nType + " " + t.nValue)) });
            var plus = app.Job(Send, 2002, new Plu { nDepart = 1 });
            Assert.Equal(new[] { "1 1 17 1 APPLE 1234" }, new[] { plus.CommState + " " + string.Join(",", plus.arrData.Cast<Plu>().Select(p => p.nDepart + " " + p.nPLU + " " + p.nPLUType + " " + p.strName1 + " " + p.nUnitPrice)) });
        }

        [Fact]
        public void DeletesOneRecordAndAllRecords()
        {
            Assert.Equal(1, Open());
            Assert.True(app.WaitState(key, 4));
            Assert.Equal(1, app.Job(Send, 1000, new Plu { nDepart = 1, nPLU = 17, strName1 = "APPLE" },
                new Depart { nNo = 3, strName = "FRUIT" }, new Depart { nNo = 4, strName = "MEAT" }).CommState);

            // Deletes only department 3.
            Assert.Equal(1, app.Job(Send, 5000, new Depart { nNo = 3 }).CommState);
            // nNo is uint, hence the uint array; only department 4 remains.
            Assert.Equal(new uint[] { 4 }, app.Job(Send, 2002, new Depart()).arrData.Cast<Depart>().Select(d => d.nNo));

            // After delete all, a read of department 4 gets the scale's no-data answer (E99, -99).
            Assert.Equal(1, app.Job(Send, 5001, new Depart()).CommState);
            // Reading department 4 after delete all gives -99, not 1.
            Assert.Equal(-99, app.Job(Send, 2000, new Depart { nNo = 4 }).CommState);

            // A deleted PLU reads back as not held (N=FFFF, -98).
            Assert.Equal(1, app.Job(Send, 5000, new Plu { nDepart = 1, nPLU = 17 }).CommState);
            // The PLU was deleted by the job above, so the read gives -98.
            Assert.Equal(-98, app.Job(Send, 2001, new Plu { nDepart = 1, nPLU = 17 }).CommState);
        }

        [Fact]
        public void VersionQueryGivesTheStandInsModelAndVersionAndRebootClosesTheLink()
        {
            // As ScaleConfig checks a new scale: no version known yet (Scales takes its default), R88A as work type 2000.
            Assert.Equal(1, Open(""));
            Assert.True(app.WaitState(key, 4));
            var query = new VersionInfo { nNo = 1 };
            // The model is passed as sub data, as the ResetScale step below does too.
            query.SetSubData(5200);
            var reply = app.Job(Send, 2000, query);
            Assert.Equal(1, reply.CommState);
            var ver = Assert.IsType<VersionInfo>(Assert.Single(reply.arrData));
            // The emulator's 1.89.1 with data 1.8 and nation 3 comes back as 189, 1, 18 and 3.
            Assert.Equal((5200u, 189u, 1u, 18u, 3u), (ver.nScaleModel, ver.nMainVer, ver.nSubVer, ver.nDataVer, ver.nNation));

            // ScaleConfig.ResetScale: work type 1000; the scale acknowledges (CommState 12), Scales reports 1 and closes.
            var reboot = new Reboot_scale { nNo = 1 };
            reboot.SetSubData(5200);
            reply = app.Job(Send, 1000, reboot);
            Assert.Equal(1, reply.CommState);
            Assert.IsType<Reboot_scale>(Assert.Single(reply.arrData));
            // No WaitFor: the emulator logs the reboot before it acknowledges.
            Assert.True(scale.Logged("reboot requested"));
            // The link is already removed when Job returns.
            Assert.Equal(RESULT.ERR_DEVICE_IS_NOT_EXIST, app.Scales.IsOpen("127.0.0.1", port));
            Assert.True(WaitFor(() => scale.Logged("link closed")));
        }

        [Fact]
        public void BadInputAndUnreachableScalesFailWithoutHanging()
        {
            // An empty host is rejected.
            Assert.Equal(RESULT.ERR_NO_PARAMETER, app.Scales.Open(5200, "1.89.1,1.8,3", "", port, 1000, 1));
            // 999, where the other opens pass 1000, is rejected as well.
            Assert.Equal(RESULT.ERR_NO_PARAMETER, app.Scales.Open(5200, "1.89.1,1.8,3", "127.0.0.1", port, 999, 1));
            // The serial overload is rejected when it gets 99 where the other opens pass 1000.
            Assert.Equal(RESULT.ERR_NO_PARAMETER, app.Scales.Open(5200, "1.89.1,1.8,3", "/dev/null", 57600, 8, 0, 1, 99, 1));
            // The user-and-password Open returns ERR_NOT_INITIALIZED for a 5200.
            Assert.Equal(RESULT.ERR_NOT_INITIALIZED, app.Scales.Open(5200, "1.89.1,1.8,3", "127.0.0.1", 21, "scale", "secret"));
            // No link was opened for this port, so sending is refused.
            Assert.Equal(RESULT.ERR_DEVICE_IS_NOT_EXIST_IN_LIST, app.Scales.SendData("127.0.0.1", port, new SendData()));

            // Nothing listens on the port: Open starts the connect, the state callback reports -1002.
            int closed = FreePort();
            var watch = Stopwatch.StartNew();
            // Open still returns 1, because it only starts the connect.
            Assert.Equal(1, app.Scales.Open(5200, "1.89.1,1.8,3", "127.0.0.1", closed, 1000, 1));
            Assert.True(app.WaitState("127.0.0.1_" + closed, -1002, 3000));
            // The refused connect must be reported in under 3 s.
            Assert.True(watch.ElapsedMilliseconds < 3000);
            // IsOpen gives 0, not ERR_DEVICE_IS_NOT_EXIST: the failed link stays listed but
            // unconnected.
            Assert.Equal(0, app.Scales.IsOpen("127.0.0.1", closed));

            // A serial port that does not exist: Open fails at once and reports it.
            Assert.Equal(ERROR_CODE.FAIL_SOCKET_OPEN, app.Scales.Open(5200, "1.89.1,1.8,3", "/tmp/no-such-tty", 57600, 8, 0, 1, 1000, 1));
            // Checked without waiting: the failure is reported under the path with "_-1" before
            // Open returns.
            Assert.Equal(new[] { ERROR_CODE.FAIL_SOCKET_OPEN }, app.States("/tmp/no-such-tty_-1"));
            Assert.Equal(0, app.Scales.IsOpen("/tmp/no-such-tty"));
        }
    }

    /// <summary>Job 4: the stand-in on one end of a socat pty pair, Scales' serial Open on the other.</summary>
    public class ScalesSerialTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "scales-pty-" + Guid.NewGuid().ToString("N"));
        readonly Process socat;
        readonly ScaleStandIn scale;
        readonly ScalesApp app = new ScalesApp();
        readonly string tty;

        public ScalesSerialTests()
        {
            Directory.CreateDirectory(dir);
            tty = Path.Combine(dir, "pc");
            // socat joins two pseudo-terminals and links them into dir; raw and echo=0 pass bytes
            // through unchanged, with no echo back.
            socat = Process.Start(new ProcessStartInfo("/usr/bin/socat",
                $"pty,raw,echo=0,link={dir}/scale pty,raw,echo=0,link={tty}") { UseShellExecute = false });
            // Waits until both links exist before anything opens them.
            Assert.True(WaitFor(() => File.Exists(tty) && File.Exists(dir + "/scale"), 5000));
            // --port 0 goes with --serial, and the emulator then prints "serving the serial line".
            scale = new ScaleStandIn($"--model 5200 --port 0 --serial {dir}/scale", "serving the serial line");
        }

        public void Dispose()
        {
            // Closes the link before stopping the emulator and socat, and deletes the folder with
            // the links last.
            app.Scales.CloseAllOfScale();
            scale.Dispose();
            if (!socat.HasExited) socat.Kill();
            socat.WaitForExit(5000);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void DownloadsAndUploadsOverTheSerialLine()
        {
            // The serial Open passes its line settings and the values 1000 and 1 as the TCP opens
            // do.
            Assert.Equal(1, app.Scales.Open(5200, "1.89.1,1.8,3", tty, 57600, 8, 0, 1, 1000, 1));
            // State 4 is already recorded when the serial Open returns, so no wait is needed.
            Assert.Equal(new[] { 4 }, app.States(tty + "_-1"));
            // A serial link is addressed by its path alone.
            Func<Scales, SendData, int> send = (s, d) => s.SendData(tty, d);

            Assert.Equal(1, app.Job(send, 1000, new Plu { nDepart = 1, nPLU = 17, nUnitPrice = 1234, strName1 = "APPLE" },
                new Depart { nNo = 3, nSpeedKey = 5, strName = "FRUIT" }).CommState);
            // The emulator's log confirms the PLU was stored under department 1, number 17.
            Assert.True(scale.Logged("stored PLU dept 1 no 17"));

            var departs = app.Job(send, 2002, new Depart());
            Assert.Equal(new[] { "1 3 5 FRUIT" }, new[] { departs.CommState + " " + string.Join(",", departs.arrData.Cast<Depart>().Select(d => d.nNo + " " + d.nSpeedKey + " " + d.strName)) });
            var plu = app.Job(send, 2001, new Plu { nDepart = 1, nPLU = 17 });
            Assert.Equal(new[] { "1 17 APPLE 1234" }, new[] { plu.CommState + " " + string.Join(",", plu.arrData.Cast<Plu>().Select(p => p.nPLU + " " + p.strName1 + " " + p.nUnitPrice)) });

            // Close removes the link, so it must be opened again before the next job.
            Assert.Equal(1, app.Scales.Close(tty));
            Assert.Equal(RESULT.ERR_DEVICE_IS_NOT_EXIST, app.Scales.IsOpen(tty));

            // A parameter that takes effect on a reboot has the scale rebooted on this line too.
            Assert.Equal(1, app.Scales.Open(5200, "1.89.1,1.8,3", tty, 57600, 8, 0, 1, 1000, 1));
            // The number and value are passed as they stand; blRebootScale asks for the reboot.
            Assert.Equal(1, app.Job(send, 1000, new Parameter_and_menu { nNo = 1753, obValue = 62, blRebootScale = true }).CommState);
            Assert.True(WaitFor(() => scale.Logged("reboot requested")));
        }
    }

    /// <summary>Job 5: a stand-in 5010 (binary frames, LibCl5kJr).</summary>
    public class Scales5010Tests : IDisposable
    {
        readonly int port = FreePort();
        readonly ScaleStandIn scale;
        readonly ScalesApp app = new ScalesApp();

        /// <summary>
        /// Each test starts a 5010 emulator on its own port.
        /// </summary>
        public Scales5010Tests() { scale = new ScaleStandIn("--model 5010 --port " + port, "listening on"); }

        public void Dispose()
        {
            app.Scales.CloseAllOfScale();
            scale.Dispose();
        }

        // AppCommManager.MakePLUData leaves the direct ingredient text empty, never null.
        static Plu Plu(ushort nDept, uint nNo, string strName, uint nPrice)
        {
            // Every PLU uses type 1.
            return new Plu { nDepart = nDept, nPLU = nNo, nPLUType = 1, strName1 = strName, nUnitPrice = nPrice, strDirectIngredient = "" };
        }

        [Fact]
        public void DownloadsPlusAndUploadsThemAllBack()
        {
            // A 5010 gets its own version string; the link is ready once state 4 is reported.
            Assert.Equal(1, app.Scales.Open(5010, "0.21.8,1.2,3", "127.0.0.1", port, 1000, 1));
            Assert.True(app.WaitState("127.0.0.1_" + port, 4));
            Func<Scales, SendData, int> send = (s, d) => s.SendData("127.0.0.1", port, d);

            Assert.Equal(1, app.Job(send, 1000, Plu(1, 23, "APPLE", 1500), Plu(2, 7, "PEAR", 900)).CommState);
            // Waits only for the last PLU's log line, department 2, number 7.
            Assert.True(scale.Logged("stored PLU dept 2 no 7"));

            // Upload all asks by index (RL 1, 2, 3); past the last PLU the scale's no-data answer ends the job with 1.
            var all = app.Job(send, 2002, new Plu());
            Assert.Equal(1, all.CommState);
            // PLUs come back in the order stored, with department, number, type, name and price as
            // sent.
            Assert.Equal(new[] { "1 23 1 APPLE 1500", "2 7 1 PEAR 900" },
                all.arrData.Cast<Plu>().Select(p => p.nDepart + " " + p.nPLU + " " + p.nPLUType + " " + p.strName1 + " " + p.nUnitPrice));
        }
    }

    /// <summary>Job 6: a 7200's files through Scales' FTP Open, Debian's pyftpdlib on loopback as the scale's FTP server.</summary>
    public class ScalesFtpTests : IDisposable
    {
        /// <summary>
        /// The FTP server here stands in for a 7200.
        /// </summary>
        readonly ScaleFtpServer ftp = new ScaleFtpServer();
        readonly string local = Path.Combine(Path.GetTempPath(), "scales-local-" + Guid.NewGuid().ToString("N"));
        readonly ScalesApp app = new ScalesApp();

        public ScalesFtpTests()
        {
            Directory.CreateDirectory(local);
        }

        public void Dispose()
        {
            app.Scales.CloseAllOfScale();
            ftp.Dispose();
            Directory.Delete(local, true);
        }

        /// <summary>
        /// Hands images to KeyV2RecvData by index.
        /// </summary>
        sealed class Images : ISeq
        {
            readonly Plu_image[] m_arrImages;
            public Images(params Plu_image[] arrImages) { m_arrImages = arrImages; }
            /// <summary>
            /// Any index below the array length is available, so the sequence ends after the last
            /// image.
            /// </summary>
            public bool IsAvailable(int nSeq) { return nSeq < m_arrImages.Length; }
            public object GetSeqData(int nSeq) { return m_arrImages[nSeq]; }
        }

        [Fact]
        public void UploadsDownloadsAndDeletesAnImage()
        {
            // The user and password Open connects to ftp.Port with the server's default user and
            // password.
            Assert.Equal(1, app.Scales.Open(7200, "3.01.1,1.8,3", "127.0.0.1", ftp.Port, "scale", "secret"));
            // As on the serial line, state 4 is already recorded when Open returns.
            Assert.Equal(new[] { 4 }, app.States("127.0.0.1_" + ftp.Port));
            Func<Scales, SendData, int> send = (s, d) => s.SendData("127.0.0.1", ftp.Port, d);

            // Two images in one SendData (WORK.FILE_UPLOAD): the first reply sends the second (8), the second ends (1).
            string apple = Path.Combine(local, "apple.bmp"), pear = Path.Combine(local, "pear.bmp");
            File.WriteAllText(apple, "BM-apple");
            File.WriteAllText(pear, "BM-pear");
            Assert.Equal(1, app.Job(send, WORK.FILE_UPLOAD, new Plu_image { strName = apple }, new Plu_image { strName = pear }).CommState);
            // Replies from index 0 cover the whole test, so exactly these two replies were seen.
            Assert.Equal(new[] { 8, 1 }, app.Replies().Select(r => r.CommState));
            Assert.Equal("BM-apple", File.ReadAllText(Path.Combine(ftp.Root, "image", "apple.bmp")));
            Assert.Equal("BM-pear", File.ReadAllText(Path.Combine(ftp.Root, "image", "pear.bmp")));

            // Back as Scales receives a key pad's images (WORK.RECEIVE, the names in KeyV2RecvData): 3 once the last is in.
            string down = Directory.CreateDirectory(Path.Combine(local, "down")).FullName;
            var keys = new KeyV2RecvData();
            keys.SetData(KeyV2RecvData.ReceiveType.PLU_IMAGE_V2, new Images(new Plu_image { strName = "apple.bmp", DestinationPath = down }));
            // A download ends with CommState 3, not 1.
            Assert.Equal(3, app.Job(send, WORK.RECEIVE, keys).CommState);
            Assert.Equal("BM-apple", File.ReadAllText(Path.Combine(down, "apple.bmp")));

            // Work type 5000 deletes through Scales, as it does through FTPClient.
            Assert.Equal(1, app.Job(send, 5000, new Plu_image { strName = "apple.bmp" }).CommState);
            Assert.False(File.Exists(Path.Combine(ftp.Root, "image", "apple.bmp")));
        }
    }
}
