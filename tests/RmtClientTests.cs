using System;
using System.Drawing.Printing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using RmtClient;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The remote keypad client's jobs, through frmMain as Program creates it. RmtClient.cfg lies
    /// beside the entry assembly, so each test writes and removes it there.
    /// </summary>
    public class RmtClientTests : IDisposable
    {
        readonly string m_strCfgFile;

        public RmtClientTests()
        {
            CfgManger cfg = new CfgManger();
            m_strCfgFile = Path.Combine(cfg.ConfigPath, cfg.ConfigFile);
            File.Delete(m_strCfgFile);
        }

        public void Dispose()
        {
            File.Delete(m_strCfgFile);
        }

        static void SaveOneScale(int nPort, byte btKey27)
        {
            CfgManger cfg = new CfgManger();
            CfgScale cs = new CfgScale { ScaleIP = "127.0.0.1", ScalePort = nPort, ScaleName = "Deli 1" };
            cs.SetKeyset(2, 7, btKey27);
            cfg.m_lstScales.Add(cs);
            cfg.SaveConfigFile();
        }

        static T Find<T>(Form frm, string strName) where T : Control
        {
            return (T)frm.Controls.Find(strName, true)[0];
        }

        static frmMain ShowMain()
        {
            frmMain frm = new frmMain();
            frm.Show();
            Application.DoEvents();
            return frm;
        }

        [Fact]
        public void KeyPressSendsTheSelectedScalesKeyCode()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            SaveOneScale(((IPEndPoint)listener.LocalEndpoint).Port, 0x5A);
            using (frmMain frm = ShowMain())
            {
                Find<Button>(frm, "btnKey27").PerformClick();
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    byte[] arrRecv = new byte[4];
                    Assert.Equal(1, peer.GetStream().Read(arrRecv, 0, 4));
                    Assert.Equal(0x5A, arrRecv[0]);
                }
            }
            listener.Stop();
        }

        [Fact]
        public void ScaleListEditedInTheWindowIsReadBackOnTheNextStart()
        {
            using (frmMain frm = ShowMain())
            {
                Find<TextBox>(frm, "txtIP").Text = "127.0.0.1";
                Find<TextBox>(frm, "txtPort").Text = "20304";
                Find<TextBox>(frm, "txtName").Text = "Deli 1";
                Find<TextBox>(frm, "txtK07").Text = "0x21";
                Find<Button>(frm, "btnAdd").PerformClick();
                Find<TextBox>(frm, "txtPort").Text = "20305";
                Find<TextBox>(frm, "txtName").Text = "Deli 2";
                Find<TextBox>(frm, "txtK27").Text = "0x5A";
                Find<Button>(frm, "btnAdd").PerformClick();
                Find<TextBox>(frm, "txtName").Text = "Deli 2 renamed";
                Find<Button>(frm, "btnAdd").PerformClick();
                ListBox lstScales = Find<ListBox>(frm, "lstScales");
                lstScales.SelectedIndex = 0;
                Assert.Equal("0x21", Find<TextBox>(frm, "txtK07").Text);
                Find<Button>(frm, "btnDel").PerformClick();
                Find<Button>(frm, "btnSave").PerformClick();
            }
            CfgManger cfg = new CfgManger();
            Assert.Equal(1, cfg.LoadConfigFile());
            Assert.Equal(20305, cfg.m_lstScales[0].ScalePort);
            Assert.Equal("Deli 2 renamed", cfg.m_lstScales[0].ScaleName);
            Assert.Equal(0x5A, cfg.m_lstScales[0].GetKeyset(2, 7));
        }

        [Fact]
        public void PrintViewPreviewsAPageOfTheSelectedScale()
        {
            SaveOneScale(20304, 0x5A);
            PrintDocument doc = null;
            using (frmMain frm = ShowMain())
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        if (open is PrintPreviewDialog)
                        {
                            doc = ((PrintPreviewDialog)open).Document;
                            open.Close();
                            timer.Stop();
                            return;
                        }
                    }
                };
                timer.Start();
                Find<Button>(frm, "PRT_View").PerformClick();
                Assert.Equal("", Find<Label>(frm, "lblStatus").Text);
            }
            Assert.Equal("Deli 1", doc.DocumentName);
            PreviewPrintController preview = new PreviewPrintController();
            doc.PrintController = preview;
            doc.Print();
            Assert.Single(preview.GetPreviewPageInfo());
        }

        [Fact]
        public void KeyPressWithoutScaleOrAnswerIsReportedInTheWindow()
        {
            using (frmMain frm = ShowMain())
            {
                Find<Button>(frm, "btnKey27").PerformClick();
                Assert.Equal("No scale selected", Find<Label>(frm, "lblStatus").Text);
            }
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int nPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            SaveOneScale(nPort, 0x5A);
            using (frmMain frm = ShowMain())
            {
                Find<Button>(frm, "btnKey27").PerformClick();
                Assert.StartsWith("127.0.0.1:" + nPort + " does not answer", Find<Label>(frm, "lblStatus").Text);
            }
        }
    }
}
