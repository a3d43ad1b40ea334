/*
 * Tests the main program's sale listener: after ResetSettings the constructor appends a [SALE]
 * section with a free loopback port to the config, so the Server that frmMain starts binds there.
 * Each test opens the window, waits until a connect succeeds, then feeds frames either from
 * stubs/scale.py under python3 or built by hand, and reads lvSales. Frames are a text header with
 * a three-hex-digit data length, the data, then one XOR byte over the data. Dispose closes every
 * open form, shutting the listener even after a failed test, and resets settings again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using AlteVik;
using CASUC;
using Xunit;
using static Tests.MainProgramSupport;

namespace Tests
{
    /// <summary>
    /// Sale transactions pushed by a scale to the main program, through the Server frmMain starts on
    /// [SALE] ADDRESS/PORT of Config.cfg (a free loopback port per test); the sale list shows PLU,
    /// weight, unit price.
    /// </summary>
    public class SaleListenerTests : IDisposable
    {
        static readonly Encoding Ascii = Encoding.ASCII;
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own port.
        /// </summary>
        readonly int m_nPort = IOLibSupport.FreePort();

        public SaleListenerTests()
        {
            ResetSettings();
            // Appended after the reset and before ShowMain, so the window reads it when it starts
            // the listener.
            File.AppendAllText(AppPath.AppConfigFilePath, string.Format("[SALE]\nADDRESS=127.0.0.1\nPORT={0}\n", m_nPort));
        }

        public void Dispose()
        {
            // ToList copies the forms first, because closing a form removes it from
            // Application.OpenForms and would break the enumeration.
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
            {
                open.Close();
                open.Dispose();
            }
            ResetSettings();
        }

        /// <summary>
        /// A successful connect means the listener accepts; the probe socket is closed at once, and
        /// a refused connect throws SocketException and gives false.
        /// </summary>
        bool Listening()
        {
            try
            {
                using (new TcpClient("127.0.0.1", m_nPort))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// One string array per list row, the item text then its subitems, compared in the tests
        /// against PLU, weight and unit price.
        /// </summary>
        static string[][] Sales(frmMain frm)
        {
            return Find<ListView>(frm, "lvSales").Items.Cast<ListViewItem>()
                .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
        }

        /// <summary>
        /// XOR of every byte starting from 0, so an empty array gives 0 and {0x01, 0x03} gives
        /// 0x02; it covers the data only, never the text before the colon.
        /// </summary>
        static byte Xor(byte[] b) => b.Aggregate((byte)0, (x, y) => (byte)(x ^ y));

        // The check-in answer: the pushed header with this PC's address (first address of its host name).
        static string CheckInAnswerHex(string strHead)
        {
            string ip = string.Concat(Dns.Resolve(Dns.GetHostName()).AddressList[0].GetAddressBytes().Select(b => b.ToString("X2")));
            byte[] body = Ascii.GetBytes(strHead.Replace("&=7F000001.", "&=" + ip + "."));
            // For an IPv4 address the replaced text keeps its length: the 53-byte header gives
            // L035, the length that also appears in the answer to a hand-built frame.
            byte[] frame = Ascii.GetBytes(string.Format("i00F070,02L{0:X3}:", body.Length)).Concat(body).Concat(new[] { Xor(body) }).ToArray();
            // Lowercase hex bytes joined by single spaces, the form the script prints after " > ".
            return string.Join(" ", frame.Select(b => b.ToString("x2")));
        }

        // A V1 sale ('i', command 00, F070, sub 03) as a scale sends it: text header, 56-byte record.
        static byte[] SaleFrame(uint nPLU, uint nWeight, uint nUnitPrice, uint nTotal)
        {
            // Fixed bytes at 0, 1, 3 and 5; PLU at 6, weight at 16, unit price at 24 and total at
            // 28 as 4-byte values in machine byte order; everything else stays zero.
            byte[] rec = new byte[56];
            rec[0] = 1;
            rec[1] = 1;
            rec[3] = 0x10;
            rec[5] = 1;
            BitConverter.GetBytes(nPLU).CopyTo(rec, 6);
            BitConverter.GetBytes(nWeight).CopyTo(rec, 16);
            BitConverter.GetBytes(nUnitPrice).CopyTo(rec, 24);
            BitConverter.GetBytes(nTotal).CopyTo(rec, 28);
            byte[] data = Ascii.GetBytes("^=01.*=01.$=1.&=7F000001.@=0000.?=3.C=00.#=01.T=0001.").Concat(rec).ToArray();
            // 53 header bytes plus the 56-byte record give 109 data bytes, written as L06D, then
            // the colon, the data and its XOR byte.
            return Ascii.GetBytes(string.Format("i00F070,03L{0:X3}:", data.Length)).Concat(data).Concat(new[] { Xor(data) }).ToArray();
        }

        [Fact]
        public void TwoPushedSalesAreShownWithPluWeightPriceAndTheStandInGetsTheCheckInAnswers()
        {
            using (frmMain frm = ShowMain())
            {
                Assert.True(Pump(Listening));

                string strDir = Path.GetDirectoryName(typeof(SaleListenerTests).Assembly.Location);
                // Walks up from the test assembly's folder to the one holding stubs/scale.py,
                // which becomes the working directory; at the root GetDirectoryName gives null and
                // Path.Combine throws, so a missing script ends the loop.
                while (!File.Exists(Path.Combine(strDir, "stubs", "scale.py")))
                    strDir = Path.GetDirectoryName(strDir);
                string strArgs = string.Format("-u stubs/scale.py --host 127.0.0.1 --port 0 --push 127.0.0.1:{0} --push-count 2 --push-plu 4711 --push-dept 3", m_nPort);
                StringBuilder output = new StringBuilder();
                using (Process push = new Process { StartInfo = new ProcessStartInfo("/usr/bin/python3", strArgs) { WorkingDirectory = strDir, UseShellExecute = false, RedirectStandardOutput = true } })
                {
                    // The handler runs on another thread, so lines are added under a lock; the log
                    // doubles as the failure message below.
                    push.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                    push.Start();
                    push.BeginOutputReadLine();
                    // Waits up to 20 seconds for the script to exit and both rows to show.
                    Assert.True(Pump(() => push.HasExited && Sales(frm).Length == 2, 20000), output.ToString());
                    // The parameterless WaitForExit also waits for the redirected output to be
                    // fully read, so the log is complete before it is searched.
                    push.WaitForExit();
                }
                string strLog = output.ToString();

                // Both records, as the stand-in sends them: weight 1000, unit price 2500.
                Assert.Equal(new[] { new[] { "4711", "1000", "2500" }, new[] { "4711", "1000", "2500" } }, Sales(frm));

                // Each push got its check-in answer (header echoed with tail numbers 1 and 2).
                string[] answers = strLog.Split('\n').Where(l => l.Contains(" > ")).Select(l => l.Substring(l.IndexOf(" > ") + 3).Trim()).ToArray();
                Assert.Equal(new[]
                {
                    CheckInAnswerHex("^=01.*=03.$=1.&=7F000001.@=0000.?=3.C=00.#=01.T=0001."),
                    CheckInAnswerHex("^=01.*=03.$=1.&=7F000001.@=0000.?=3.C=00.#=01.T=0002."),
                }, answers);
                Assert.DoesNotContain("check-in answer: none", strLog);

                // Closing the window stops the listener.
                frm.Close();
                // Once the window is closed a new connect is refused.
                Assert.False(Listening());
            }
        }

        [Fact]
        public void AFrameWithAWrongBccIsNotShownAndTheListenerGoesOn()
        {
            using (frmMain frm = ShowMain())
            {
                Assert.True(Pump(Listening));

                byte[] bad = SaleFrame(777, 1500, 300, 450);
                // Flipping every bit of the last byte leaves the frame intact but its check byte
                // wrong.
                bad[bad.Length - 1] ^= 0xFF;
                using (TcpClient scale = new TcpClient("127.0.0.1", m_nPort))
                {
                    scale.GetStream().Write(bad, 0, bad.Length);
                    // Not answered, not shown.
                    scale.ReceiveTimeout = 1500;
                    // With a 1.5 second receive timeout the read throws IOException when no answer
                    // arrives, proving the bad frame was not answered.
                    Assert.Throws<IOException>(() => scale.GetStream().Read(new byte[256], 0, 256));
                    // A condition that is never true just keeps the window's messages running for
                    // 500 ms, so a wrongly added row would have time to appear.
                    Pump(() => false, 500);
                    Assert.Empty(Sales(frm));

                    // A good frame after it, on a new link, is answered and shown.
                    using (TcpClient scale2 = new TcpClient("127.0.0.1", m_nPort))
                    {
                        byte[] good = SaleFrame(555, 1250, 800, 1000);
                        scale2.GetStream().Write(good, 0, good.Length);
                        scale2.ReceiveTimeout = 5000;
                        byte[] buf = new byte[256];
                        int n = scale2.GetStream().Read(buf, 0, buf.Length);
                        // The answer echoes the sale header under command 02 with length 035, the
                        // 53 header bytes.
                        Assert.StartsWith("i00F070,02L035:^=01.*=01.", Ascii.GetString(buf, 0, n));
                    }
                }
                Assert.True(Pump(() => Sales(frm).Length == 1));
                // A further 300 ms of pumping gives a duplicate row time to appear before the
                // exact check.
                Pump(() => false, 300);
                Assert.Equal(new[] { new[] { "555", "1250", "800" } }, Sales(frm));
                frm.Close();
            }
        }
    }
}
