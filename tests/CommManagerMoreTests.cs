using System;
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
    /// A CL7200's images over FTP, Cancel, and a scale that does not answer, through the
    /// AppCommManager the main window creates and its dialog (driven from a timer).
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
        [Fact]
        public void PluImagesGoToA7200OverFtp()
        {
            string strLocal = Path.Combine(Path.GetTempPath(), "comm-img-" + Guid.NewGuid().ToString("N") + ".bmp");
            File.WriteAllText(strLocal, "BM-apple");
            // The main program logs in to a 7200 with the user and password AppCommManager names.
            using (ScaleFtpServer ftp = new ScaleFtpServer("<FTP_USER>", "<FTP_PASSWORD>"))
            {
                ShowMain().Dispose();
                Sql("INSERT INTO Scale (CommType, IPAddress, TCPPort, ScaleName, Model, ModelType, Ver1, Ver2, Country, Category, Timeout, Retry) VALUES (1, '127.0.0.1', @p0, 'S7200', 'CL7200', 1, '3.01.1', '1.8', 3, 0, 3000, 3)", ftp.Port);
                frmMain frm = ShowMain();

                string[] arrState = Transfer(() => Comm(frm).SendTransData(TransType.Download, DataType.PLUIMAGE, new[] { new Plu_image { strName = strLocal } }));

                Assert.Equal("BM-apple", File.ReadAllText(Path.Combine(ftp.Root, "image", Path.GetFileName(strLocal))));
                Assert.Equal(new[] { "Completed" }, arrState);
            }
            File.Delete(strLocal);
        }
    }
}
