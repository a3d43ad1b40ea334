using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using AlteVik.AppDefines;
using CASUC;
using CommManager;
using GaltaVia.Data.Structure;
using Xunit;
using static Tests.CommManagerTests;
using static Tests.MainProgramSupport;

namespace Tests
{
    /// <summary>
    /// Sales reports, a CL7200's images over FTP, Cancel, and a scale that does not answer, through
    /// the AppCommManager the main window creates and its dialog (driven from a timer).
    /// </summary>
    public class CommManagerMoreTests : IDisposable
    {
        public CommManagerMoreTests()
        {
            ResetSettings();
        }

        public void Dispose()
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                open.Dispose();
            ResetSettings();
        }

        static AppCommManager Comm(frmMain frm)
        {
            return (AppCommManager)typeof(frmMain).GetField("m_clCommManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(frm);
        }

        /// <summary>
        /// Runs start (a SendTransData or a menu click); when the dialog opens, ticks every scale
        /// and presses Start unless it started on its own; presses Cancel once cancelWhen() holds;
        /// closes it once every scale ended, once closeWhen() holds after a cancel, or after 25 s.
        /// Returns the dialog's state column.
        /// </summary>
        static string[] Transfer(System.Action start, Func<bool> cancelWhen = null, Func<bool> closeWhen = null)
        {
            string[] arrState = null;
            bool bStarted = false, bCanceled = false, bSawEnd = false;
            Stopwatch sw = Stopwatch.StartNew();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is frmTransmit);
                if (dlg == null)
                    return;
                DataGridView grid = Find<DataGridView>(dlg, "grdList");
                Button btnStart = Find<Button>(dlg, "btnStart");
                if (!bStarted)
                {
                    bStarted = true;
                    if (grid.Columns["colCheck"].Visible)
                    {
                        foreach (DataGridViewRow row in grid.Rows)
                            row.Cells["colCheck"].Value = true;
                        btnStart.PerformClick();
                    }
                    return;
                }
                if (!bCanceled && cancelWhen != null && cancelWhen())
                {
                    bCanceled = true;
                    btnStart.PerformClick();
                }
                int nDone = int.Parse(Find<Label>(dlg, "lblCountOK").Text) + int.Parse(Find<Label>(dlg, "lblCountNG").Text);
                bool bEnd = (bCanceled && (closeWhen == null || closeWhen())) || nDone == grid.Rows.Count || sw.ElapsedMilliseconds > 25000;
                // Closed a tick after the end is seen: the dialog's SetState pumps messages
                // (DoEvents) before it has finished with its controls.
                bool bClose = bEnd && bSawEnd;
                bSawEnd = bEnd;
                if (bClose)
                {
                    timer.Stop();
                    arrState = grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells["colState"].Value)).ToArray();
                    dlg.Close();
                }
            };
            timer.Start();
            try
            {
                start();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            Assert.NotNull(arrState);
            return arrState;
        }

        [Fact]
        public void PluSalesReportComesUpFromTheScale()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort))
            {
                ShowMain().Dispose();
                StoreScale(nPort);
                Sql("INSERT INTO PLU (DeptNo, PluNo, ItemCode, PluType, UnitPrice, Name1, GroupNo, TaxNo) VALUES (1, 11, 1011, 1, 2.5, 'Apple', 2, 1), (1, 12, 1012, 1, 3.75, 'Pear', 2, 1)");
                frmMain frm = ShowMain();
                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "PLU", "Download"));

                string[] arrState = Transfer(() => Comm(frm).SendTransData(TransType.UploadAll, DataType.REPORT, new[] { REPORT_DATA_TYPE.REPORT_TYPE_PLU }));

                Assert.Equal(new[] { "Completed" }, arrState);
                string[] arrRecv = Received(frm);
                Assert.Contains(arrRecv, l => l.Contains("Report_plu") && l.Contains("nPluNo=11;") && l.Contains("nDeptNo=1;"));
                Assert.Contains(arrRecv, l => l.Contains("Report_plu") && l.Contains("nPluNo=12;"));

                // A counter report has no end record: it is read from hour 0 up to 23 and ends there.
                arrState = Transfer(() => Comm(frm).SendTransData(TransType.UploadAll, DataType.REPORT, new[] { REPORT_DATA_TYPE.REPORT_TYPE_HOURLY_DATA }));

                Assert.Equal(new[] { "Completed" }, arrState);
                Assert.Equal(24, Received(frm).Count(l => l.Contains("Report_hourly")));
            }
        }
        [Fact]
        public void AScaleThatDoesNotAnswerFailsWhileTheOtherFinishes()
        {
            int nPort = FreeUdpPort();
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            int nSilentPort = ((IPEndPoint)silent.LocalEndpoint).Port;
            try
            {
                using (StandInScale scale = new StandInScale(nPort))
                {
                    ShowMain().Dispose();
                    StoreScale(nPort);
                    StoreScale(nSilentPort);
                    Sql("INSERT INTO Department (Code, Speedkey, DeptName) VALUES (1, 1, 'Meat')");
                    frmMain frm = ShowMain();

                    string[] arrState = RunTransfer(frm, "DEPARTMENT", "Download");

                    Assert.Equal(2, arrState.Length);
                    Assert.Contains("Completed", arrState);
                    Assert.Contains(arrState, s => s.StartsWith("Communication Error") && s.Contains("(-79)"));
                }
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void CancelDropsTheLinkOfAScaleStillWaitingForItsAnswer()
        {
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            int nSilentPort = ((IPEndPoint)silent.LocalEndpoint).Port;
            int nBytes = 0;
            bool bClosed = false;
            System.Threading.Thread reader = new System.Threading.Thread(() =>
            {
                try
                {
                    using (TcpClient peer = silent.AcceptTcpClient())
                    {
                        peer.ReceiveTimeout = 10000;
                        byte[] buf = new byte[4096];
                        int n;
                        while ((n = peer.GetStream().Read(buf, 0, buf.Length)) > 0)
                            nBytes += n;
                        bClosed = true;
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            reader.Start();
            try
            {
                ShowMain().Dispose();
                StoreScale(nSilentPort);
                Sql("INSERT INTO Department (Code, Speedkey, DeptName) VALUES (1, 1, 'Meat')");
                frmMain frm = ShowMain();

                // Cancel once the request is in; the dialog stays open until the link is dropped.
                int nAtCancel = -1;
                ToolStripDropDownButton tsd = (ToolStripDropDownButton)Find<ToolStrip>(frm, "tsMain").Items["tsdTransfer"];
                ToolStripMenuItem menu = (ToolStripMenuItem)tsd.DropDownItems["tsmiDEPARTMENT"];
                string[] arrState = Transfer(() => menu.DropDownItems["tsmiDEPARTMENTDownload"].PerformClick(),
                    () => { nAtCancel = nBytes; return nBytes > 0; }, () => bClosed);

                Assert.Equal(new[] { "Canceled" }, arrState);
                Assert.True(bClosed);
                Assert.Equal(nAtCancel, nBytes);
            }
            finally
            {
                silent.Stop();
                reader.Join(11000);
            }
        }
        [Fact]
        public void PluImagesGoToA7200OverFtp()
        {
            string strRoot = Path.Combine(Path.GetTempPath(), "comm-ftp-" + Guid.NewGuid().ToString("N"));
            string strLocal = Path.Combine(Path.GetTempPath(), "comm-img-" + Guid.NewGuid().ToString("N") + ".bmp");
            Directory.CreateDirectory(Path.Combine(strRoot, "image"));
            File.WriteAllText(strLocal, "BM-apple");
            int nPort = FreeUdpPort();
            Process ftpd = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d {1} -u \"<FTP_USER>\" -P \"<FTP_PASSWORD>\"", nPort, strRoot)) { UseShellExecute = false, RedirectStandardError = true });
            ftpd.ErrorDataReceived += (s, e) => { };
            ftpd.BeginErrorReadLine();
            try
            {
                Assert.True(IOLibSupport.WaitFor(() => { try { new TcpClient("127.0.0.1", nPort).Close(); return true; } catch (SocketException) { return false; } }));
                ShowMain().Dispose();
                Sql("INSERT INTO Scale (CommType, IPAddress, TCPPort, ScaleName, Model, ModelType, Ver1, Ver2, Country, Category, Timeout, Retry) VALUES (1, '127.0.0.1', @p0, 'S7200', 'CL7200', 1, '3.01.1', '1.8', 3, 0, 3000, 3)", nPort);
                frmMain frm = ShowMain();

                string[] arrState = Transfer(() => Comm(frm).SendTransData(TransType.Download, DataType.PLUIMAGE, new[] { new Plu_image { strName = strLocal } }));

                Assert.Equal("BM-apple", File.ReadAllText(Path.Combine(strRoot, "image", Path.GetFileName(strLocal))));
                Assert.Equal(new[] { "Completed" }, arrState);
            }
            finally
            {
                ftpd.Kill();
                ftpd.WaitForExit(5000);
                Directory.Delete(strRoot, true);
                File.Delete(strLocal);
            }
        }
    }
}
