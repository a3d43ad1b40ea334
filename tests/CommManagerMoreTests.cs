/*
 * Exercises two failure paths of a transfer started from the main window's menu: a scale whose
 * port accepts TCP connections but never answers, and Cancel pressed while a request still waits
 * for its reply. Both tests reuse the helpers of CommManagerTests and MainProgramSupport, reset
 * settings before and after each test, and dispose every form left open.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using CASUC;
using Xunit;
using static Tests.CommManagerTests;
using static Tests.MainProgramSupport;

namespace Tests
{
    /// <summary>
    /// Cancel, and a scale that does not answer, through the AppCommManager the main window
    /// creates and its dialog (driven from a timer).
    /// </summary>
    public class CommManagerMoreTests : IDisposable
    {
        public CommManagerMoreTests()
        {
            ResetSettings();
        }

        public void Dispose()
        {
            // ToList copies the open forms first, because disposing a form removes it from
            // Application.OpenForms while that collection would still be enumerated.
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                open.Dispose();
            ResetSettings();
        }

        [Fact]
        public void AScaleThatDoesNotAnswerFailsWhileTheOtherFinishes()
        {
            int nPort = FreeUdpPort();
            // Port 0 lets the system pick a free port; connections to it queue in the listener's
            // backlog, but nothing here accepts or answers them, so that scale never replies.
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

                    // There is one row per stored scale; the assertions don't fix which row gets
                    // which state, only that one completed and the other failed with the code -79.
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
            // The reader accepts the single connection and counts every byte the application sends
            // until the link is closed, which sets bClosed; a 10 s receive timeout or any error
            // ends the thread with bClosed still false.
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
                // Select All can't change the ticks of the running transfer, and can again after it.
                int nAtCancel = -1;
                bool bSelectAllRunning = true, bSelectAllAfter = false;
                // First throws if no transfer dialog is open, so this is only called from
                // Transfer's callbacks, which run only while the dialog exists.
                Func<bool> selectAll = () => Find<CheckBox>(Application.OpenForms.Cast<Form>().First(f => f is CommManager.frmTransmit), "chkCheckAll").Enabled;
                // cancelWhen fires once the first request bytes have arrived, recording the byte
                // count and the Select All state at that moment; closeWhen keeps the dialog open
                // until the reader has seen the link closed.
                string[] arrState = Transfer(() => TransferMenu(frm, "DEPARTMENT", "Download").PerformClick(),
                    () => { nAtCancel = nBytes; bSelectAllRunning = selectAll(); return nBytes > 0; }, () => { bSelectAllAfter = selectAll(); return bClosed; });

                Assert.Equal(new[] { "Canceled" }, arrState);
                Assert.True(bClosed);
                // Equal counts show that nothing more was sent after Cancel was pressed.
                Assert.Equal(nAtCancel, nBytes);
                Assert.False(bSelectAllRunning);
                Assert.True(bSelectAllAfter);
            }
            finally
            {
                silent.Stop();
                // The join waits a little longer than the reader's 10 s receive timeout, so the
                // thread has ended before the next test starts.
                reader.Join(11000);
            }
        }
    }
}
