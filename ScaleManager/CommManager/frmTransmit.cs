/*
 * Shows a list of scales, lets the user tick which ones take part, and reports a transfer's
 * progress per scale and in total. SetScaleList fills one grid row per ScaleInfo. Start builds
 * m_dicScaleSendInfo from the ticked rows, keyed by strScaleKey and pointing at each row, then
 * raises OnAction with the ticked scales. The handler then calls SetRange, IncreaseProgress or
 * SetProgress, and SetState, possibly from another thread. These marshal to the UI thread and
 * update the row's count and progress cells, the total bar and the taskbar. The run ends once
 * every ticked scale has reported Complete or Fail, or when the user presses Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using AlteVik;
using AlteVik.AppDefines;
using AlteVik.AppScale;
using Microsoft.WindowsAPICodePack.Taskbar;
using DataGridViewProgressbar;

namespace CommManager
{
    /// <summary>
    /// SetScaleList has to run before the form loads, because frmTransmit_Load reads RowCount to
    /// decide whether to tick the only row and auto-start.
    /// </summary>
    public class frmTransmit : Form
    {
        /// <summary>
        /// Mirrors Select All as toggled by chkCheckAll_CheckedChanged; SetDisplayCheckAll reads
        /// this flag, not chkCheckAll.Checked, to choose the caption.
        /// </summary>
        private bool m_isAllChecked = false;
        /// <summary>
        /// Scales as passed to SetScaleList; entry i backs grid row i, which btnStart_Click uses to
        /// pick the ticked ones by row index.
        /// </summary>
        private List<ScaleInfo> m_lstScaleInfo;
        /// <summary>
        /// Null until the first Start, then rebuilt on each Start with one entry per ticked row;
        /// its Count is the number of Complete or Fail results SetState waits for before the run
        /// ends.
        /// </summary>
        private Dictionary<string, CSendInfo> m_dicScaleSendInfo;

        /// <summary>
        /// Used only to send PBM_SETSTATE to prgTotal's native handle; wParam carries the bar state
        /// and lParam is always 0.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 SendMessage(IntPtr hWnd, UInt32 Msg, UInt32 wParam, UInt32 lParam);

        /// <summary>
        /// Common-controls message WM_USER + 16, which sets a progress bar's state.
        /// </summary>
        private const int PBM_SETSTATE = 1040;
        /// <summary>
        /// Bar states passed as wParam; SetTotalProgressbarState maps the States enum onto these
        /// three.
        /// </summary>
        private const int PBST_NORMAL = 1;
        private const int PBST_ERROR = 2;
        private const int PBST_PAUSED = 3;

        private int m_curMinimum = 0;
        /// <summary>
        /// Stays 0 until SetRange runs; 0 or less means no known total, so colCount shows a bare
        /// number and colProgress is not moved.
        /// </summary>
        private int m_curMaximum = 0;

        //Window Taskbar Manager
        private TaskbarManager windowsTaskbar;
        /// <summary>
        /// True from Start until the last SetState result or a Cancel; SetState ignores calls while
        /// it is false, and the click handlers refuse to change ticks while it is true.
        /// </summary>
        private bool m_isWorking = false;
        private bool m_useMultiUpload = false;
        private bool isReport = false;

        /// <summary>
        /// Read once in the constructor to decide whether taskbar progress is used.
        /// </summary>
        System.OperatingSystem os = Environment.OSVersion;
        
        /// <summary>
        /// Holds the enum's zero value until SetTransType runs; it decides tick behaviour, the
        /// count format, whether colProgress moves and whether the total bar runs as a marquee.
        /// </summary>
        private TransType m_curTrasnType;

        /// <summary>
        /// Guards every windowsTaskbar call, because windowsTaskbar is left null when this is
        /// false.
        /// </summary>
        private bool m_isTaskbarSupport;

        private System.ComponentModel.IContainer components = null;
        private DataGridView grdList;
        private Button btnStart;
        private DataGridViewProgressColumn dataGridViewProgressColumn1;
        private Label lblTotalPercent;
        private ProgressBar prgTotal;
        private Label lblSelected;
        private Label lblComplete;
        private Label lblFail;
        private Label lblCountSelect;
        /// <summary>
        /// lblCountOK and lblCountNG double as the run's result counters: SetState and SetWorkState
        /// parse their text back into integers.
        /// </summary>
        private Label lblCountOK;
        private Label lblCountNG;
        private Panel panel1;
        private CheckBox chkCheckAll;
        private Label label4;
        private Label label5;
        private Panel panel2;
        private Button btnClose;
        private StatusStrip StatusMain;
        private ToolStripStatusLabel lblStatusLogo;
        private ToolStripStatusLabel toolStripStatusLabel1;
        /// <summary>
        /// Code addresses columns by Name; grdList_CellClick also treats column index 0 as
        /// colCheck, which holds because of the AddRange order in InitializeComponent.
        /// </summary>
        private DataGridViewCheckBoxColumn colCheck;
        private DataGridViewTextBoxColumn colID;
        private DataGridViewTextBoxColumn colIP;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewProgressColumn colProgress;
        private DataGridViewTextBoxColumn colCount;
        private DataGridViewTextBoxColumn colState;


        #region Event 선언
        /// <summary>
        /// Raised with Start and the ticked scales, with Cancel, and with Close on every form
        /// close; the calls make no null check.
        /// </summary>
        public event delAction OnAction;
        /// <summary>
        /// Only Start passes lstScaleInfo; Cancel and Close leave it at its null default.
        /// </summary>
        public delegate void delAction(Action StartCancel, List<ScaleInfo> lstScaleInfo = null);
        #endregion

        /// <summary>
        /// Per-scale transfer state, kept by scale key: the grid row it drives and the count sent
        /// so far.
        /// </summary>
        private class CSendInfo
        {
            /// <summary>
            /// The same value as this entry's dictionary key, ScaleInfo.strScaleKey.
            /// </summary>
            public string strKey;
            /// <summary>
            /// Grid row of this scale, taken when Start builds the dictionary.
            /// </summary>
            public int nListIndex;
            /// <summary>
            /// Progress count, starting at 0: IncreaseProgress adds one, SetProgress overwrites it,
            /// and Complete lifts it to m_curMaximum. In DeleteAll mode it is read as a percent.
            /// </summary>
            public int nSendNextIndex;
        }

        /// <summary>
        /// Signatures match SetState and UpdateProgress, so each can re-invoke itself through
        /// Control.Invoke on the UI thread.
        /// </summary>
        private delegate void ShowStateDelegate(string key, SendState state, string text);
        private delegate void UpdateProgressDelegate(CSendInfo clSendInfo);

        public frmTransmit()
        {
            // InitStateControls runs before any rows exist, so at this point it only resets the
            // labels and the total bar.
            InitializeComponent();
            InitStateControls();
            // Labels the static controls; SetWorkState and SetDisplayCheckAll later change the
            // btnStart and chkCheckAll captions.
            LoadCaption();
            // The form subscribes to a static event and never unsubscribes, so the event keeps the
            // form reachable after it closes.
            AppCommManager.SetSelectCheckbox += SetSelectCheckbox;

            // SetWorkState(false) parses lblCountOK, which InitStateControls has just set to "0",
            // so it must follow that call.
            SetWorkState(false);


            // The taskbar progress API needs Windows 7, which is version 6.1; older systems skip
            // every taskbar call.
            if (os.Version.Major > 6 || (os.Version.Major == 6 && os.Version.Minor >= 1))
            {
                //%Window 7 이상
                windowsTaskbar = TaskbarManager.Instance;
                m_isTaskbarSupport = true;
            
            }

        }

        private void LoadCaption()
        {
            this.lblSelected.Text = AppFunctions.GetCaption(AppCaptionCategory.MENU_DATA_TRANSFER, "SELLECTED", "Selected:");
            this.lblComplete.Text = AppFunctions.GetCaption(AppCaptionCategory.MENU_DATA_TRANSFER, "COMPLETE", "Complete:");
            this.lblFail.Text = AppFunctions.GetCaption(AppCaptionCategory.MENU_DATA_TRANSFER, "FAIL", "Fail:");
            this.btnStart.Text = AppFunctions.GetCaption(AppCaptionCategory.MENU_DATA_TRANSFER, "START", "Start");
            this.btnClose.Text = AppFunctions.GetCaption(AppCaptionCategory.MENU_DATA_TRANSFER, "CLOSE", "Close");
            this.chkCheckAll.Text = AppFunctions.GetCaption(AppCaptionCategory.MENU_DATA_TRANSFER, "SELECT_ALL", "Select All");
        }

        /// <summary>
        /// Setting this reapplies the current transfer type so column and checkbox visibility
        /// follow the new mode; it only ever hides them and never makes them visible again.
        /// </summary>
        public bool UseMultiUpload
        {
            set
            {
                m_useMultiUpload = value;
                SetTransType(m_curTrasnType);

            }
            get
            {
                return m_useMultiUpload;
            }

        }

        /// <summary>
        /// A single upload hides Select All and the per-scale progress column, because only one
        /// scale can be checked.
        /// </summary>
        public void SetTransType(TransType type)
        {
            // Stored first, because UpdateProgress, SetWorkState and the tick handlers all branch
            // on it later.
            m_curTrasnType = type;
            switch (type)
            {
                case TransType.Upload:
                case TransType.UploadAll:
                    if (!m_useMultiUpload)
                    {
                        chkCheckAll.Visible = false;
                        this.grdList.Columns["colProgress"].Visible = false;

                    }
                    break;
                // Download, DeleteOne and other types leave the controls as they are.
                case TransType.Download:
                    break;
                case TransType.DeleteOne:
                    break;
                default:
                    break;
            }

        }

        private void InitControls()
        {
            
        }

        #region Method
        public void IncreaseProgress(string key)
        {
            // Keys not part of the current run are ignored. m_dicScaleSendInfo is only created on
            // Start, so this throws if called before the first start.
            if (!m_dicScaleSendInfo.ContainsKey(key))
            {
                return;
            }

            // The count changes on the calling thread before UpdateProgress marshals; only the
            // display work goes through Invoke.
            m_dicScaleSendInfo[key].nSendNextIndex++;

            UpdateProgress(m_dicScaleSendInfo[key]);
        }

        /// <summary>
        /// Redraws a scale's row from its stored count and the current range, without changing the
        /// count.
        /// </summary>
        public void SetProgress(string key)
        {
            if (!m_dicScaleSendInfo.ContainsKey(key))
            {
                return;
            }
            UpdateProgress(m_dicScaleSendInfo[key]);
        }

        public void SetProgress(string key, int value)
        {
            if (!m_dicScaleSendInfo.ContainsKey(key))
            {
                return;
            }

            // Overwrites the count rather than adding to it; a value above m_curMaximum shows as
            // such in colCount, while colProgress is capped at 100.
            m_dicScaleSendInfo[key].nSendNextIndex = value;

            UpdateProgress(m_dicScaleSendInfo[key]);
        }

        /// <summary>
        /// Sets the expected count per scale for the next updates; 0 or less means unknown, which
        /// shows a bare count.
        /// </summary>
        public void SetRange(int minimum, int maximum)
        {
            m_curMinimum = minimum;
            m_curMaximum = maximum;
        }

        /// <summary>
        /// Shows or hides colCount.
        /// </summary>
        public void ShowCount(bool value)
        {
            this.grdList.Columns["colCount"].Visible = value;
        }

        public void SetState(string key, SendState state, string message)
        {
            //Sync 모드일 경우 처리하지 않음.
            if (!m_isWorking)
            {
                return;
            }

            if (!m_dicScaleSendInfo.ContainsKey(key))
            {
                return;
            }

            // Scale callbacks may come from a worker thread; the call is marshalled to the UI
            // thread before any control is touched. Invoke blocks the caller until the UI has
            // applied it.
            if (this.InvokeRequired)
            {
                ShowStateDelegate d = new ShowStateDelegate(SetState);
                Invoke(d, new object[] { key, state, message });
                return;
            }

            CSendInfo clInfo = m_dicScaleSendInfo[key];

            // Totals are kept in the labels themselves, which InitStateControls resets to "0" at
            // each start.
            int nCompleteCount = Convert.ToInt32(lblCountOK.Text);
            int nFailCount = Convert.ToInt32(lblCountNG.Text);

            // The message is written for any state, but only Complete and Fail change the
            // counters, so other states never end the run.
            this.grdList.Rows[clInfo.nListIndex].Cells["colState"].Value = message;

            switch (state)
            {
                case SendState.Complete:
                    // With a known maximum, a completed scale is forced to show the full count
                    // even if the last increments were not reported.
                    if (m_curMaximum > 0)
                    {
                        clInfo.nSendNextIndex = m_curMaximum;
                    }
                    UpdateProgress(clInfo);
                    nCompleteCount++;
                    break;
                case SendState.Fail:
                    // A failed row gets a tinted background and a red bar; InitStateControls
                    // restores white and green at the next Start.
                    this.grdList.Rows[clInfo.nListIndex].DefaultCellStyle.BackColor = Color.LightCoral;
                    SetGridProgressColor(clInfo.nListIndex, Color.FromArgb(218, 38, 38));
                    nFailCount++;
                    break;
                default:
                    break;
            }

            lblCountNG.Text = nFailCount.ToString();
            lblCountOK.Text = nCompleteCount.ToString();

            // Fires once every selected scale has reported Complete or Fail; the counters are read
            // back from the label text, so those labels must only ever hold integers.
            if (nFailCount + nCompleteCount == m_dicScaleSendInfo.Count)
            {
                if (nFailCount > 0)
                {
                    lblTotalPercent.ForeColor = Color.Red;
                    SetTotalProgressbarState(States.Error);
                }

                // Only a fully successful run swaps Start for Close and drops the unchecked rows;
                // any failure keeps the list so the user can retry.
                if (nCompleteCount == m_dicScaleSendInfo.Count)
                {
                    btnClose.Visible = true;
                    btnStart.Visible = false;
                    chkCheckAll.Visible = false;
                    colCheck.Visible = false;

                    //선택하지 않은 저울 리스트 제거
                    for (int i = grdList.RowCount - 1; i >= 0; i--)
                    {
                        if (!Convert.ToBoolean(grdList.Rows[i].Cells["colCheck"].Value))
                        {
                            grdList.Rows.RemoveAt(i);
                        }
                    }

                }

                // Ends the run; in upload modes this also stops the marquee and shows the bar full
                // if any scale completed.
                SetWorkState(false);
            }
        }

        private void UpdateProgress(CSendInfo clSendInfo)
        {
            // Same thread marshalling as SetState; IncreaseProgress and both SetProgress overloads
            // reach the grid through here.
            if (this.InvokeRequired)
            {
                UpdateProgressDelegate d = new UpdateProgressDelegate(UpdateProgress);
                Invoke(d, new object[] { clSendInfo });
                return;
            }

            if (m_curMaximum > 0)
            {
                // In DeleteAll mode nSendNextIndex is shown as a percent rather than as a count
                // out of m_curMaximum.
                if (m_curTrasnType == TransType.DeleteAll)
                {
                    this.grdList.Rows[clSendInfo.nListIndex].Cells["colCount"].Value = string.Format("{0}%", clSendInfo.nSendNextIndex);
                }
                else
                {
                    // For example 7 of 20 shows "7/20".
                    this.grdList.Rows[clSendInfo.nListIndex].Cells["colCount"].Value = string.Format("{0}/{1}", clSendInfo.nSendNextIndex, m_curMaximum);
                }
            }
            else
            {
                // With no known total only the count shows, such as "7".
                this.grdList.Rows[clSendInfo.nListIndex].Cells["colCount"].Value = string.Format("{0}", clSendInfo.nSendNextIndex);
            }

            if (m_curTrasnType != TransType.UploadAll && m_curTrasnType != TransType.Upload && m_curMaximum > 0)
            {
                // Percent of m_curMaximum, rounded and capped at 100; 7 of 20 gives 35. Upload
                // modes, and a transfer without a count (the slide show's steps), skip this and
                // leave colProgress at 0, since their total bar runs as a marquee.
                int value = Convert.ToInt32(((double)clSendInfo.nSendNextIndex / (double)m_curMaximum) * 100);
                if (value > 100)
                {
                    value = 100;
                }
                this.grdList.Rows[clSendInfo.nListIndex].Cells["colProgress"].Value = value;
            }

            // The total is rebuilt from every ticked row on each update. In upload modes it stays
            // 0, because colProgress is never set there and the bar runs as a marquee with
            // lblTotalPercent hidden.
            int nTotalAverage = CalcTotalAverage();

            this.lblTotalPercent.Text = string.Format("{0}%", nTotalAverage);
            // Green is set on every update; when the finished run had failures, SetState sets red
            // after this call, so red stays.
            this.lblTotalPercent.ForeColor = Color.FromArgb(6, 176, 37);

            this.prgTotal.Value = nTotalAverage;


            // The taskbar button mirrors prgTotal on the same 0 to 100 scale.
            if (m_isTaskbarSupport)
            {
                //Taskbar 
                windowsTaskbar.SetProgressValue(prgTotal.Value, 100);
            }
            
        }

        private int CalcTotalAverage()
        {
            int nTotalProgress = 0;
            int nSelectedScaleCount = 0;
            for (int i = 0; i < grdList.RowCount; i++)
            {
                if (Convert.ToBoolean(grdList.Rows[i].Cells["colCheck"].Value))
                {
                    // Convert.ToInt32 turns a null cell into 0, so a ticked row that was never
                    // updated counts as 0.
                    nTotalProgress += Convert.ToInt32(grdList.Rows[i].Cells["colProgress"].Value);
                    nSelectedScaleCount += 1;
               
                }
            }

            // Average of colProgress over checked rows only; integer division truncates, so 100 +
            // 33 over 3 rows gives 44. Throws on division by zero when no row is checked, which
            // btnStart_Click rules out before a transfer starts and SetWorkState keeps so while it runs.
            int nTotalAverage = Convert.ToInt32(nTotalProgress / nSelectedScaleCount);
            return nTotalAverage;
        }

        #endregion
        
        public void SetScaleList(List<ScaleInfo> lstScaleInfo)
        {
            m_lstScaleInfo = lstScaleInfo;

            // Clearing the rows also drops every tick, so the selection starts empty.
            this.grdList.Rows.Clear();
            for (int i = 0; i < lstScaleInfo.Count; i++)
            {
                // Rows.Add() with no values appends one blank row; since the grid was just
                // cleared, that row is index i.
                this.grdList.Rows.Add();

                switch (lstScaleInfo[i].ScaleCommType)
                {
                    case ScaleNetworkType.Serial:
                        this.grdList.Rows[i].Cells["colIP"].Value = lstScaleInfo[i].strSerialPort;
                        this.grdList.Rows[i].Cells["colName"].Value = lstScaleInfo[i].strName;
                        // Serial scales have no ID, so the column is hidden; with mixed types the
                        // last row decides its visibility.
                        this.grdList.Columns["colID"].Visible = false;
                        break;
                    case ScaleNetworkType.Ethernet:
                        this.grdList.Rows[i].Cells["colIP"].Value = lstScaleInfo[i].strIPAddress;
                        this.grdList.Rows[i].Cells["colName"].Value = lstScaleInfo[i].strName;
                        this.grdList.Rows[i].Cells["colID"].Value = lstScaleInfo[i].id;
                        if (AppInformation.AppUseIncludeExternalNetwork == 1)
                        {
                            this.grdList.Columns["colID"].Visible = true;
                        }
                        else
                        {
                            this.grdList.Columns["colID"].Visible = false;
                        }
                        break;
                    // Other network types still get a row, with its cells left empty.
                    default:
                        break;
                }

            }
        }

        private void InitStateControls()
        {
            for (int i = 0; i < grdList.RowCount; i++)
            {
                this.grdList.Rows[i].DefaultCellStyle.BackColor = Color.White;
                this.grdList.Rows[i].DefaultCellStyle.ForeColor = Color.FromArgb(64, 64, 64);

                // colProgress returns to 0 so that CalcTotalAverage starts from zero for the new
                // run.
                this.grdList.Rows[i].Cells["colProgress"].Value = 0;
                this.grdList.Rows[i].Cells["colState"].Value = "";
                this.grdList.Rows[i].Cells["colCount"].Value = "";

                // Green is the normal colour of the row bars; SetState switches a row to red on
                // Fail.
                SetGridProgressColor(i, Color.FromArgb(6, 176, 37));
            }

            this.lblCountSelect.Text = "0";
            this.lblCountOK.Text = "0";
            this.lblCountNG.Text = "0";

            // Silver marks the idle total; UpdateProgress turns it green on the first update.
            this.lblTotalPercent.ForeColor = Color.Silver;
            this.lblTotalPercent.Text = "0%";
            this.prgTotal.Value = 0;

            // Clears any red state that a failed run left on both the native bar and the taskbar.
            SetTotalProgressbarState(States.Normal);

            this.grdList.ClearSelection();
        }

        #region Event
        /// <summary>
        /// Acts as Start when idle and as Cancel while a transfer runs.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            if (!m_isWorking)
            {
                bool isScaleChecked = false;
                for (int i = 0; i < grdList.RowCount; i++)
                {
                    if (Convert.ToBoolean(grdList.Rows[i].Cells["colCheck"].Value))
                    {
                        isScaleChecked = true;
                    }
                }

                if (!isScaleChecked)
                {
                    MessageBox.Show(AppFunctions.GetCaption(AppCaptionCategory.MENU_DATA_TRANSFER, "MSG_SELECT_SCALE", "Please select one or more scales."), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Work state is set before the reset so that Upload modes switch the total bar to
                // a marquee before it is zeroed.
                SetWorkState(true);
                InitStateControls();

                // A new local list, differing from the field m_lstScaleInfo only in the case of
                // one letter; it holds just the ticked scales and is what the OnAction handler
                // receives.
                List<ScaleInfo> m_lstScaleinfo;
                m_lstScaleinfo = new List<ScaleInfo>();

                // A fresh dictionary per Start, so counts from an earlier run do not carry over;
                // from now on SetState and the progress calls accept only this run's keys.
                m_dicScaleSendInfo = new Dictionary<string, CSendInfo>();

                // Grid rows and m_lstScaleInfo share the same index, as filled by SetScaleList;
                // nListIndex relies on that and on no rows being removed during the run. Two
                // checked scales with the same strScaleKey make Add throw.
                for (int i = 0; i < grdList.RowCount; i++)
                {
                    if (Convert.ToBoolean(grdList.Rows[i].Cells["colCheck"].Value))
                    {
                        m_lstScaleinfo.Add(m_lstScaleInfo[i]);

                        CSendInfo clInfo = new CSendInfo();
                        string key = m_lstScaleInfo[i].strScaleKey;
                        clInfo.nListIndex = i;
                        clInfo.strKey = key;

                        m_dicScaleSendInfo.Add(key, clInfo);
                    }
                }

                // Set from the dictionary, so it matches the number of results SetState will wait
                // for.
                lblCountSelect.Text = m_dicScaleSendInfo.Count.ToString();

                // Throws if no handler is attached to OnAction.
                OnAction(Action.Start, m_lstScaleinfo);
            }
            else
            {
                // The handler is told first; the form then goes idle, so any SetState call that
                // arrives afterwards is dropped.
                OnAction(Action.Cancel);
                SetWorkState(false);

                //% 완료되지 않은 저울에 대한 상태 메세지 출력
                for (int i = 0; i < grdList.RowCount; i++)
                {
                    // Rows whose progress (a percent) is not full are marked canceled, as are all
                    // checked rows in upload modes, where colProgress never moves.
                    if (Convert.ToInt32(grdList.Rows[i].Cells["colProgress"].Value) != 100 || ((m_curTrasnType == TransType.Upload || m_curTrasnType == TransType.UploadAll) && Convert.ToBoolean(this.grdList.Rows[i].Cells["colCheck"].Value)))
                    {
                        // Only colState changes; the row colours and the counters keep their
                        // values from the run.
                        this.grdList.Rows[i].Cells["colState"].Value = AppFunctions.GetCaption(AppCaptionCategory.MENU_DATA_TRANSFER, "CANCELED", "Canceled");

                    }
                }
            }
        }

        private void SetWorkState(bool working)
        {
            if (working)
            {
                m_isWorking = true;
                btnStart.Text = AppFunctions.GetCaption(AppCaptionCategory.MENU_DATA_TRANSFER, "CANCEL", "Cancel");
                grdList.Columns["colCheck"].ReadOnly = true;
                // The ticks of a running transfer stay as they are, like the rows' own ticks.
                chkCheckAll.Enabled = false;
                // Upload modes report no percent, so the total bar turns into a moving marquee and
                // the percent label is hidden.
                if (m_curTrasnType == TransType.UploadAll || m_curTrasnType == TransType.Upload)
                {
                    prgTotal.Style = ProgressBarStyle.Marquee;
                    lblTotalPercent.Visible = false;
                }
            }
            else
            {
                m_isWorking = false;
                btnStart.Text = AppFunctions.GetCaption(AppCaptionCategory.MENU_DATA_TRANSFER, "START", "Start");
                // grdList_CellClick sets the ticks: a tick cell in edit of its own writes its old
                // value back under mono when the edit ends.
                grdList.Columns["colCheck"].ReadOnly = true;
                chkCheckAll.Enabled = true;

                if (m_curTrasnType == TransType.UploadAll || m_curTrasnType == TransType.Upload)
                {
                    // In upload modes the bar has no real progress, so after the run it is shown
                    // full if any scale completed and empty otherwise.
                    if (Convert.ToInt32(this.lblCountOK.Text) >0)
                    {
                        this.prgTotal.Value = 100;
                    }
                    else
                    {
                        this.prgTotal.Value = 0;
                    }

                    // Returning to Blocks makes the value set above visible.
                    prgTotal.Style = ProgressBarStyle.Blocks;
                }

                
            }
        }

        private void frmTransmit_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The taskbar state is cleared so no progress is left on the taskbar button after the
            // dialog closes.
            if (m_isTaskbarSupport)
            {
                windowsTaskbar.SetProgressState(TaskbarProgressBarState.NoProgress);
            }
            // Sent on every close, including while a transfer is still running.
            OnAction(Action.Close);
        }

        private void chkCheckAll_CheckedChanged(object sender, EventArgs e)
        {
            // Flips a private flag rather than reading Checked; it stays in step only while every
            // Checked change goes through this handler, including the ones from ProcCheckAllState.
            m_isAllChecked = !m_isAllChecked;

            SetDisplayCheckAll();

            // Writes every row's tick directly instead of going through ProcScaleCheck, so the
            // single-upload rule is not applied here.
            for (int i = 0; i < grdList.RowCount; i++)
            {
                this.grdList.Rows[i].Cells["colCheck"].Value = m_isAllChecked;
            }

            if (m_isAllChecked)
            {
                // With all rows ticked, the selected count is simply the row count.
                this.lblCountSelect.Text = grdList.RowCount.ToString();
            }
            else
            {
                this.lblCountSelect.Text = "0";
            }

        }

        /// <summary>
        /// The caption follows m_isAllChecked, so it stays correct only while that flag matches the
        /// checkbox.
        /// </summary>
        private void SetDisplayCheckAll()
        {
            if (m_isAllChecked)
            {
                chkCheckAll.Text = AppFunctions.GetCaption(AppCaptionCategory.MENU_DATA_TRANSFER, "DESELECT_ALL", "Deselect All");
            }
            else
            {
                chkCheckAll.Text = AppFunctions.GetCaption(AppCaptionCategory.MENU_DATA_TRANSFER, "SELECT_ALL", "Select All");
            }
        }

        private void ProcScaleCheck(int nRowIndex)
        {
            // A single upload lets only one scale be checked at a time; multi upload and the other
            // modes toggle the clicked row.
            if (m_curTrasnType == TransType.UploadAll || m_curTrasnType == TransType.Upload)
            {
                if (m_useMultiUpload)
                {
                    grdList.Rows[nRowIndex].Cells["colCheck"].Value = !Convert.ToBoolean(grdList.Rows[nRowIndex].Cells["colCheck"].Value);
                }
                else
                {
                    for (int i = 0; i < grdList.RowCount; i++)
                    {
                        if (nRowIndex == i)
                        {
                            grdList.Rows[i].Cells["colCheck"].Value = true;
                        }
                        else
                        {
                            grdList.Rows[i].Cells["colCheck"].Value = false;
                        }
                    }
                }
            }
            else
            {
                this.grdList.Rows[nRowIndex].Cells["colCheck"].Value = !Convert.ToBoolean(this.grdList.Rows[nRowIndex].Cells["colCheck"].Value);
            }

            // The checkbox cell may be in edit mode; the pending edit is committed so the new
            // value is seen by the count below.
            grdList.RefreshEdit();
            grdList.EndEdit();

            // ProcCheckAllState may set chkCheckAll.Checked, which raises
            // chkCheckAll_CheckedChanged when the value changes. For example, with three rows and
            // two ticked, ticking the third makes countChecked 3, so Checked goes from false to
            // true. The handler then flips m_isAllChecked to true and writes true to all three
            // rows.
            ProcCheckAllState();
        }

        private void grdList_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // In upload modes a click anywhere on the row selects it; otherwise only the check
            // column toggles.
            if (m_curTrasnType == TransType.UploadAll || m_curTrasnType == TransType.Upload || e.ColumnIndex == 0)
            {
                if (m_isWorking)
                {
                    return;
                }

                ProcScaleCheck(e.RowIndex);
            }
        }

        /// <summary>
        /// A double click toggles the row from any column in every mode, while a single click
        /// outside the upload modes only acts on column 0.
        /// </summary>
        private void grdList_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (m_isWorking)
            {
                return;
            }

            ProcScaleCheck(e.RowIndex);
        }

        private void ProcCheckAllState()
        {
            int countChecked = 0;
            for (int i = 0; i < grdList.RowCount; i++)
            {
                if (Convert.ToBoolean(grdList.Rows[i].Cells["colCheck"].Value))
                {
                    countChecked++;
                }
            }

            // Recounted from the cells, so the label matches the grid after any mix of single
            // clicks and Select All.
            lblCountSelect.Text = countChecked.ToString();

            // A mixed selection leaves the Select All box as it is; it is only forced on when all
            // rows are checked and off when none are.
            if (countChecked == grdList.RowCount)
            {
                chkCheckAll.Checked = true;
            }
            else if (countChecked == 0)
            {
                chkCheckAll.Checked = false; ;
            }

            SetDisplayCheckAll();
        }
        #endregion

        /// <summary>
        /// Form-level progress state, which SetTotalProgressbarState applies to both the native bar
        /// and the taskbar button.
        /// </summary>
        public enum States
        {
            Normal = 0,
            Error = 1,
            Paused = 2
        }
        public void SetTotalProgressbarState(States state)
        {
            // Pending messages are processed first so the bar has drawn its latest value before
            // its state colour changes.
            Application.DoEvents();

            switch (state)
            {
                case States.Normal:
                    // PBM_SETSTATE with PBST_ERROR or PBST_PAUSED turns the native bar red or
                    // yellow; it only shows with visual styles on Windows Vista or later.
                    SendMessage(prgTotal.Handle, PBM_SETSTATE, PBST_NORMAL, 0);

                    if (m_isTaskbarSupport)
                    {
                        windowsTaskbar.SetProgressState(TaskbarProgressBarState.Normal);
                    }
                    break;
                case States.Error:
                    SendMessage(prgTotal.Handle, PBM_SETSTATE, PBST_ERROR, 0);
                    if (m_isTaskbarSupport)
                    {
                        windowsTaskbar.SetProgressState(TaskbarProgressBarState.Error);
                    }
                    break;
                case States.Paused:
                    SendMessage(prgTotal.Handle, PBM_SETSTATE, PBST_PAUSED, 0);
                    if (m_isTaskbarSupport)
                    {
                        windowsTaskbar.SetProgressState(TaskbarProgressBarState.Paused);
                    }
                    break;
                // Any value outside the three named ones is treated as Normal.
                default:
                    SendMessage(prgTotal.Handle, PBM_SETSTATE, PBST_NORMAL, 0);
                    if (m_isTaskbarSupport)
                    {
                        windowsTaskbar.SetProgressState(TaskbarProgressBarState.Normal);
                    }
                    break;
            }
        }

        private void frmTransmit_Load(object sender, EventArgs e)
        {
            // With a single scale there is nothing to choose, so the selection UI is hidden and
            // the transfer starts as soon as the form loads.
            if (grdList.RowCount == 1)
            {
                grdList.Rows[0].Cells["colCheck"].Value = true;
                grdList.Columns["colCheck"].Visible = false;
                chkCheckAll.Visible = false;
                // Passes null for sender and args, which btnStart_Click never reads;
                // OnAction(Start) is therefore raised from inside the Load event, before the form
                // is first shown.
                btnStart_Click(null, null);
            }

            // Set through AppCommManager.SetSelectCheckbox; it shows Select All again even when a
            // single-scale load hid it.
            if (isReport)
            {
                chkCheckAll.Visible = true;
            }


            // Removes the default highlight on the first row, so no row looks picked before the
            // user clicks.
            this.grdList.ClearSelection();
        }

        /// <summary>
        /// The cast holds because colProgress is a DataGridViewProgressColumn; the colour applies
        /// to that one row's cell.
        /// </summary>
        private void SetGridProgressColor(int rowIndex, Color color)
        {
            ((DataGridViewProgressCell)this.grdList.Rows[rowIndex].Cells["colProgress"]).ProgressBarColor = color;
        }

        /// <summary>
        /// btnClose is only shown after a fully successful run; closing raises FormClosing, which
        /// clears the taskbar and sends OnAction(Close).
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The flag is only read in frmTransmit_Load, so raising the event after the form has
        /// loaded has no visible effect.
        /// </summary>
        public void SetSelectCheckbox() { isReport = true; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// btnClose and btnStart sit at the same location, and code swaps them by toggling Visible.
        /// colID starts hidden and the column headers are off. colState's large width fills the
        /// rest of each row.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle6 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle7 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle8 = new DataGridViewCellStyle();
            this.grdList = new DataGridView();
            this.colCheck = new DataGridViewCheckBoxColumn();
            this.colID = new DataGridViewTextBoxColumn();
            this.colIP = new DataGridViewTextBoxColumn();
            this.colName = new DataGridViewTextBoxColumn();
            this.colProgress = new DataGridViewProgressColumn();
            this.colCount = new DataGridViewTextBoxColumn();
            this.colState = new DataGridViewTextBoxColumn();
            this.lblTotalPercent = new Label();
            this.prgTotal = new ProgressBar();
            this.lblSelected = new Label();
            this.lblComplete = new Label();
            this.lblFail = new Label();
            this.lblCountSelect = new Label();
            this.lblCountOK = new Label();
            this.lblCountNG = new Label();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.label4 = new Label();
            this.label5 = new Label();
            this.btnClose = new Button();
            this.btnStart = new Button();
            this.chkCheckAll = new CheckBox();
            this.StatusMain = new StatusStrip();
            this.lblStatusLogo = new ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new ToolStripStatusLabel();
            this.dataGridViewProgressColumn1 = new DataGridViewProgressColumn();
            ((ISupportInitialize)(this.grdList)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.StatusMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // grdList
            // 
            this.grdList.AllowUserToAddRows = false;
            this.grdList.AllowUserToDeleteRows = false;
            this.grdList.AllowUserToResizeRows = false;
            this.grdList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.grdList.BackgroundColor = Color.White;
            this.grdList.BorderStyle = BorderStyle.Fixed3D;
            this.grdList.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.grdList.ColumnHeadersHeight = 22;
            this.grdList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.grdList.ColumnHeadersVisible = false;
            this.grdList.Columns.AddRange(new DataGridViewColumn[] {
                this.colCheck,
                this.colID,
                this.colIP,
                this.colName,
                this.colProgress,
                this.colCount,
                this.colState});
            this.grdList.Cursor = Cursors.Default;
            this.grdList.GridColor = Color.Gainsboro;
            this.grdList.Location = new Point(12, 139);
            this.grdList.MultiSelect = false;
            this.grdList.Name = "grdList";
            this.grdList.RowHeadersVisible = false;
            this.grdList.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle1.ForeColor = Color.FromArgb(38, 38, 38);
            dataGridViewCellStyle1.SelectionBackColor = Color.FromArgb(194, 213, 242);
            dataGridViewCellStyle1.SelectionForeColor = Color.Black;
            this.grdList.RowsDefaultCellStyle = dataGridViewCellStyle1;
            this.grdList.RowTemplate.Height = 23;
            this.grdList.ScrollBars = ScrollBars.Vertical;
            this.grdList.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grdList.Size = new Size(750, 167);
            this.grdList.TabIndex = 1;
            this.grdList.CellClick += new DataGridViewCellEventHandler(this.grdList_CellClick);
            this.grdList.CellDoubleClick += new DataGridViewCellEventHandler(this.grdList_CellDoubleClick);
            // 
            // colCheck
            // 
            this.colCheck.HeaderText = "";
            this.colCheck.Name = "colCheck";
            this.colCheck.Resizable = DataGridViewTriState.False;
            this.colCheck.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.colCheck.Width = 30;
            // 
            // colID
            // 
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.colID.DefaultCellStyle = dataGridViewCellStyle2;
            this.colID.HeaderText = "ID";
            this.colID.Name = "colID";
            this.colID.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.colID.Visible = false;
            this.colID.Width = 30;
            // 
            // colIP
            // 
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.colIP.DefaultCellStyle = dataGridViewCellStyle3;
            this.colIP.HeaderText = "IP";
            this.colIP.Name = "colIP";
            this.colIP.ReadOnly = true;
            this.colIP.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.colIP.Width = 120;
            // 
            // colName
            // 
            dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.colName.DefaultCellStyle = dataGridViewCellStyle4;
            this.colName.HeaderText = "Name";
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            this.colName.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.colName.Width = 120;
            // 
            // colProgress
            // 
            dataGridViewCellStyle5.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle5.NullValue = null;
            this.colProgress.DefaultCellStyle = dataGridViewCellStyle5;
            this.colProgress.HeaderText = "Status";
            this.colProgress.Name = "colProgress";
            this.colProgress.ProgressBarColor = Color.Empty;
            this.colProgress.ReadOnly = true;
            this.colProgress.Resizable = DataGridViewTriState.True;
            this.colProgress.Width = 250;
            // 
            // colCount
            // 
            dataGridViewCellStyle6.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.colCount.DefaultCellStyle = dataGridViewCellStyle6;
            this.colCount.HeaderText = "Count";
            this.colCount.Name = "colCount";
            this.colCount.ReadOnly = true;
            this.colCount.Width = 60;
            // 
            // colState
            // 
            dataGridViewCellStyle7.Padding = new Padding(10, 0, 0, 0);
            this.colState.DefaultCellStyle = dataGridViewCellStyle7;
            this.colState.HeaderText = "State";
            this.colState.Name = "colState";
            this.colState.ReadOnly = true;
            this.colState.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.colState.Width = 5000;
            // 
            // lblTotalPercent
            // 
            this.lblTotalPercent.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblTotalPercent.Font = new Font("Arial", 27.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblTotalPercent.ForeColor = Color.Silver;
            this.lblTotalPercent.Location = new Point(208, 19);
            this.lblTotalPercent.Name = "lblTotalPercent";
            this.lblTotalPercent.Size = new Size(358, 40);
            this.lblTotalPercent.TabIndex = 8;
            this.lblTotalPercent.Text = "0%";
            this.lblTotalPercent.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // prgTotal
            // 
            this.prgTotal.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.prgTotal.Location = new Point(208, 59);
            this.prgTotal.Name = "prgTotal";
            this.prgTotal.Size = new Size(358, 20);
            this.prgTotal.TabIndex = 10;
            // 
            // lblSelected
            // 
            this.lblSelected.ForeColor = Color.DimGray;
            this.lblSelected.Location = new Point(11, 15);
            this.lblSelected.Name = "lblSelected";
            this.lblSelected.Size = new Size(80, 12);
            this.lblSelected.TabIndex = 11;
            this.lblSelected.Text = "Selected";
            // 
            // lblComplete
            // 
            this.lblComplete.ForeColor = Color.DimGray;
            this.lblComplete.Location = new Point(11, 45);
            this.lblComplete.Name = "lblComplete";
            this.lblComplete.Size = new Size(80, 12);
            this.lblComplete.TabIndex = 11;
            this.lblComplete.Text = "Complete";
            // 
            // lblFail
            // 
            this.lblFail.ForeColor = Color.DimGray;
            this.lblFail.Location = new Point(11, 67);
            this.lblFail.Name = "lblFail";
            this.lblFail.Size = new Size(80, 12);
            this.lblFail.TabIndex = 11;
            this.lblFail.Text = "Fail";
            // 
            // lblCountSelect
            // 
            this.lblCountSelect.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(129)));
            this.lblCountSelect.ForeColor = Color.DimGray;
            this.lblCountSelect.Location = new Point(108, 15);
            this.lblCountSelect.Name = "lblCountSelect";
            this.lblCountSelect.Size = new Size(33, 12);
            this.lblCountSelect.TabIndex = 11;
            this.lblCountSelect.Text = "0";
            this.lblCountSelect.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lblCountOK
            // 
            this.lblCountOK.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(129)));
            this.lblCountOK.ForeColor = Color.DimGray;
            this.lblCountOK.Location = new Point(108, 45);
            this.lblCountOK.Name = "lblCountOK";
            this.lblCountOK.Size = new Size(33, 12);
            this.lblCountOK.TabIndex = 11;
            this.lblCountOK.Text = "0";
            this.lblCountOK.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lblCountNG
            // 
            this.lblCountNG.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(129)));
            this.lblCountNG.ForeColor = Color.DimGray;
            this.lblCountNG.Location = new Point(108, 67);
            this.lblCountNG.Name = "lblCountNG";
            this.lblCountNG.Size = new Size(33, 12);
            this.lblCountNG.TabIndex = 11;
            this.lblCountNG.Text = "0";
            this.lblCountNG.TextAlign = ContentAlignment.MiddleRight;
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.White;
            this.panel1.Controls.Add(this.prgTotal);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.btnStart);
            this.panel1.Controls.Add(this.lblTotalPercent);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(774, 101);
            this.panel1.TabIndex = 12;
            // 
            // panel2
            // 
            this.panel2.BackColor = Color.Transparent;
            this.panel2.Controls.Add(this.lblSelected);
            this.panel2.Controls.Add(this.lblCountSelect);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.lblComplete);
            this.panel2.Controls.Add(this.lblCountOK);
            this.panel2.Controls.Add(this.lblCountNG);
            this.panel2.Controls.Add(this.lblFail);
            this.panel2.Location = new Point(12, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(155, 89);
            this.panel2.TabIndex = 14;
            // 
            // label4
            // 
            this.label4.BackColor = Color.Silver;
            this.label4.Location = new Point(7, 32);
            this.label4.Name = "label4";
            this.label4.Size = new Size(141, 1);
            this.label4.TabIndex = 12;
            // 
            // label5
            // 
            this.label5.BackColor = Color.LightGray;
            this.label5.Dock = DockStyle.Bottom;
            this.label5.Location = new Point(0, 100);
            this.label5.Name = "label5";
            this.label5.Size = new Size(774, 1);
            this.label5.TabIndex = 13;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClose.BackColor = Color.FromArgb(235, 235, 235);
            this.btnClose.FlatAppearance.BorderColor = Color.FromArgb(172, 172, 172);
            this.btnClose.FlatStyle = FlatStyle.Flat;
            this.btnClose.Font = new Font("굴림", 10F);
            this.btnClose.ForeColor = Color.Black;
            this.btnClose.Location = new Point(611, 20);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(140, 59);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Visible = false;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // btnStart
            // 
            this.btnStart.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnStart.BackColor = Color.FromArgb(14, 130, 224);
            this.btnStart.FlatAppearance.BorderColor = Color.FromArgb(0, 110, 204);
            this.btnStart.FlatStyle = FlatStyle.Flat;
            this.btnStart.Font = new Font("굴림", 10F);
            this.btnStart.ForeColor = Color.White;
            this.btnStart.Image = CommManager.Properties.Resources.bt_start;
            this.btnStart.Location = new Point(611, 20);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(140, 59);
            this.btnStart.TabIndex = 6;
            this.btnStart.Text = "Start\r";
            this.btnStart.UseVisualStyleBackColor = false;
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            // 
            // chkCheckAll
            // 
            this.chkCheckAll.AutoSize = true;
            this.chkCheckAll.ForeColor = Color.FromArgb(64, 64, 64);
            this.chkCheckAll.Location = new Point(22, 117);
            this.chkCheckAll.Name = "chkCheckAll";
            this.chkCheckAll.Size = new Size(77, 16);
            this.chkCheckAll.TabIndex = 13;
            this.chkCheckAll.Text = "Select All";
            this.chkCheckAll.UseVisualStyleBackColor = true;
            this.chkCheckAll.CheckedChanged += new EventHandler(this.chkCheckAll_CheckedChanged);
            // 
            // StatusMain
            // 
            this.StatusMain.BackColor = Color.FromArgb(44, 87, 155);
            this.StatusMain.Items.AddRange(new ToolStripItem[] {
                this.lblStatusLogo,
                this.toolStripStatusLabel1});
            this.StatusMain.Location = new Point(0, 320);
            this.StatusMain.Name = "StatusMain";
            this.StatusMain.Size = new Size(774, 27);
            this.StatusMain.SizingGrip = false;
            this.StatusMain.TabIndex = 14;
            this.StatusMain.Text = "statusStrip1";
            // 
            // lblStatusLogo
            // 
            this.lblStatusLogo.ImageAlign = ContentAlignment.MiddleRight;
            this.lblStatusLogo.ImageScaling = ToolStripItemImageScaling.None;
            this.lblStatusLogo.Name = "lblStatusLogo";
            this.lblStatusLogo.Size = new Size(0, 22);
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Image = CommManager.Properties.Resources.bottom_02;
            this.toolStripStatusLabel1.ImageAlign = ContentAlignment.MiddleRight;
            this.toolStripStatusLabel1.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new Size(759, 22);
            this.toolStripStatusLabel1.Spring = true;
            // 
            // dataGridViewProgressColumn1
            // 
            dataGridViewCellStyle8.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle8.NullValue = null;
            this.dataGridViewProgressColumn1.DefaultCellStyle = dataGridViewCellStyle8;
            this.dataGridViewProgressColumn1.HeaderText = "Status";
            this.dataGridViewProgressColumn1.Name = "dataGridViewProgressColumn1";
            this.dataGridViewProgressColumn1.ProgressBarColor = Color.Empty;
            this.dataGridViewProgressColumn1.ReadOnly = true;
            this.dataGridViewProgressColumn1.Resizable = DataGridViewTriState.True;
            this.dataGridViewProgressColumn1.Width = 250;
            // 
            // frmTransmit
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.WhiteSmoke;
            this.ClientSize = new Size(774, 347);
            this.Controls.Add(this.StatusMain);
            this.Controls.Add(this.chkCheckAll);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.grdList);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.Name = "frmTransmit";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Transfer";
            this.FormClosing += new FormClosingEventHandler(this.frmTransmit_FormClosing);
            this.Load += new EventHandler(this.frmTransmit_Load);
            ((ISupportInitialize)(this.grdList)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.StatusMain.ResumeLayout(false);
            this.StatusMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
