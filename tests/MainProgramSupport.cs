using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using AlteVik;
using CASUC;

namespace Tests
{
    /// <summary>
    /// The main program as Program starts it (frmMain hosting the scale setup panel), its settings and
    /// database beside ScaleManager.exe, and the stand-in scale (stubs/scale.py) on loopback ports.
    /// </summary>
    static class MainProgramSupport
    {
        /// <summary>
        /// Fresh settings (link type TCP/IP, scan aimed at the given loopback UDP port) and no database.
        /// </summary>
        public static void ResetSettings(int nNetType = 1, int nScanPort = 20304, int nExtNetwork = 0)
        {
            // Format index 0 is the link type, 1 the scan port and 2 the external network flag.
            File.WriteAllText(AppPath.AppConfigFilePath, string.Format(
                "[START_UP]\nNET_TYPE={0}\nCOUNTRY=UN\nEXTERNAL_NETWORK={2}\n[SCAN]\nADDRESS=127.0.0.1\nPORT={1}\n", nNetType, nScanPort, nExtNetwork));
            // A test may replace the database file with a directory of the same name to make
            // opening fail; that directory is removed first, and File.Delete then does nothing if
            // no file is left.
            if (Directory.Exists(AppPath.AppMainDBFile))
                Directory.Delete(AppPath.AppMainDBFile);
            File.Delete(AppPath.AppMainDBFile);
        }

        public static frmMain ShowMain()
        {
            frmMain frm = new frmMain();
            frm.Show();
            // Runs the messages queued by showing the form before the test touches its controls.
            Application.DoEvents();
            return frm;
        }

        public static T Find<T>(Control parent, string strName) where T : Control
        {
            // Searches all nested controls and takes the first match; a wrong name throws rather
            // than returning null.
            return (T)parent.Controls.Find(strName, true)[0];
        }

        public static DataGridView Grid(frmMain frm)
        {
            return Find<DataGridView>(frm, "ScaleDataList");
        }

        /// <summary>
        /// A mouse click on a control that has no PerformClick (a check box).
        /// </summary>
        public static void Click(Control control)
        {
            // OnClick is protected, so it is called by reflection; for a check box it toggles the
            // check and raises Click as a user click would.
            control.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// A mouse click in the middle of a grid cell: the grid takes the focus, the button goes down and up there.
        /// </summary>
        public static void ClickCell(DataGridView grid, int nColumn, int nRow)
        {
            System.Drawing.Rectangle rect = grid.GetCellDisplayRectangle(nColumn, nRow, false);
            // The point is the cell's centre in grid coordinates; the cell must be on screen,
            // since an off-screen cell gives an empty rectangle.
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, rect.X + rect.Width / 2, rect.Y + rect.Height / 2, 0);
            // Focus comes first, so the grid treats the press as a click into the cell and can
            // start editing there.
            grid.Focus();
            foreach (string strMethod in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(DataGridView).GetMethod(strMethod, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { e });
            Application.DoEvents();
        }

        /// <summary>
        /// Clicks a combo cell and picks the item from the list it opens.
        /// </summary>
        public static void PickInCell(DataGridView grid, int nColumn, int nRow, string strItem)
        {
            ClickCell(grid, nColumn, nRow);
            // Works only on a combo cell: after the click, the editing control is that cell's
            // ComboBox.
            ComboBox combo = (ComboBox)grid.EditingControl;
            combo.SelectedItem = strItem;
            // Setting SelectedItem in code does not raise SelectionChangeCommitted, so it is
            // raised here as a user's pick would raise it.
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(combo, new object[] { EventArgs.Empty });
        }

        public static void Save(frmMain frm)
        {
            Find<ToolStrip>(frm, "tsMain").Items["tsbSave"].PerformClick();
        }

        public static string Status(frmMain frm)
        {
            return Find<StatusStrip>(frm, "ssMain").Items["tslMessage"].Text;
        }

        /// <summary>
        /// Pumps the window's messages until done() or the time is up.
        /// </summary>
        public static bool Pump(Func<bool> done, int ms = 15000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // Polls every 20 ms and pumps messages each time, so callbacks posted to the UI thread
            // run; done is checked once more at the end so a result reached on the last pass
            // counts.
            while (!done() && sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        /// <summary>
        /// Answers the next message box (or dialog) that opens with the button of that text, from a timer.
        /// </summary>
        public static System.Windows.Forms.Timer Answer(string strButton, Action<Form> before = null)
        {
            // A forms timer ticks on the UI thread, including inside the message loop a modal
            // dialog runs, so it can press the button while the caller is blocked in Close or
            // PerformClick.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Copied to a list because clicking the button closes a form and changes
                // OpenForms.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!open.Modal)
                        continue;
                    // Ampersands are dropped so that a mnemonic such as &Yes matches Yes.
                    Button btn = AllControls(open).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == strButton);
                    if (btn != null)
                    {
                        // Stopped before clicking so that only one dialog is answered.
                        timer.Stop();
                        // before gets the dialog so it can fill its fields ahead of the click.
                        if (before != null)
                            before(open);
                        btn.PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
            // Returned so the caller can dispose it; a timer that never finds its button keeps
            // ticking until then.
            return timer;
        }

        static IEnumerable<Control> AllControls(Control parent)
        {
            // Depth first: each control, then everything inside it.
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in AllControls(c))
                    yield return d;
            }
        }

        public static int FreeUdpPort()
        {
            // Binding port 0 makes the system pick a free port; it is released on return, so
            // another program could take it before the test binds it.
            using (UdpClient u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)u.Client.LocalEndPoint).Port;
        }
    }

