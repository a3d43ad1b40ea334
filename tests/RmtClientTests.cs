/*
 * Drives the remote keypad window end to end: each test either writes RmtClient.cfg through
 * CfgManger or edits the scale list in the window, then opens frmMain, works its controls by name
 * and checks what arrives on a loopback TcpListener, in the status label, in the print preview or
 * in the saved file. The constructor and Dispose both delete the config file, so every test starts
 * with no file and leaves none. Tests that need a scale save the file before ShowMain. Listeners
 * bind port 0, so the system picks a free port and no two tests collide.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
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
        /// <summary>
        /// Full path of the config file, taken from CfgManger's own ConfigPath and ConfigFile so it
        /// is the same file the window reads and writes.
        /// </summary>
        readonly string m_strCfgFile;

        public RmtClientTests()
        {
            // Deleting here clears a file left by a run that ended before Dispose; File.Delete
            // does nothing when the file is absent, so a clean start costs nothing.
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

        /// <summary>
        /// Searches the whole control tree, nested panels included, and takes the first match; an
        /// unknown name throws IndexOutOfRangeException and a control of another type throws
        /// InvalidCastException, either of which fails the test at that line.
        /// </summary>
        static T Find<T>(Form frm, string strName) where T : Control
        {
            return (T)frm.Controls.Find(strName, true)[0];
        }

        /// <summary>
        /// Show raises the form's Load, and one DoEvents lets the queued layout and paint messages
        /// run, so controls are in place before a test touches them.
        /// </summary>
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
            // Port 0 makes the system choose a free loopback port, read back from LocalEndpoint
            // after Start and written into the config.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            SaveOneScale(((IPEndPoint)listener.LocalEndpoint).Port, 0x5A);
            using (frmMain frm = ShowMain())
            {
                // The accept comes after the click, so the click itself must open the connection;
                // the listener's backlog holds it until AcceptTcpClient takes it.
                Find<Button>(frm, "btnKey27").PerformClick();
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    byte[] arrRecv = new byte[4];
                    // A 4-byte buffer with an expected count of 1 shows the key press sends a
                    // single byte, the key code, and nothing else in that first read.
                    Assert.Equal(1, peer.GetStream().Read(arrRecv, 0, 4));
                    Assert.Equal(0x5A, arrRecv[0]);
                }
            }
            listener.Stop();
        }

        [Fact]
        public void ScaleListEditedInTheWindowIsReadBackOnTheNextStart()
        {
            // Adds two scales through the form, edits one, deletes the other and saves, then reads
            // the file back with a fresh CfgManger as the next start would.
            using (frmMain frm = ShowMain())
            {
                Find<TextBox>(frm, "txtIP").Text = "127.0.0.1";
                Find<TextBox>(frm, "txtPort").Text = "20304";
                Find<TextBox>(frm, "txtName").Text = "Deli 1";
                Find<TextBox>(frm, "txtK07").Text = "0x21";
                Find<Button>(frm, "btnAdd").PerformClick();
                // Only port and name change while the IP stays; the second Add makes a second
                // entry, so entries differ by port as well as IP.
                Find<TextBox>(frm, "txtPort").Text = "20305";
                Find<TextBox>(frm, "txtName").Text = "Deli 2";
                Find<TextBox>(frm, "txtK27").Text = "0x5A";
                Find<Button>(frm, "btnAdd").PerformClick();
                // Same IP and port as the previous Add with only the name changed; one delete
                // leaving exactly one scale shows this Add updated the 20305 entry instead of
                // adding a third.
                Find<TextBox>(frm, "txtName").Text = "Deli 2 renamed";
                Find<Button>(frm, "btnAdd").PerformClick();
                ListBox lstScales = Find<ListBox>(frm, "lstScales");
                // Selecting a list row loads that scale back into the edit fields, so txtK07 shows
                // the first scale's 0x21 again.
                lstScales.SelectedIndex = 0;
                Assert.Equal("0x21", Find<TextBox>(frm, "txtK07").Text);
                // Deletes the selected row, the 20304 scale, before saving.
                Find<Button>(frm, "btnDel").PerformClick();
                Find<Button>(frm, "btnSave").PerformClick();
            }
            CfgManger cfg = new CfgManger();
            Assert.Equal(1, cfg.LoadConfigFile());
            Assert.Equal(20305, cfg.m_lstScales[0].ScalePort);
            Assert.Equal("Deli 2 renamed", cfg.m_lstScales[0].ScaleName);
            // The text 0x21 or 0x5A typed into a key field is stored as that byte; txtK27 maps to
            // row 2, column 7, the same cell SaveOneScale sets.
            Assert.Equal(0x5A, cfg.m_lstScales[0].GetKeyset(2, 7));
        }

        [Fact]
        public void PrintViewPreviewsAPageOfTheSelectedScale()
        {
            // Nothing listens on 20304; only the saved scale's name and keys matter for the print
            // view.
            SaveOneScale(20304, 0x5A);
            PrintDocument doc = null;
            using (frmMain frm = ShowMain())
            using (Timer timer = new Timer { Interval = 200 })
            {
                // The preview dialog is modal, so PerformClick does not return while it is open;
                // this timer ticks on the same message loop, keeps the dialog's Document and
                // closes it, which lets PerformClick return with doc already set.
                timer.Tick += (s, e) =>
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        if (open is PrintPreviewDialog)
                        {
                            doc = ((PrintPreviewDialog)open).Document;
                            open.Close();
                            // Stopping at the first hit keeps the timer from closing anything
                            // later.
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
            // A PreviewPrintController renders the pages to in-memory images rather than a
            // printer, so the printed page can be inspected as a bitmap.
            PreviewPrintController preview = new PreviewPrintController();
            doc.PrintController = preview;
            doc.Print();
            Assert.Single(preview.GetPreviewPageInfo());
            // Each printed line's width: the header, then rows 0-2 with 8 keys and rows 3-8 with 14.
            Bitmap page = new Bitmap(preview.GetPreviewPageInfo()[0].Image);
            List<int> lstWidths = new List<int>();
            // Rows with pixels darker than brightness 0.5 are inked; a run of consecutive inked
            // rows is one printed line, whose width is the largest span from first to last inked
            // pixel. nLastInk starts at -2 so that an inked row 0 still opens a line, since -2 < 0
            // - 1.
            for (int y = 0, nLastInk = -2; y < page.Height; y++)
            {
                int[] arrInk = Enumerable.Range(0, page.Width).Where(x => page.GetPixel(x, y).GetBrightness() < 0.5f).ToArray();
                if (arrInk.Length > 0)
                {
                    // At least one blank row since the last inked row opens a new line with width
                    // 0; the next line widens it.
                    if (nLastInk < y - 1)
                    {
                        lstWidths.Add(0);
                    }
                    lstWidths[lstWidths.Count - 1] = Math.Max(lstWidths.Last(), arrInk.Last() - arrInk.First());
                    nLastInk = y;
                }
            }
            Assert.Equal(10, lstWidths.Count);
            // Widths 1-3 are the short rows and 4-9 the long ones; the widest short row must be
            // under 70% of the narrowest long row, for example 280 against 420 passes since 420 ×
            // 0.7 = 294, and a failure prints all widths.
            Assert.True(lstWidths.GetRange(1, 3).Max() < lstWidths.GetRange(4, 6).Min() * 0.7, String.Join(" ", lstWidths));
        }

        [Fact]
        public void KeyPressWithoutScaleOrAnswerIsReportedInTheWindow()
        {
            // With no config file there is no scale, so the key press only reports in the status
            // label.
            using (frmMain frm = ShowMain())
            {
                Find<Button>(frm, "btnKey27").PerformClick();
                Assert.Equal("No scale selected", Find<Label>(frm, "lblStatus").Text);
            }
            // Binding and at once stopping a listener gives a port that was free a moment ago and
            // now has nothing listening, so the connect fails.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int nPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            SaveOneScale(nPort, 0x5A);
            using (frmMain frm = ShowMain())
            {
                Find<Button>(frm, "btnKey27").PerformClick();
                // The status begins with the scale's address and port, then the failure text.
                Assert.StartsWith("127.0.0.1:" + nPort + " does not answer", Find<Label>(frm, "lblStatus").Text);
            }
        }

        [Fact]
        public void KeysGoToTheChosenScaleAfterADeleteInTheList()
        {
            // Three listening scales named SA, SB and SC, each on its own free port; "ABC"[i]
            // picks the letter.
            CfgManger cfg = new CfgManger();
            TcpListener[] arrScales = new TcpListener[3];
            for (int i = 0; i < 3; i++)
            {
                arrScales[i] = new TcpListener(IPAddress.Loopback, 0);
                arrScales[i].Start();
                cfg.m_lstScales.Add(new CfgScale { ScaleIP = "127.0.0.1", ScalePort = ((IPEndPoint)arrScales[i].LocalEndpoint).Port, ScaleName = "S" + "ABC"[i] });
            }
            // Saved before ShowMain, so the window opens with the second scale, SB, chosen.
            cfg.m_clCommon.DispScale = 1;
            cfg.SaveConfigFile();
            using (frmMain frm = ShowMain())
            {
                // SB is chosen; delete SA in the list and press a key.
                Find<ListBox>(frm, "lstScales").SelectedIndex = 0;
                // Deleting index 0 shifts SB to the list's first row and SC to its second; the
                // checks prove the key went by scale rather than by the old index.
                Find<Button>(frm, "btnDel").PerformClick();
                Find<Button>(frm, "btnKey27").PerformClick();
                Assert.StartsWith("SB ", Find<ComboBox>(frm, "cmbScale").Text);
                // cfg here is the test's own unchanged list, so index 1 is still SB's port; the
                // connect completes through the listener's backlog without an accept.
                Assert.EndsWith("127.0.0.1:" + cfg.m_lstScales[1].ScalePort, Find<Label>(frm, "lblStatus").Text);
            }
            Array.ForEach(arrScales, l => l.Stop());
        }

        [Fact]
        public void ScaleChoiceOpensOnTheFirstClickAfterAScaleIsAdded()
        {
            // After an Add, one simulated click must drop the scale choice open at once.
            using (frmMain frm = ShowMain())
            {
                Find<TextBox>(frm, "txtIP").Text = "127.0.0.1";
                Find<TextBox>(frm, "txtPort").Text = "20304";
                Find<TextBox>(frm, "txtName").Text = "Deli 1";
                Find<Button>(frm, "btnAdd").PerformClick();
                // A click on the scale choice: mouse down and up.
                ComboBox cmbScale = Find<ComboBox>(frm, "cmbScale");
                MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 10, 5, 0);
                // OnMouseDown and OnMouseUp are protected, so they are called by reflection; being
                // virtual, the call runs ComboBox's own override.
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cmbScale, new object[] { click });
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cmbScale, new object[] { click });
                Application.DoEvents();
                Assert.True(cmbScale.DroppedDown);
                cmbScale.DroppedDown = false;
                // The chosen text is the name followed by address:port in brackets.
                Assert.Equal("Deli 1 (127.0.0.1:20304)", cmbScale.Text);
            }
        }

        [Fact]
        public void WholeKeypadAndPrintViewShowAtTheStartSize()
        {
            using (frmMain frm = ShowMain())
            {
                Panel pnlKey = Find<Panel>(frm, "pnlKey");
                // The visible keypad is the panel's client area cut to the form's client area,
                // both in screen coordinates; each named button must lie wholly inside it at the
                // default window size, so none is clipped by either edge.
                Rectangle rcShown = Rectangle.Intersect(pnlKey.RectangleToScreen(pnlKey.ClientRectangle), frm.RectangleToScreen(frm.ClientRectangle));
                foreach (string strKey in new[] { "btnKey80", "btnKey8D", "PRT_View" })
                {
                    Button btn = Find<Button>(frm, strKey);
                    Assert.True(rcShown.Contains(btn.RectangleToScreen(btn.ClientRectangle)), strKey);
                }
            }
        }
    }
}
