using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using AlteVik.AppDefines;
using CASUC;
using CommManager;
using Xunit;
using static Tests.CommManagerTests;
using static Tests.MainProgramSupport;

namespace Tests
{
    /// <summary>
    /// Sales reports, Cancel, and a scale that does not answer, through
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
                string[] arrState = Transfer(() => TransferMenu(frm, "DEPARTMENT", "Download").PerformClick(),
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
    }
}