    /// <summary>
    /// stubs/scale.py on 127.0.0.1, its log lines collected.
    /// </summary>
    sealed class StandInScale : IDisposable
    {
        readonly Process m_proc;
        /// <summary>
        /// Written from the process's output events and read by the test, so every access locks it.
        /// </summary>
        readonly List<string> m_lstLog = new List<string>();
        public readonly int TcpPort;

        public StandInScale(int nTcpPort, int nUdpPort = 0, string strModel = "5200", string strMore = "")
        {
            TcpPort = nTcpPort;
            string strDir = Path.GetDirectoryName(typeof(StandInScale).Assembly.Location);
            // Walks up from the test assembly's folder until a folder holds stubs/scale.py, which
            // then becomes the working directory.
            while (!File.Exists(Path.Combine(strDir, "stubs", "scale.py")))
                strDir = Path.GetDirectoryName(strDir);
            string strArgs = string.Format("stubs/scale.py --host 127.0.0.1 --model {0} --port {1}", strModel, nTcpPort);
            if (nUdpPort != 0)
                strArgs += " --udp-port " + nUdpPort;
            strArgs += " " + strMore;
            // python3 -u keeps the output unbuffered, so log lines arrive as they are printed.
            m_proc = new Process
            {
                StartInfo = new ProcessStartInfo("/usr/bin/python3", "-u " + strArgs)
                {
                    WorkingDirectory = strDir,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                }
            };
            m_proc.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_lstLog) m_lstLog.Add(e.Data); };
            m_proc.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (m_lstLog) m_lstLog.Add(e.Data); };
            m_proc.Start();
            // Reading can begin only after Start; lines from both streams go into m_lstLog.
            m_proc.BeginOutputReadLine();
            m_proc.BeginErrorReadLine();
            // Ready once it logs that it listens or serves the serial line, and also that it
            // answers discovery when a UDP port was asked for; otherwise it throws with the log
            // gathered so far.
            if (!IOLibSupport.WaitFor(() => (Logged("listening on") || Logged("serving the serial line")) && (nUdpPort == 0 || Logged("answering discovery"))))
                throw new InvalidOperationException("stand-in scale did not start: " + string.Join("\n", Log()));
        }

        public string[] Log()
        {
            lock (m_lstLog) return m_lstLog.ToArray();
        }

        public bool Logged(string strText)
        {
            return Log().Any(l => l.Contains(strText));
        }

        public void Dispose()
        {
            // Kill is skipped for a process that has already ended; the wait is capped at 5 s.
            if (!m_proc.HasExited)
                m_proc.Kill();
            m_proc.WaitForExit(5000);
            m_proc.Dispose();
        }
    }
}
