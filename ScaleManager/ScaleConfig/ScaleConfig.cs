/*
 * Provides a WinForms user control that lists the scales stored in the database, lets the user
 * edit them in a grid, and saves them back. The grid columns are rebuilt whenever the Serial or
 * TCP/IP radio button is chosen, and the same two column slots hold either port name and baud rate
 * or IP address and TCP port. Connect Test, Scan and Reboot each rebuild m_mapScaleIP from the
 * grid and close open scale links, then open connections through the Scales object. Its state and
 * data callbacks send a version request, write the returned version and model into the map and the
 * grid row, and colour the row's state. Scanning adds UDP replies as new rows, and saving deletes
 * the stored scales of the current network type before writing each grid row again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;

using Zaldetor;
using Zaldetor.ZaldetorIOLib;
using GaltaVia.Data.Structure;
using GaltaVia;

using AlteVik;
using AlteVik.AppDefines;
using AlteVik.AppScale;
using DBManager;
using System.Collections;
using CASUC.Properties;
using AlteVik.DBInfo;
using GaltaVia.Data;

namespace ScaleConfig
{
	/// <summary>
	/// Implements IDataTransaction so the host can route a save request through OnCallFunctions and
	/// ask ConfirmCloseForm before closing; all scale state lives in the fields below and in the
	/// static ScaleManager.
	/// </summary>
	public class ScaleConfig : UserControl, IDataTransaction
    {

        #region [Enum 정의]
        /// <summary>
        /// Values equal grid column indexes, so cells are read with Cells[(int)value]; they start
        /// at 1 because column 0 holds the row checkbox. The column order built in
        /// InitScaleListControl must stay in step with these numbers. In serial mode the IPAddress
        /// slot holds the serial port name and the TCPPort slot holds the baud rate.
        /// </summary>
        public enum GridColScaleConfig
        {
            ID = 1,
            IPAddress = 2,
            TCPPort = 3,
            Model = 4,
            Type = 5,
            Name = 6,
            State = 7,
            Version = 8
        };
        #endregion [Enum 정의]

        #region [대리자 정의]

        /// <summary>
        /// Signature of UpdateScaleInfo, used with Invoke to move grid updates from communication
        /// callbacks onto the UI thread.
        /// </summary>
        delegate Int32 delUpdateScaleIst(string strScaleKey);

        #endregion [대리자 정의]
        #region [Default 값]

        /// <summary>
        /// Connection handle that CDBManager.OpenDB fills through its ref parameter; the same value
        /// is then passed to ExcuteCmd and CloseDB.
        /// </summary>
        int             m_nDBID = 0;
        /// <summary>
        /// Windows Forms timer that re-enables Scan and Connect Test 3000 ms after
        /// EnableButtons(false) starts it; created once in InitializeScaleControls.
        /// </summary>
        Timer           m_tmrClickDelay = null;

        /// <summary>
        /// UDP scanner created on the first scan and reused afterwards; the Disposed handler stops
        /// its scan.
        /// </summary>
        CScaleUDP       m_cScaleScan = null;
        /// <summary>
        /// Communication object created on first use by InitZALDETORCommLib; its two delegates
        /// deliver received data to OnDataRecvFromClient and connection states to
        /// OnStateRecvFromClient.
        /// </summary>
        Scales          m_clScaleComm = null;

        /// <summary>
        /// Scales taking part in the current command, keyed by "IP_port" in TCP/IP mode or by the
        /// port name in serial mode. nListIndex links each entry to its grid row, and -1 marks a
        /// scale found by scanning that has no row yet. Rebuilt by InitScaleNetMap before each
        /// round.
        /// </summary>
        Dictionary<string, ScaleInfo> m_mapScaleIP = null;
        delUpdateScaleIst DelUpdateScaleList;
        /// <summary>
        /// Dirty flag set by edits, row adds and deletes, mode changes, scans and connection tests;
        /// ConfirmCloseForm offers to save while it is true, and only a fully successful save
        /// clears it.
        /// </summary>
        bool m_nNeedSave = false;
        private CDBManager m_ScaleDB = new CDBManager();
        /// <summary>
        /// Keys of scales that should get a reset once they report connected. ResetScale adds keys
        /// with Dictionary.Add, which throws on a duplicate, so btnReboot_Click clears it before
        /// each round; OnStateRecvFromClient removes a key when it sends that reset.
        /// </summary>
        Dictionary<string, bool> m_dicRebootScaleMap = new Dictionary<string, bool>();

        #endregion [Default 값]

        /// <summary>
        /// Starts as an empty delegate so it can be called without a null check when no listener is
        /// attached; used to report a successful save.
        /// </summary>
        public Action<string> OnSendMessage = delegate(string a) { return; };

        #region [스케일 버전 업로드 전용 변수]

        /// <summary>
        /// Next model step per "IP_port" key for scales whose model is unknown;
        /// SendVersionDataToScale(ip, port) flips it between SEND_STEP_CL5000 and SEND_STEP_CL5000J
        /// on each call.
        /// </summary>
        private Dictionary<String, Int32> m_dicSendStep = new Dictionary<String, int>();

        private const int SEND_STEP_CL5000 = 0;
        private const int SEND_STEP_CL5000J = 1;

        #endregion

        #region [컨트롤]

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RadioButton rdoUART;
        private System.Windows.Forms.RadioButton rdoTCPIP;
        private AlteVik.AppDefines.ReDesignDateGridView dataGridView;
        private System.Windows.Forms.Button btnConnectTest;
        private System.Windows.Forms.Button btnDelScale;
        private System.Windows.Forms.Button btnAddScale;
        private System.Windows.Forms.Button btnScanScale;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel1;
        public System.Windows.Forms.Button btnReboot;
        private System.Windows.Forms.CheckBox chkExtNetwork;
        private System.Windows.Forms.Label lblIP;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnSearchIP;

        #endregion [컨트롤]

        #region [초기화]

        /// <summary>
        /// 생성자
        /// </summary>
        public ScaleConfig()
        {
            // InitializeComponent must run first because LoadCaption and InitializeScaleControls
            // write to the controls it creates.
            InitializeComponent();
            LoadCaption();
            // Checking a radio button in InitializeScaleControls fires its CheckedChanged handler,
            // which builds the grid and reads the database, so this step is skipped when
            // DesignMode is true.
            if (!DesignMode)
                InitializeScaleControls();
            // Created here because it is only needed later, when version replies arrive through a
            // communication callback.
            DelUpdateScaleList = new delUpdateScaleIst(UpdateScaleInfo);

            // Lets disposal stop a running UDP scan.
            Disposed += ScaleConfig_Disposed;
        }

        /// <summary>
        /// 저울설정관련 변수초기화
        /// </summary>
        private Boolean InitializeScaleControls()
        {
            Boolean bResult = false;

            // The designer leaves both radio buttons unchecked, so setting Checked here raises
            // CheckedChanged, which stores the network type and rebuilds the grid for it.
            var scaleListType = ScaleManager.ScaleNetworkType;
            if ( scaleListType.Equals(ScaleNetworkType.Serial) == true)
            {
                rdoUART.Checked = true;
                btnScanScale.Enabled = false;
                btnSearchIP.Hide();
            }
            else
            {
                rdoTCPIP.Checked = true;
                btnScanScale.Enabled = true;
                btnSearchIP.Show();
            }

            // The null guard keeps a single timer and a single Tick subscription if this method
            // runs again.
            if (m_tmrClickDelay == null)
            {
                m_tmrClickDelay = new Timer();
                m_tmrClickDelay.Interval = 3000;
                m_tmrClickDelay.Enabled = false;
                m_tmrClickDelay.Tick += new EventHandler(tmrClickDelay_Tick);
            }

            // The CheckedChanged handler raised above sets m_nNeedSave to true; clearing it here
            // keeps a freshly loaded list from being reported as modified.
            m_nNeedSave = false;

            // RTL 국가는 폼전체의 컨트롤 방향 전환
            if ( AppInformation.AppCountryCode == AppCountryCodeName.SaudiArabia ||
                 AppInformation.AppCountryCode == AppCountryCodeName.Iraq )
            {
                AppFunctions.SetRTLToAllControl(this.Controls);
            }

            return bResult;
        }

        void ScaleConfig_Disposed(object sender, EventArgs e)
        {
            // m_cScaleScan exists only after a scan has been started, so there is nothing to stop
            // otherwise.
            if ( m_cScaleScan != null )
            {
                m_cScaleScan.StopScaleScan();
            }
        }
        #endregion [초기화]

        /// <summary>
        /// Only Function_Save does work; every other function code reports success so the caller
        /// carries on.
        /// </summary>
        public bool OnCallFunctions(AppFuncCode functions)
        {
            bool Result = false;
            switch (functions)
            {
                case AppFuncCode.Function_Save:
                    Result = ProcSaveScaleNetInfo();
                    break;
                default:
                    Result = true;
                    break;
            }

            return Result;
        }

        /// <summary>
        /// Nothing is sent to the host; the call always reports success.
        /// </summary>
        public bool SendDataToMain(AppFuncCode functions)
        {
            return true;
        }

        /// <summary>
        /// Scale data pushed from the host is not used by this control.
        /// </summary>
        public void ReceiveDataFromMain(StRecvDataFromScale recvData)
        {

        }

        /// <summary>
        /// Each caption is looked up in the scale-config category by key, with the given English
        /// text as the fallback.
        /// </summary>
        public void LoadCaption()
        {
            rdoTCPIP.Text =         AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TCPIP", "TCP/IP");
            rdoUART.Text =          AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "SERIAL", "Serial");
            btnScanScale.Text =     AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "SCAN", "Scan");
            btnConnectTest.Text =   AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "CONNECT_TEST", "Connect Test");
            btnAddScale.Text =      AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "ADD", "Add");
            btnDelScale.Text =      AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "DELETE", "Delete");
            btnReboot.Text =        AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "REBOOT", "Reboot");
        }

        /// <summary>
        /// Returns whether the control may close: true when nothing changed or the user declines to
        /// save, the save result when the user accepts, and false on Cancel.
        /// </summary>
        public bool ConfirmCloseForm()
        {
            DialogResult result;
            bool bRes = true;

            // Without pending changes no question is asked and bRes stays true.
            if (m_nNeedSave == true)
            {
                result = MessageBox.Show(AppFunctions.GetCaption(AppCaptionCategory.FormMessageAskChangeData, "MSG_SAVE", "Data is modified. Do you want to save?"), "CL-Works Pro", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                switch (result)
                {
                    case DialogResult.Yes:
                        bRes = ProcSaveScaleNetInfo();
                        break;
                    case DialogResult.No:
                        bRes = true;
                        break;
                    case DialogResult.Cancel:
                        bRes = false;
                        break;
                }
            }
            return bRes;
        }

        #region [저울목록 설정]

        /// <summary>
        /// Rebuilds all grid columns for the chosen network type and then refills the rows from the
        /// database. Columns are added in the order checkbox, ID, address, port, Model, Type, Name,
        /// State, Version, so positions match GridColScaleConfig in both modes.
        /// </summary>
        private void InitScaleListControl(ScaleNetworkType nType)
        {
            int nWidth = 80;
            // Rows and columns from the previous layout are dropped first, since the address and
            // port slots change type between modes.
            dataGridView.Rows.Clear();
            dataGridView.Columns.Clear();

            DataGridViewCheckBoxColumn clmChkBox = new DataGridViewCheckBoxColumn();
            clmChkBox.Width = 30;

            DataGridViewTextBoxColumn clmID = new DataGridViewTextBoxColumn();
            clmID.Width = 40;
            clmID.Tag = GridColScaleConfig.ID;
            clmID.SortMode = DataGridViewColumnSortMode.NotSortable;

            DataGridViewComboBoxColumn clmModel = new DataGridViewComboBoxColumn();
            // Model choices are the keys of the model dictionary; Type choices are the values of
            // the type dictionary, later narrowed per row by MakeScaleTypeComboBoxByModel.
            clmModel.Items.AddRange(ScaleManager.GetDicScaleModel().Keys.ToArray());
            clmModel.MinimumWidth = nWidth;
            clmModel.Tag = GridColScaleConfig.Model;
            clmModel.SortMode = DataGridViewColumnSortMode.NotSortable;
            // DisplayStyle Nothing draws the cell without a drop-down button until it is edited.
            clmModel.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;

            DataGridViewComboBoxColumn clmType = new DataGridViewComboBoxColumn();
            clmType.Items.AddRange(ScaleManager.GetDicScaleType().Values.ToArray());
            clmType.MinimumWidth = 150;
            clmType.Tag = GridColScaleConfig.Type;
            clmType.SortMode = DataGridViewColumnSortMode.NotSortable;
            clmType.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;

            DataGridViewTextBoxColumn clmName = new DataGridViewTextBoxColumn();
            clmName.MinimumWidth = nWidth;
            clmName.Tag = GridColScaleConfig.Name;
            clmName.SortMode = DataGridViewColumnSortMode.NotSortable; ;

            DataGridViewTextBoxColumn clmState = new DataGridViewTextBoxColumn();
            clmState.MinimumWidth = nWidth;
            clmState.Tag = GridColScaleConfig.State;
            clmState.SortMode = DataGridViewColumnSortMode.NotSortable;
            // State is read-only because only SetScaleState and InitScaleListState write it.
            clmState.ReadOnly = true;

            DataGridViewTextBoxColumn clmVersion = new DataGridViewTextBoxColumn();
            clmVersion.MinimumWidth = nWidth;
            clmVersion.Tag = GridColScaleConfig.Version;
            clmVersion.SortMode = DataGridViewColumnSortMode.NotSortable;

            // InitScaleList runs before LoadScaleInfoFromDB near the end of this method, and the
            // rows are filled from GetScaleList only after both.
            ScaleManager.InitScaleList();

            if (nType == ScaleNetworkType.Serial)
            {
                // Serial columns list port names and baud rates from ScaleManager; they carry no
                // Tag, so ScaleDataList_EditingControlShowing never treats them as the Model
                // column.
                DataGridViewComboBoxColumn clmSerialPort = new DataGridViewComboBoxColumn();
                clmSerialPort.Items.AddRange(ScaleManager.GetDicSerialPoirtName().Keys.ToArray());
                clmSerialPort.MinimumWidth = nWidth;
                clmSerialPort.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                clmSerialPort.SortMode = DataGridViewColumnSortMode.NotSortable;

                DataGridViewComboBoxColumn clmSerialSpeed = new DataGridViewComboBoxColumn();
                clmSerialSpeed.Items.AddRange(ScaleManager.GetSerialPortSpeed().Keys.ToArray());
                clmSerialSpeed.MinimumWidth = nWidth;
                clmSerialSpeed.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                clmSerialSpeed.SortMode = DataGridViewColumnSortMode.NotSortable;

                this.dataGridView.Columns.AddRange(new DataGridViewColumn[] { clmChkBox, clmID, clmSerialPort, clmSerialSpeed, clmModel, clmType, clmName, clmState, clmVersion });
                // The ID column exists in serial mode only to keep later column indexes aligned,
                // so it is hidden.
                this.dataGridView.Columns[(int)GridColScaleConfig.ID].Visible = false;
                this.chkExtNetwork.Visible = false;
                btnSearchIP.Hide();
            }
            else
            {
                // Address and port are free-text cells; CheckInputScaleData only checks that they
                // are non-null, and the save converts the port with Convert.ToInt32.
                DataGridViewTextBoxColumn clmIP = new DataGridViewTextBoxColumn();
                clmIP.MinimumWidth = nWidth;
                clmIP.Tag = GridColScaleConfig.IPAddress;

                DataGridViewTextBoxColumn clmPort = new DataGridViewTextBoxColumn();
                clmPort.MinimumWidth = nWidth;
                clmPort.Tag = GridColScaleConfig.TCPPort;
                clmPort.SortMode = DataGridViewColumnSortMode.NotSortable;

                this.dataGridView.Columns.AddRange(new DataGridViewColumn[] { clmChkBox, clmID, clmIP, clmPort, clmModel, clmType, clmName, clmState, clmVersion });
                chkExtNetwork.Visible = true;
                btnSearchIP.Show();
                // Sets the ID column, search button and IP label from the stored external-network
                // flag.
                InitExternalNetwork();
            }

            // 체크박스 헤더 추가
            Rectangle rect = dataGridView.GetCellDisplayRectangle(0, -1, true);
            // Places a select-all checkbox over column 0's header cell: with the 30-pixel column
            // and 30-pixel header, the offset is 30/4 + 1 = 8 pixels right and down from the
            // cell's corner. DeleteScaleFromList later finds it by the name checkboxHeader.
            CheckBox chkShow = new CheckBox();
            chkShow.Name = "checkboxHeader";
            chkShow.AutoSize = true;
            chkShow.BackColor = dataGridView.ColumnHeadersDefaultCellStyle.BackColor;
            rect.Y = rect.Location.Y + rect.Height / 4 + 1;
            rect.X = rect.Location.X + rect.Width / 4 + 1;
            chkShow.Location = rect.Location;
            chkShow.Click += new EventHandler(CheckBoxHeader_Click);
            dataGridView.Controls.Add(chkShow);

            // A frozen first column keeps the row checkboxes in view during horizontal scrolling.
            dataGridView.Columns[0].Frozen = true;

            // Runs before InsertScaleInfoToList, which fills the rows from
            // ScaleManager.GetScaleList.
            ScaleManager.LoadScaleInfoFromDB();
            LoadScaleListHeaderText(nType);
            InsertScaleInfoToList();
        }

        /// <summary>
        /// Header texts are set by fixed column position, so they depend on the order built in
        /// InitScaleListControl; the ID header is named only in TCP/IP mode, where that column can
        /// be shown.
        /// </summary>
        private void LoadScaleListHeaderText(ScaleNetworkType nType)
        {
            dataGridView.Columns[0].HeaderText = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "LIST_CHECK", "A");
            dataGridView.Columns[4].HeaderText = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "LIST_MODEL", "Model");
            dataGridView.Columns[5].HeaderText = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "LIST_TYPE", "Type");
            dataGridView.Columns[6].HeaderText = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "LIST_NAME", "Name");
            dataGridView.Columns[7].HeaderText = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "LIST_STATE", "State");
            dataGridView.Columns[8].HeaderText = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "LIST_VERSION", "Version");

            if (nType == ScaleNetworkType.Serial)
            {
                dataGridView.Columns[2].HeaderText = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "LIST_SERIALPORT", "Port");
                dataGridView.Columns[3].HeaderText = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "LIST_SPEED", "Baudrate");
            }
            else
            {
                dataGridView.Columns[2].HeaderText = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "LIST_IP", "IP Address");
                dataGridView.Columns[3].HeaderText = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "LIST_TCPPORT", "TCP Port");
                dataGridView.Columns[1].HeaderText = "ID";
            }
        }

        /// <summary>
        /// Clears the rows and adds one per ScaleInfo from ScaleManager.GetScaleList. In TCP/IP
        /// mode an id of 0 leaves the ID cell empty, and the save reads an empty ID back as 0.
        /// </summary>
        private void InsertScaleInfoToList()
        {
            int nRow = 0;
            List<ScaleInfo> lstScaleInfo = ScaleManager.GetScaleList();

            dataGridView.Rows.Clear();
            foreach (ScaleInfo stScaleInfo in lstScaleInfo)
            {
                nRow = dataGridView.Rows.Add();
                dataGridView.Rows[nRow].Cells[(int)GridColScaleConfig.Model].Value = stScaleInfo.strModel;

                // The row's Type items are built for its model first, so the Type value set next
                // is one of that cell's items.
                MakeScaleTypeComboBoxByModel(nRow, stScaleInfo.strModel);
                // A pole type is shown with the model's pole word from GetChangedPoleTypeWord,
                // which matches the renamed entry in the row's items; other types show the type
                // dictionary text for nType.
                dataGridView.Rows[nRow].Cells[(int)GridColScaleConfig.Type].Value = stScaleInfo.nType == (int)ScaleTypeCode.Pole ? GetChangedPoleTypeWord(stScaleInfo.strModel) : ScaleManager.GetDicScaleType()[stScaleInfo.nType];
                dataGridView.Rows[nRow].Cells[(int)GridColScaleConfig.Name].Value = stScaleInfo.strName;

                // The stored version string is shown with its third field rewritten by
                // GetScaleVersion.
                dataGridView.Rows[nRow].Cells[(int)GridColScaleConfig.Version].Value = GetScaleVersion(stScaleInfo);

                // The address and port slots are filled by mode, since the same two columns hold
                // port name and baud rate in serial mode.
                if (ScaleManager.ScaleNetworkType.Equals(ScaleNetworkType.Serial) == true)
                {
                    dataGridView.Rows[nRow].Cells[(int)GridColScaleConfig.IPAddress].Value = stScaleInfo.strSerialPort;
                    dataGridView.Rows[nRow].Cells[(int)GridColScaleConfig.TCPPort].Value = stScaleInfo.nBaudrate.ToString();
                }
                else if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
                {
                    dataGridView.Rows[nRow].Cells[(int)GridColScaleConfig.IPAddress].Value = stScaleInfo.strIPAddress;
                    dataGridView.Rows[nRow].Cells[(int)GridColScaleConfig.TCPPort].Value = stScaleInfo.nTcpPort;

                    if (stScaleInfo.id != 0)
                        dataGridView.Rows[nRow].Cells[(int)GridColScaleConfig.ID].Value = stScaleInfo.id;
                }
            }
        }

        /// <summary>
        /// Rewrites the third comma-separated field of a version string for three countries: Iraq
        /// 109 to 5, Indonesia 11 to 5, Saudi Arabia 142 to 6. With Saudi Arabia, "2.05.3,1.2,142"
        /// becomes "2.05.3,1.2,6". Strings without exactly three fields are returned unchanged, and
        /// a non-numeric third field makes Convert.ToInt32 throw FormatException.
        /// </summary>
        private string GetScaleVersion(ScaleInfo scaleInfo)
        {
            string strVersion = scaleInfo.strVersion;
            string[] strVer = strVersion.Split(',');
            int nLanguageCode = 0;
            if ( strVer.Length == 3 )
            {
                nLanguageCode = Convert.ToInt32(strVer[2]);
                if ( AppInformation.AppCountryCode == AppCountryCodeName.Iraq && nLanguageCode == 109
                    || AppInformation.AppCountryCode == AppCountryCodeName.Indonesia && nLanguageCode == 11 )
                {
                    nLanguageCode = 5;
                    strVersion = string.Format("{0},{1},{2}",strVer[0],strVer[1],nLanguageCode);
                }
                else if (AppInformation.AppCountryCode == AppCountryCodeName.SaudiArabia && nLanguageCode == 142)
                {
                    nLanguageCode = 6;
                    strVersion = string.Format("{0},{1},{2}", strVer[0], strVer[1], nLanguageCode);
                }
            }

            return strVersion;
        }

        /// <summary>
        /// Reverse of GetScaleVersion for the ScaleInfo kept in ScaleManager: Iraq 5 to 109,
        /// Indonesia 5 to 11, Saudi Arabia 3 or 6 to 142. With Indonesia, "2.05.3,1.2,5" becomes
        /// "2.05.3,1.2,11"; a string with two fields is returned as it is.
        /// </summary>
        private string SetScaleVersion(ScaleInfo scaleInfo)
        {
            string strVersion = scaleInfo.strVersion;
            string[] strVer = strVersion.Split(',');
            int nLanguageCode = 0;
            if (strVer.Length == 3)
            {
                nLanguageCode = Convert.ToInt32(strVer[2]);
                if (AppInformation.AppCountryCode == AppCountryCodeName.Iraq && nLanguageCode == 5)
                {
                    nLanguageCode = 109;
                    strVersion = string.Format("{0},{1},{2}", strVer[0], strVer[1], nLanguageCode);
                }
                else if (AppInformation.AppCountryCode == AppCountryCodeName.SaudiArabia && (nLanguageCode == 3 || nLanguageCode == 6))
                {
                    nLanguageCode = 142;
                    strVersion = string.Format("{0},{1},{2}", strVer[0], strVer[1], nLanguageCode);
                }
                else if (AppInformation.AppCountryCode == AppCountryCodeName.Indonesia && nLanguageCode == 5)
                {
                    nLanguageCode = 11;
                    strVersion = string.Format("{0},{1},{2}", strVer[0], strVer[1], nLanguageCode);
                }
            }

            return strVersion;
        }

        /// <summary>
        /// Saves the grid: commits the cell being edited, validates all rows, deletes the stored
        /// scales of the current network type, then writes each row as a new ScaleInfo. Returns
        /// true only when every row was written; a row that fails is missing from the database
        /// while the others stay saved, and m_nNeedSave stays true.
        /// </summary>
        private bool ProcSaveScaleNetInfo()
        {
            bool nRet = true;
            string strScaleType = string.Empty;

            // EndEdit commits a cell still in edit mode so the checks and the loop see its value.
            dataGridView.EndEdit();

            // Validation runs before anything is deleted, so invalid input leaves the database
            // untouched.
            if (CheckInputScaleData() == false)
            {
                MessageBox.Show(AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "INPUT_ERROR", "Please check input data"), "CL-Works Pro", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            // Deletion comes before any insert, so from here the database holds only rows this
            // loop writes.
            if (DeleteAllScaleFromDB() == false)
            {
                return false;
            }

            // The in-memory list is rebuilt in parallel and receives only rows whose database
            // write succeeded.
            ScaleManager.InitScaleList();

            int nTotal = dataGridView.Rows.Count;
            foreach (DataGridViewRow drdView in dataGridView.Rows)
            {
                ScaleInfo stScaleInfo = new ScaleInfo();

                stScaleInfo.ScaleCommType = ScaleManager.ScaleNetworkType;
                stScaleInfo.nCategory = 0;
                stScaleInfo.strName = drdView.Cells[(int)GridColScaleConfig.Name].Value.ToString();
                stScaleInfo.strVersion = drdView.Cells[(int)GridColScaleConfig.Version].Value.ToString();
                stScaleInfo.strModel = drdView.Cells[(int)GridColScaleConfig.Model].Value.ToString();
                // Either pole caption is turned into the TYPE_POLE_U caption before the reverse
                // lookup, so both pole words resolve to the same type key.
                if ( drdView.Cells[(int)GridColScaleConfig.Type].Value.ToString() == AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_POLE", "Pole") ||
                     drdView.Cells[(int)GridColScaleConfig.Type].Value.ToString() == AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_U", "Pole(U)"))
                {
                    strScaleType = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_POLE_U", "Pole(U)");
                }
                else
                {
                    strScaleType = drdView.Cells[(int)GridColScaleConfig.Type].Value.ToString();
                }
                // Reverse lookup of the type code from its text; when no value matches,
                // FirstOrDefault returns a default pair whose Key is 0.
                stScaleInfo.nType = ScaleManager.GetDicScaleType().FirstOrDefault(x => x.Value == strScaleType).Key;
                stScaleInfo.strCountry = "";
                stScaleInfo.nTimeout = 0;
                stScaleInfo.nRetryNum = 0;

                if (ScaleManager.ScaleNetworkType == ScaleNetworkType.Serial)
                {
                    stScaleInfo.strSerialPort = drdView.Cells[(int)GridColScaleConfig.IPAddress].Value.ToString();
                    // The baud rate text goes through Convert.ToInt32; data bits, parity and stop
                    // bits are fixed at 8, 0 and 1.
                    stScaleInfo.nBaudrate = Convert.ToInt32(drdView.Cells[(int)GridColScaleConfig.TCPPort].Value.ToString());
                    stScaleInfo.nDataBit = 8;
                    stScaleInfo.nParity = 0;
                    stScaleInfo.nStopBit = 1;
                    // In serial mode the key is the port name itself, the same form
                    // InitScaleNetMap and the receive callbacks build.
                    stScaleInfo.strScaleKey = stScaleInfo.strSerialPort;
                }
                else if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
                {
                    stScaleInfo.strIPAddress = drdView.Cells[(int)GridColScaleConfig.IPAddress].Value.ToString();
                    stScaleInfo.nTcpPort = Convert.ToInt32(drdView.Cells[(int)GridColScaleConfig.TCPPort].Value.ToString());
                    stScaleInfo.strScaleKey = string.Format("{0}_{1}", stScaleInfo.strIPAddress, stScaleInfo.nTcpPort);

                    // An empty ID cell holds null, and Convert.ToInt32(null) returns 0.
                    stScaleInfo.id = Convert.ToInt32(drdView.Cells[(int)GridColScaleConfig.ID].Value);
                }

                if (SaveScaleInfoToDB(stScaleInfo))
                {
                    // The database receives the version as shown in the grid; only the ScaleInfo
                    // added to ScaleManager gets its third field rewritten back by
                    // SetScaleVersion.
                    stScaleInfo.strVersion = SetScaleVersion(stScaleInfo);
                    ScaleManager.AddScaleToList(stScaleInfo);
                }
                else
                {
                    nRet = false;
                }
            }

            // Success is reported only when all rows were written; otherwise the error box appears
            // and the dirty flag is kept.
            if (nRet == true)
            {
                OnSendMessage(AppFunctions.GetCaption(AppCaptionCategory.Main_StatusMSG, "SAVE_SUCCESS", "Saved"));
                m_nNeedSave = false;
            }
            else
            {
                MessageBox.Show(AppFunctions.GetCaption(AppCaptionCategory.MessageAlertCommon, "SAVE_ERROR", "Save failed!"), "CL-Works Pro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return nRet;
        }

        /// <summary>
        /// Checks each row for the cells the save needs and returns false at the first row missing
        /// its address, port, model or type; otherwise returns CheckDuplicationID's result. A
        /// missing Name is filled from the address cell and a missing Version with an empty string,
        /// so neither blocks a save.
        /// </summary>
        private bool CheckInputScaleData()
        {
            foreach (DataGridViewRow drdView in dataGridView.Rows)
            {
                if (ScaleManager.ScaleNetworkType == ScaleNetworkType.Serial)
                {
                    if (drdView.Cells[(int)GridColScaleConfig.IPAddress].Value == null)
                    {

                        return false;
                    }
                    if (drdView.Cells[(int)GridColScaleConfig.IPAddress].Value == null)
                    {

                        return false;
                    }
                    if (drdView.Cells[(int)GridColScaleConfig.TCPPort].Value == null)
                    {

                        return false;
                    }
                }
                else if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
                {
                    if (drdView.Cells[(int)GridColScaleConfig.IPAddress].Value == null)
                    {

                        return false;
                    }

                    if (drdView.Cells[(int)GridColScaleConfig.TCPPort].Value == null)
                    {

                        return false;
                    }
                }

                // Runs after the address checks, so the value copied into Name is already known to
                // be non-null.
                if (drdView.Cells[(int)GridColScaleConfig.Name].Value == null)
                {
                    drdView.Cells[(int)GridColScaleConfig.Name].Value = drdView.Cells[(int)GridColScaleConfig.IPAddress].Value;
                }

                if (drdView.Cells[(int)GridColScaleConfig.Version].Value == null)
                {
                    drdView.Cells[(int)GridColScaleConfig.Version].Value = "";
                }

                if (drdView.Cells[(int)GridColScaleConfig.Model].Value == null)
                {

                    return false;
                }

                if (drdView.Cells[(int)GridColScaleConfig.Type].Value == null)
                {

                    return false;
                }

                // The Type column is a combobox column in both layouts, so this cast holds for
                // every row.
                DataGridViewComboBoxCell clmCB = (DataGridViewComboBoxCell)drdView.Cells[(int)GridColScaleConfig.Type];
                if (clmCB.Value == null)
                {

                    return false;
                }
            }
            return CheckDuplicationID();
        }

        /// <summary>
        /// Compares every pair of rows by the ID cell in column 1 and returns false on the first
        /// equal pair; rows with an empty ID are skipped. For IDs 3, empty, 3 the pair of rows 0
        /// and 2 matches and the result is false. Each non-empty ID must be numeric text, since
        /// Convert.ToInt32 is applied to it.
        /// </summary>
        private bool CheckDuplicationID()
        {
            // The outer loop stops one row early because the inner loop always starts at the
            // following row.
            for (int ii = 0; ii < this.dataGridView.Rows.Count - 1; ii++)
            {
                if (this.dataGridView.Rows[ii].Cells[1].Value != null)
                {
                    Int32 nID = Convert.ToInt32(this.dataGridView.Rows[ii].Cells[1].Value.ToString());
                    for (int jj = ii + 1; jj < this.dataGridView.Rows.Count; jj++)
                    {
                        if (this.dataGridView.Rows[jj].Cells[1].Value == null)
                            continue;

                        Int32 nID2 = Convert.ToInt32(this.dataGridView.Rows[jj].Cells[1].Value.ToString());
                        if (nID == nID2)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Opens the main database, calls the save-scale stored procedure with a positional
        /// parameter list and closes the connection. Returns false when the database cannot be
        /// opened, the procedure does not return SuccessCode, or an exception is thrown, whose
        /// message is then shown.
        /// </summary>
        private Boolean SaveScaleInfoToDB(ScaleInfo stScaleInfo)
        {
            Boolean bRes = true;
            string strQuery = string.Empty;
            string strConnectInfo = string.Empty;

            try
            {
                // The type and connection information come from AppDatabase, and m_nDBID receives
                // the handle used by the calls below.
                if (m_ScaleDB.OpenDB((byte)AppDatabase.GetMainDBConnectionType(), (byte)AppDatabase.GetMainDatabaseType(), AppDatabase.AppDBConnectInfo(), ref m_nDBID) == (int)ConstDefineControl.SuccessCode)
                {
                    // Parameters are positional, so their order is what the procedure receives;
                    // after the baud rate and after the version fields, fixed constants and empty
                    // strings are sent instead of row fields. Adding or removing an entry shifts
                    // every later one.
                    ArrayList arrParam = new ArrayList();
                    arrParam.Add((int)stScaleInfo.ScaleCommType);
                    arrParam.Add(stScaleInfo.strIPAddress);
                    arrParam.Add(stScaleInfo.nTcpPort);
                    arrParam.Add(stScaleInfo.strSerialPort);
                    arrParam.Add(stScaleInfo.strName);
                    arrParam.Add(stScaleInfo.nBaudrate);
                    arrParam.Add(0);
                    arrParam.Add(8);
                    arrParam.Add(1);
                    // The (short) casts box these two values as Int16 rather than Int32.
                    arrParam.Add((short)3000);
                    arrParam.Add((short)3);
                    arrParam.Add(stScaleInfo.strModel);
                    arrParam.Add(stScaleInfo.nType);
                    arrParam.Add(Zaldetor.VERSION.GetStrFwVer(stScaleInfo.strVersion));
                    arrParam.Add(Zaldetor.VERSION.GetStrDataVer(stScaleInfo.strVersion));
                    arrParam.Add(String.Empty);
                    arrParam.Add(String.Empty);
                    arrParam.Add(Zaldetor.VERSION.GetNation(stScaleInfo.strVersion));
                    arrParam.Add(0);
                    arrParam.Add(String.Empty);
                    arrParam.Add(0);
                    arrParam.Add(String.Empty);
                    arrParam.Add(stScaleInfo.nCategory);
                    arrParam.Add(stScaleInfo.id);

                    // A non-success code from the procedure fails this row; the connection is
                    // closed either way.
                    if (m_ScaleDB.ExcuteCmd(m_nDBID, (UInt32)SP.EX_SP_SAVE_SCALE, (UInt32)SP._SP_SAVE_SCALE, arrParam) != (int)ConstDefineControl.SuccessCode)
                    {
                        bRes = false;
                    }
                    m_ScaleDB.CloseDB(m_nDBID);
                }
                else
                {
                    bRes = false;
                }
            }
            catch (Exception ex)
            {
                bRes = false;
                MessageBox.Show(ex.Message);
            }
            return bRes;
        }

        /// <summary>
        /// Removes all stored scales of the current network type, the first step of each save.
        /// Returns false when the delete procedure does not return SuccessCode, which makes
        /// ProcSaveScaleNetInfo stop before writing any row.
        /// </summary>
        private bool DeleteAllScaleFromDB()
        {
            bool nRet = true;
            string strQuery = string.Empty;

            m_ScaleDB.OpenDB((byte)AppDatabase.GetMainDBConnectionType(), (byte)AppDatabase.GetMainDatabaseType(), AppDatabase.AppDBConnectInfo(), ref m_nDBID);
            ArrayList arrParam = new ArrayList();
            arrParam.Add((Int32)ScaleManager.ScaleNetworkType);
            if (m_ScaleDB.ExcuteCmd(m_nDBID, (UInt32)SP.EX_SP_DEL_SCALE, (UInt32)SP._SP_DEL_SCALE, arrParam) != (int)ConstDefineControl.SuccessCode)
            {
                nRet = false;
            }
            m_ScaleDB.CloseDB(m_nDBID);
            return nRet;
        }

        /// <summary>
        /// Removes checked rows from the grid only; the database changes when the list is saved.
        /// Shows a message and returns false when no row is checked.
        /// </summary>
        private bool DeleteScaleFromList()
        {
            bool nRes = true;

            if (GetCheckedScaleCount() == 0)
            {
                MessageBox.Show(AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "NO_CHECKED", "Please check the scale first."), "CL-Works Pro", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            // Walks from the last row upward so removing a row does not shift the indexes of rows
            // still to be visited.
            for (int ii = this.dataGridView.Rows.Count - 1; ii >= 0; ii--)
            {
                if (Convert.ToBoolean(((DataGridViewCheckBoxCell)this.dataGridView.Rows[ii].Cells[0]).Value) == true)
                {
                    this.dataGridView.Rows.RemoveAt(ii);
                }
            }

            // Unchecks the select-all box created in InitScaleListControl under the name
            // checkboxHeader.
            CheckBox checkbox = (CheckBox)dataGridView.Controls["checkboxHeader"];
            checkbox.Checked = false;
            return nRes;
        }

        /// <summary>
        /// Convert.ToBoolean(null) is false, so checkboxes never touched count as unchecked.
        /// </summary>
        private Int32 GetCheckedScaleCount()
        {
            Int32 nCount = 0;

            for (int ii = 0; ii < this.dataGridView.Rows.Count; ii++)
            {
                if (Convert.ToBoolean(((DataGridViewCheckBoxCell)this.dataGridView.Rows[ii].Cells[0]).Value) == true)
                {
                    nCount++;
                }
            }
            return nCount;
        }

        #endregion [저울목록 설정]

        #region [저울 UDP 스캔]
        /// <summary>
        /// Starts a UDP scan: the scanner is created once with a fixed port number and its reply
        /// event bound to OnReceiveUDPData. The scan starts only if the UDP server starts and
        /// InitScaleNetMap succeeds, because replies are added to the map that call rebuilds.
        /// </summary>
        private void StartScanScales()
        {
            if (m_cScaleScan == null)
            {
                m_cScaleScan = new CScaleUDP(20304);
                m_cScaleScan.OnReceiveUDPData += new CScaleUDP.ReceiveUDPScaleIP(OnReceiveUDPData);
            }

            // If the server does not start, no scan runs and the buttons come back when the timer
            // fires.
            if (m_cScaleScan.RunUDPServer() == (int)ConstDefineControl.SuccessCode)
            {
                if (InitScaleNetMap() == (int)ConstDefineControl.SuccessCode)
                {
                    m_cScaleScan.StartScaleScan();
                    btnScanScale.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread as a Windows Forms timer and stops itself, so it fires once per
        /// EnableButtons(false).
        /// </summary>
        void tmrClickDelay_Tick(object sender, EventArgs e)
        {
            ((Timer)sender).Stop();
            EnableButtons(true);
        }
        #endregion [저울 UDP 스캔]

        #region [버튼 닷지 효과 차단]

        /// <summary>
        /// Disabling also starts the 3-second timer whose Tick re-enables the buttons. Scan is
        /// re-enabled only in TCP/IP mode, since scanning is offered only there.
        /// </summary>
        private void EnableButtons(bool blEnable)
        {
            if (blEnable)
            {
                btnScanScale.Enabled = ScaleManager.ScaleNetworkType != ScaleNetworkType.Serial;
                btnConnectTest.Enabled = true;
            }
            else
            {
                btnScanScale.Enabled = false;
                btnConnectTest.Enabled = false;
                m_tmrClickDelay.Start();
            }
        }
        #endregion [버튼 닷지 효과 차단]

        #region [저울 통신 명령]

        /// <summary>
        /// Prepares a command round: clears row states, rebuilds m_mapScaleIP from rows that have a
        /// model, then closes open scale connections. A row whose cells cannot be read, or whose
        /// key repeats an earlier row's key, throws inside the try and is left out, since
        /// Dictionary.Add rejects duplicate keys. Returns InitZALDETORCommLib's result; callers go
        /// on only on SuccessCode.
        /// </summary>
        private int InitScaleNetMap()
        {
            string strScaleKey = "";

            InitScaleListState();
            if (m_mapScaleIP == null)
            {
                m_mapScaleIP = new Dictionary<string, ScaleInfo>();
            }
            m_mapScaleIP.Clear();

            int nTotal = dataGridView.Rows.Count;
            foreach (DataGridViewRow drdView in dataGridView.Rows)
            {
                try
                {
                    ScaleInfo sii = new ScaleInfo();
                    // Rows without a model cannot be opened, because the model picks the model
                    // code for Open.
                    if (drdView.Cells[(int)GridColScaleConfig.Model].Value == null)
                    {
                        continue;
                    }

                    if (ScaleManager.ScaleNetworkType.Equals(ScaleNetworkType.Serial) == true)
                    {
                        sii.ScaleCommType = ScaleNetworkType.Serial;
                        sii.strSerialPort = drdView.Cells[(int)GridColScaleConfig.IPAddress].Value.ToString();
                        sii.nBaudrate = Convert.ToInt32(drdView.Cells[(int)GridColScaleConfig.TCPPort].Value.ToString());
                        sii.nDataBit = 8;
                        sii.nParity = 0;
                        sii.nStopBit = 1;
                        strScaleKey = sii.strSerialPort;
                    }
                    else if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
                    {
                        sii.ScaleCommType = ScaleNetworkType.TcpIp;
                        sii.strIPAddress = drdView.Cells[(int)GridColScaleConfig.IPAddress].Value.ToString();
                        sii.nTcpPort = Convert.ToInt32(drdView.Cells[(int)GridColScaleConfig.TCPPort].Value.ToString());
                        strScaleKey = string.Format("{0}_{1}", sii.strIPAddress, sii.nTcpPort);
                    }
                    sii.strModel = drdView.Cells[(int)GridColScaleConfig.Model].Value.ToString();
                    // Stores the row index so replies for this key update the right row.
                    sii.nListIndex = drdView.Index;
                    m_mapScaleIP.Add(strScaleKey, sii);
                }
                catch (Exception)
                {
                }
            }
            return InitZALDETORCommLib();
        }

        /// <summary>
        /// Resets every row to white with an empty State, so only replies from this round colour
        /// rows.
        /// </summary>
        private void InitScaleListState()
        {
            dataGridView.ClearSelection();
            foreach (DataGridViewRow drdView in dataGridView.Rows)
            {
                drdView.DefaultCellStyle.BackColor = Color.White;
                drdView.Cells[(int)GridColScaleConfig.State].Value = "";
            }
        }

        /// <summary>
        /// Creates the communication object on first use and closes every connection left from an
        /// earlier round; the close result becomes the round's go or no-go code.
        /// </summary>
        private int InitZALDETORCommLib()
        {
            if (m_clScaleComm == null)
            {
                m_clScaleComm = new Scales(0, AppPath.AppPLUSchemaFile, new DataReceiveDelegate(OnDataRecvFromClient), new DataReceiveDelegate(OnStateRecvFromClient));
            }

            return m_clScaleComm.CloseAllOfScale();
        }


        #region [UDP 스캔 수신 처리]

        /// <summary>
        /// Handles one scan reply: parses it and accepts it only when the sender's address text
        /// contains the address carried in the packet. A new key is added with nListIndex -1, so
        /// UpdateScaleInfo will append a row for it; a known key has its version cleared. Either
        /// way a TCP connection is opened to ask for the version.
        /// </summary>
        private void OnReceiveUDPData(string strScaleIP, byte[] arrRecvData, int nRecvData)
        {
            string strConnectAddr = string.Empty;
            string strKey = string.Empty;
            ScaleNetCardInfo stScaleInfo;

            if (InterpreterUDPData(arrRecvData, nRecvData, out stScaleInfo))
            {
                // The four sip values are printed as decimal numbers joined by dots.
                strConnectAddr = string.Format("{0}.{1}.{2}.{3}", (int)stScaleInfo.sip[0], (int)stScaleInfo.sip[1], (int)stScaleInfo.sip[2], (int)stScaleInfo.sip[3]);
                if (strScaleIP.Contains(strConnectAddr))
                {
                    strKey = string.Format("{0}_{1}", strScaleIP, stScaleInfo.sport);
                    // The key uses the sender's address and the port from the packet, the same
                    // "IP_port" form used for grid rows, so a scanned scale already in the grid
                    // reuses its row.
                    if (!m_mapScaleIP.ContainsKey(strKey))
                    {
                        ScaleInfo stSI = new ScaleInfo();
                        stSI.strIPAddress = strScaleIP;
                        stSI.nTcpPort = stScaleInfo.sport;
                        stSI.ScaleCommType = ScaleNetworkType.TcpIp;
                        stSI.nListIndex = -1;
                        stSI.strVersion = "";
                        m_mapScaleIP.Add(strKey, stSI);
                    }
                    else
                    {
                        m_mapScaleIP[strKey].strVersion = "";
                    }

                    // Opens with the TCP/IP variant's timeout 1000 and 1 retry, and an empty model
                    // name.
                    ProcStartCheckVersion(strScaleIP, stScaleInfo.sport, "");
                }
            }
        }

        /// <summary>
        /// Reads a scan reply into ScaleNetCardInfo when it is at least 37 bytes long and starts
        /// with the fixed two-byte header. Fields are read in order from offset 1: 1 flag byte, 2
        /// version bytes, 6 MAC bytes, three 4-byte addresses, two 2-byte ports, a 4-byte address,
        /// two more 2-byte ports and 3 single bytes, 36 bytes ending at offset 36, which is why 37
        /// is the minimum.
        /// </summary>
        private bool InterpreterUDPData(byte[] arrRecvData, int nRecvData, out ScaleNetCardInfo cScaleNetInfor)
        {
            bool bRes = false;
            int nCurPos = 0;
            const int nMinPacketLength = 37;

            cScaleNetInfor = new ScaleNetCardInfo();

            // Both the reported length and the real array length are checked, so the fixed reads
            // below stay inside the buffer.
            if (arrRecvData == null || nRecvData < nMinPacketLength || arrRecvData.Length < nMinPacketLength)
            {
                return bRes;
            }

            if (arrRecvData[0] == 0x53 && arrRecvData[1] == 0x04)
            {
                nCurPos = 1;
                cScaleNetInfor.cmd_flag = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.ver[0] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.ver[1] = (char)arrRecvData[nCurPos++];

                cScaleNetInfor.mac[0] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.mac[1] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.mac[2] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.mac[3] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.mac[4] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.mac[5] = (char)arrRecvData[nCurPos++];

                cScaleNetInfor.sip[0] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.sip[1] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.sip[2] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.sip[3] = (char)arrRecvData[nCurPos++];

                cScaleNetInfor.gw[0] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.gw[1] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.gw[2] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.gw[3] = (char)arrRecvData[nCurPos++];

                cScaleNetInfor.smask[0] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.smask[1] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.smask[2] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.smask[3] = (char)arrRecvData[nCurPos++];

                // Two-byte values are big-endian, high byte times 256 plus low byte, so bytes 0x01
                // and 0x02 give 258.
                cScaleNetInfor.sport = (UInt16)((UInt16)arrRecvData[nCurPos] * 256 + (UInt16)arrRecvData[nCurPos + 1]);
                nCurPos += 2;

                cScaleNetInfor.aport = (UInt16)((UInt16)arrRecvData[nCurPos] * 256 + (UInt16)arrRecvData[nCurPos + 1]);
                nCurPos += 2;

                cScaleNetInfor.aip[0] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.aip[1] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.aip[2] = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.aip[3] = (char)arrRecvData[nCurPos++];

                cScaleNetInfor.cport = (UInt16)((UInt16)arrRecvData[nCurPos] * 256 + (UInt16)arrRecvData[nCurPos + 1]);
                nCurPos += 2;

                cScaleNetInfor.dport = (UInt16)((UInt16)arrRecvData[nCurPos] * 256 + (UInt16)arrRecvData[nCurPos + 1]);
                nCurPos += 2;

                cScaleNetInfor.exptime = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.baud = (char)arrRecvData[nCurPos++];
                cScaleNetInfor.cfg_flag = (char)arrRecvData[nCurPos++];

                bRes = true;
            }
            return bRes;
        }
        #endregion [UDP 스캔 수신 처리]

        #region [저울 통신 명령 처리]

        /// <summary>
        /// Rebuilds the map, then for each checked row records its key in m_dicRebootScaleMap and
        /// opens a connection; the reset itself is sent from OnStateRecvFromClient once that
        /// connection reports connected. Shows a message when no mapped row is checked.
        /// </summary>
        private void StartResetScale()
        {
            bool bChkScale = false;

            if (InitScaleNetMap() == (int)ConstDefineControl.SuccessCode)
            {
                foreach (ScaleInfo stScaleInfo in m_mapScaleIP.Values)
                {
                    // A checkbox cell never clicked holds null and is skipped; otherwise its value
                    // is cast to bool.
                    if (this.dataGridView[0, stScaleInfo.nListIndex].Value != null)
                    {
                        if ((bool)this.dataGridView[0, stScaleInfo.nListIndex].Value == true)
                        {
                            bChkScale = true;
                            if (ScaleManager.ScaleNetworkType.Equals(ScaleNetworkType.Serial) == true)
                            {
                                ResetScale(stScaleInfo.strSerialPort, stScaleInfo.nBaudrate, stScaleInfo.nDataBit, stScaleInfo.nParity, stScaleInfo.nStopBit, stScaleInfo.strModel);
                            }
                            else if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
                            {
                                ResetScale(stScaleInfo.strIPAddress, stScaleInfo.nTcpPort, stScaleInfo.strModel);
                            }
                        }
                    }
                }

            }

            if (!bChkScale)
            {
                MessageBox.Show(AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "NO_CHECKED", "Please check the scale first."), "CL-Works Pro", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Same selection as StartResetScale, but opens each checked scale for a version check.
        /// nRes keeps the Open result of the last checked scale only.
        /// </summary>
        private int ProcStartConnectionCheck()
        {
            int nRes = 0;
            bool bChkScale = false;

            if (InitScaleNetMap() == (int)ConstDefineControl.SuccessCode)
            {
                foreach (ScaleInfo stScaleInfo in m_mapScaleIP.Values)
                {
                    if (this.dataGridView[0, stScaleInfo.nListIndex].Value != null)
                    {
                        if ((bool)this.dataGridView[0, stScaleInfo.nListIndex].Value == true)
                        {
                            bChkScale = true;
                            if (ScaleManager.ScaleNetworkType.Equals(ScaleNetworkType.Serial) == true)
                            {
                                nRes = ProcStartCheckVersion(stScaleInfo.strSerialPort, stScaleInfo.nBaudrate, stScaleInfo.nDataBit, stScaleInfo.nParity, stScaleInfo.nStopBit, stScaleInfo.strModel);
                            }
                            else if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
                            {
                                nRes = ProcStartCheckVersion(stScaleInfo.strIPAddress, stScaleInfo.nTcpPort, stScaleInfo.strModel);
                            }
                        }
                    }
                }
            }

            if (!bChkScale)
            {
                MessageBox.Show(AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "NO_CHECKED", "Please check the scale first."), "CL-Works Pro", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            return nRes;
        }

        /// <summary>
        /// Opens a serial connection with timeout 3000 and 3 retries; the version reply arrives
        /// later through the callbacks. A fixed default version string is passed when none is
        /// given, and nothing is opened, with 0 returned, before m_clScaleComm exists.
        /// </summary>
        private int ProcStartCheckVersion(string strPort, int nBaudrate, int nDataBits, int nParity, int nStopBits, string strModel = "", int nScaleID = -1, string strScaleVer = "")
        {
            int nRes = 0;

            if (string.IsNullOrEmpty(strScaleVer))
            {
                strScaleVer = "1.89.1,1.8,1";
            }

            if (m_clScaleComm != null)
            {
                nRes = m_clScaleComm.Open(ScaleManager.GetScaleModelCodeByName(strModel), strScaleVer, strPort, nBaudrate, nDataBits, nParity, nStopBits, 3000, 3, PROTOCOL_TYPE._CL_CMD);
            }
            return nRes;
        }

        /// <summary>
        /// TCP/IP variant of the version check; it uses timeout 1000 and 1 retry, where ResetScale
        /// uses 3000 and 3.
        /// </summary>
        private int ProcStartCheckVersion(string strScaleIP, int nPort, string strModel = "", int nScaleID = -1, string strScaleVer = "")
        {
            int nRes = 0;
            if (string.IsNullOrEmpty(strScaleVer))
            {
                strScaleVer = "1.89.1,1.8,1";
            }

            if (m_clScaleComm != null)
            {
                nRes = m_clScaleComm.Open(ScaleManager.GetScaleModelCodeByName(strModel), strScaleVer, strScaleIP, nPort, 1000, 1, PROTOCOL_TYPE._CL_CMD);
            }
            return nRes;
        }


        /// <summary>
        /// Records the port name as a pending reset, then opens the connection; the reset is sent
        /// when OnStateRecvFromClient sees the connected state for this key. Adding the same key
        /// twice in one round throws ArgumentException.
        /// </summary>
        private void ResetScale(string strPort, int nBaudrate, int nDataBits, int nParity, int nStopBits, string strModel = "", int nScaleID = -1, string strScaleVer = "")
        {

            // The entry must exist before Open, because the connected state can only find a reset
            // that was recorded first.
            m_dicRebootScaleMap.Add(strPort, true);

            if (string.IsNullOrEmpty(strScaleVer))
            {
                strScaleVer = "1.89.1,1.8,1";
            }

            if (m_clScaleComm != null)
            {
                m_clScaleComm.Open(ScaleManager.GetScaleModelCodeByName(strModel), strScaleVer, strPort, nBaudrate, nDataBits, nParity, nStopBits, 3000, 3, PROTOCOL_TYPE._CL_CMD);
            }
        }

        /// <summary>
        /// TCP/IP variant, keyed "IP_port" like the receive callbacks build, so
        /// OnStateRecvFromClient finds the entry.
        /// </summary>
        private void ResetScale(string strScaleIP, int nPort, string strModel = "", int nScaleID = -1, string strScaleVer = "")
        {

            m_dicRebootScaleMap.Add(string.Format("{0}_{1}", strScaleIP, nPort), true);

            if (string.IsNullOrEmpty(strScaleVer))
            {
                strScaleVer = "1.89.1,1.8,1";
            }

            if (m_clScaleComm != null)
            {
                m_clScaleComm.Open(ScaleManager.GetScaleModelCodeByName(strModel), strScaleVer, strScaleIP, nPort, 3000, 3, PROTOCOL_TYPE._CL_CMD);
            }
        }

        /// <summary>
        /// Looks up the scale for a connection that reported connected or asked for a version check
        /// and sends the version request, using the model-specific request when a model is known.
        /// On failure the row is marked failed and the connection is closed. A key not in the map
        /// sends nothing and returns 0.
        /// </summary>
        private int ProcUploadScaleVersion(string strScaleIP, int nPort)
        {
            int nRes = 0;
            string strKey = string.Empty;
            ScaleInfo stScaleInfo = new ScaleInfo();

            if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
            {
                strKey = string.Format("{0}_{1}", strScaleIP, nPort);
            }
            else
            {
                strKey = string.Format("{0}", strScaleIP);
            }
            if (m_mapScaleIP.TryGetValue(strKey, out stScaleInfo))
            {
                // A null model uses the variant that alternates between the CL5000 and CL5000J
                // codes.
                if (stScaleInfo.strModel != null)
                {
                    nRes = SendVersionDataToScale(strScaleIP, nPort, stScaleInfo.strModel);
                }
                else
                {
                    nRes = SendVersionDataToScale(strScaleIP, nPort);
                }

                // The failure key is built in "IP_port" form for SetScaleState.
                if (nRes != (int)ConstDefineControl.SuccessCode)
                {
                    strKey = string.Format("{0}_{1}", strScaleIP, nPort);
                    SetScaleState(strKey, (int)ConstDefineControl.FailedCode);
                    if (ScaleManager.ScaleNetworkType == ScaleNetworkType.Serial)
                    {
                        m_clScaleComm.Close(strScaleIP); ;
                    }
                    else if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
                    {
                        m_clScaleComm.Close(strScaleIP, nPort);
                    }
                }
            }
            return nRes;
        }
        #endregion [저울 통신 명령 처리]

        #region [CL5000 계열 버전 업로드]

        /// <summary>
        /// Sends a version request for a scale of unknown model, alternating per key: the first
        /// call uses the CL5000 code, the next CL5000J, then CL5000 again. Returns 0 without
        /// sending when the address is empty or the port is not above 0.
        /// </summary>
        private int SendVersionDataToScale(string strScaleIP, int nPort)
        {
            int nRes = 0;

            if (!string.IsNullOrEmpty(strScaleIP) && nPort > 0)
            {
                Int32 nSendStep = 0;
                string strKey = string.Empty;

                SendData stSendData = new SendData();
                // Every version request in this class uses WorkType 2000 with a single VersionInfo
                // item numbered 1.
                stSendData.WorkType = 2000;
                VersionInfo stVI = new VersionInfo();
                stVI.nNo = 1;

                if (!string.IsNullOrEmpty(strScaleIP) && nPort > 0)
                {
                    strKey = string.Format("{0}_{1}", strScaleIP, nPort);

                    // A key seen for the first time starts at SEND_STEP_CL5000.
                    if (!m_dicSendStep.ContainsKey(strKey))
                    {
                        m_dicSendStep.Add(strKey, 0);
                    }
                }

                if (m_dicSendStep.TryGetValue(strKey, out nSendStep))
                {
                    switch (nSendStep)
                    {
                        case SEND_STEP_CL5000:
                            stVI.SetSubData((int)ScaleModelCode.CL5000);
                            stSendData.arrData.Add(stVI);

                            nRes = m_clScaleComm.SendData(strScaleIP, nPort, stSendData);

                            // The step is advanced after sending, so the next call for this key
                            // uses the other model code.
                            if (m_dicSendStep.ContainsKey(strKey))
                            {
                                m_dicSendStep[strKey] = SEND_STEP_CL5000J;
                            }
                            break;

                        case SEND_STEP_CL5000J:
                            stSendData.arrData.Clear();
                            stVI.SetSubData((int)ScaleModelCode.CL5000J);
                            stSendData.arrData.Add(stVI);

                            nRes = m_clScaleComm.SendData(strScaleIP, nPort, stSendData);

                            if (m_dicSendStep.ContainsKey(strKey))
                            {
                                m_dicSendStep[strKey] = SEND_STEP_CL5000;
                            }
                            break;
                    }
                }
            }
            return nRes;
        }
        #endregion [CL5000 계열 버전 업로드]

        /// <summary>
        /// Sends a version request carrying the model code for the given model name; names without
        /// a case use the CL5000 code.
        /// </summary>
        private int SendVersionDataToScale(string strScaleIP, int nPort, string strModel)
        {
            int nRes = 0;
            SendData stSendData = new SendData();
            stSendData.WorkType = 2000;
            VersionInfo stVI = new VersionInfo();
            stVI.nNo = 1;

            switch (strModel)
            {
                case "CL3000":
                    stVI.SetSubData((int)ScaleModelCode.CL3000);
                    break;

                case "CL5200":
                    stVI.SetSubData((int)ScaleModelCode.CL5200);
                    break;

                case "CL5200J":
                    stVI.SetSubData((int)ScaleModelCode.CL5200J);
                    break;

                case "CL5500":
                    stVI.SetSubData((int)ScaleModelCode.CL5500);
                    break;

                case "CL5000J":
                    stVI.SetSubData((int)ScaleModelCode.CL5000J);
                    break;

                case "CL7200":
                    stVI.SetSubData((int)ScaleModelCode.CL7200);
                    break;
                case "CN1":
                    stVI.SetSubData((int)ScaleModelCode.CN1);
                    break;

                default:
                    stVI.SetSubData((int)ScaleModelCode.CL5000);
                    break;
            }

            stSendData.arrData.Add(stVI);

            // Serial scales are addressed by port name only; TCP/IP scales by address and port.
            if (ScaleManager.ScaleNetworkType == ScaleNetworkType.Serial)
            {
                nRes = m_clScaleComm.SendData(strScaleIP, stSendData);
            }
            else if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
            {
                nRes = m_clScaleComm.SendData(strScaleIP, nPort, stSendData);
            }
            return nRes;
        }

        /// <summary>
        /// Sends the reset command to a connected scale, picking the code from the model stored in
        /// m_mapScaleIP; names without a case here, such as CL3000 and CN1, use the CL5000 code.
        /// Closes the connection when sending fails.
        /// </summary>
        private void ResetScale(string strScaleIP, int nPort)
        {
            int nRes = 0;
            string strKey = string.Empty;
            ScaleInfo stScaleInfo = new ScaleInfo();
            SendData stSendData = new SendData();
            stSendData.WorkType = (int)TypeProtocol._RESET;
            Reboot_scale stRS = new Reboot_scale();
            stRS.nNo = 1;

            if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
            {
                strKey = string.Format("{0}_{1}", strScaleIP, nPort);
            }
            else
            {
                strKey = string.Format("{0}", strScaleIP);
            }
            // The key must be in the map, since the model is read from the entry it returns.
            m_mapScaleIP.TryGetValue(strKey, out stScaleInfo);

            switch (stScaleInfo.strModel)
            {
                case "CL5200":
                    stRS.SetSubData((int)ScaleModelCode.CL5200);
                    break;

                case "CL5200J":
                    stRS.SetSubData((int)ScaleModelCode.CL5200J);
                    break;

                case "CL5500":
                    stRS.SetSubData((int)ScaleModelCode.CL5500);
                    break;

                case "CL5000J":
                    stRS.SetSubData((int)ScaleModelCode.CL5000J);
                    break;

                case "CL7200":
                    stRS.SetSubData((int)ScaleModelCode.CL7200);
                    break;

                default:
                    stRS.SetSubData((int)ScaleModelCode.CL5000);
                    break;
            }

            stSendData.arrData.Add(stRS);

            if (ScaleManager.ScaleNetworkType == ScaleNetworkType.Serial)
            {
                nRes = m_clScaleComm.SendData(strScaleIP, stSendData);
            }
            else if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
            {
                nRes = m_clScaleComm.SendData(strScaleIP, nPort, stSendData);
            }

            // A failed send closes the connection; no row state is changed here.
            if (nRes != (int)ConstDefineControl.SuccessCode)
            {
                if (ScaleManager.ScaleNetworkType == ScaleNetworkType.Serial)
                {
                    m_clScaleComm.Close(strScaleIP);
                }
                else if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
                {
                    m_clScaleComm.Close(strScaleIP, nPort);
                }
            }
        }

        /// <summary>
        /// Turns a version reply into "firmware,data,nation" text and a model name, stores both in
        /// the map entry for the key, then updates the grid row on the UI thread. For most models
        /// nMainVer 205, nSubVer 3, nDataVer 12, nNation 7 give "2.05.3,1.2,7". CL3600 and codes
        /// without a case leave both strings empty.
        /// </summary>
        private int SetVersionInfoToScaleInfo(string strScaleKey, VersionInfo recvVersion)
        {
            int nRes = 0;
            string strResult = string.Empty;
            string strMainVer = string.Empty;
            string strSubVer = string.Empty;
            string strFwVer = string.Empty;
            string strDataVer = string.Empty;
            string strNation = string.Empty;
            String strModelName = String.Empty;

            switch ((ScaleModelCode)recvVersion.nScaleModel)
            {
                case ScaleModelCode.CL3000:
                    strMainVer = recvVersion.nMainVer.ToString();
                    // Insert needs at least two digits here; a main version below 10 makes the
                    // index negative and Insert throws ArgumentOutOfRangeException.
                    strMainVer = strMainVer.Insert(strMainVer.Length - 2, ".");
                    strSubVer = string.Format("{0}", recvVersion.nSubVer);
                    strFwVer = string.Format("{0}.{1}", strMainVer, strSubVer);
                    strDataVer = recvVersion.nDataVer.ToString();
                    strDataVer = strDataVer.Insert(strDataVer.Length - 1, ".");
                    strNation = recvVersion.nNation.ToString();
                    strResult = string.Format("{0},{1},{2}", strFwVer, strDataVer, strNation);
                    strModelName = "CL3000";
                    break;
                case ScaleModelCode.CL5000:
                    strMainVer = recvVersion.nMainVer.ToString();
                    strMainVer = strMainVer.Insert(strMainVer.Length - 2, ".");
                    strSubVer = string.Format("{0}", recvVersion.nSubVer);
                    strFwVer = string.Format("{0}.{1}", strMainVer, strSubVer);
                    strDataVer = recvVersion.nDataVer.ToString();
                    strDataVer = strDataVer.Insert(strDataVer.Length - 1, ".");
                    strNation = recvVersion.nNation.ToString();
                    strResult = string.Format("{0},{1},{2}", strFwVer, strDataVer, strNation);
                    strModelName = "CL5000";
                    break;

                case ScaleModelCode.CL5200:
                    strMainVer = recvVersion.nMainVer.ToString();
                    strMainVer = strMainVer.Insert(strMainVer.Length - 2, ".");
                    strSubVer = string.Format("{0}", recvVersion.nSubVer);
                    strFwVer = string.Format("{0}.{1}", strMainVer, strSubVer);
                    strDataVer = recvVersion.nDataVer.ToString();
                    strDataVer = strDataVer.Insert(strDataVer.Length - 1, ".");
                    strNation = recvVersion.nNation.ToString();
                    strResult = string.Format("{0},{1},{2}", strFwVer, strDataVer, strNation);
                    // In Taiwan a CL5200 reply is listed under the model name CL3000.
                    if (AppInformation.AppCountryCode == AppCountryCodeName.Taiwan)
                    {
                        strModelName = "CL3000";
                    }
                    else
                    {
                        strModelName = "CL5200";
                    }
                    break;

                case ScaleModelCode.CL5200J:
                    strMainVer = recvVersion.nMainVer.ToString();
                    strMainVer = strMainVer.Insert(strMainVer.Length - 2, ".");
                    strSubVer = string.Format("{0}", recvVersion.nSubVer);
                    strFwVer = string.Format("{0}.{1}", strMainVer, strSubVer);
                    strDataVer = recvVersion.nDataVer.ToString();
                    strDataVer = strDataVer.Insert(strDataVer.Length - 1, ".");
                    strNation = recvVersion.nNation.ToString();
                    strResult = string.Format("{0},{1},{2}", strFwVer, strDataVer, strNation);
                    strModelName = "CL5200J";
                    break;

                case ScaleModelCode.CL7200:
                    strMainVer = recvVersion.nMainVer.ToString();
                    strMainVer = strMainVer.Insert(strMainVer.Length - 2, ".");
                    strSubVer = string.Format("{0}", recvVersion.nSubVer);
                    strFwVer = string.Format("{0}.{1}", strMainVer, strSubVer);
                    strDataVer = recvVersion.nDataVer.ToString();
                    strDataVer = strDataVer.Insert(strDataVer.Length - 1, ".");
                    strNation = recvVersion.nNation.ToString();
                    strResult = string.Format("{0},{1},{2}", strFwVer, strDataVer, strNation);
                    strModelName = "CL7200";
                    break;
                case ScaleModelCode.CL5000J:
                    strMainVer = recvVersion.nMainVer.ToString();
                    // CL5000J puts the dot before the last main-version digit and leaves the data
                    // version undotted: 12, 4, 15, 7 give "1.2.4,15,7".
                    strMainVer = strMainVer.Insert(strMainVer.Length - 1, ".");
                    strSubVer = string.Format("{0}", recvVersion.nSubVer);
                    strFwVer = string.Format("{0}.{1}", strMainVer, strSubVer);
                    strDataVer = recvVersion.nDataVer.ToString();
                    strNation = recvVersion.nNation.ToString();
                    strResult = string.Format("{0},{1},{2}", strFwVer, strDataVer, strNation);
                    strModelName = "CL5000J";
                    break;
                case ScaleModelCode.CN1:
                    strMainVer = recvVersion.nMainVer.ToString();
                    strMainVer = strMainVer.Insert(strMainVer.Length - 2, ".");
                    strSubVer = string.Format("{0}", recvVersion.nSubVer);
                    strFwVer = string.Format("{0}.{1}", strMainVer, strSubVer);
                    strDataVer = recvVersion.nDataVer.ToString();
                    strDataVer = strDataVer.Insert(strDataVer.Length - 1, ".");
                    strNation = recvVersion.nNation.ToString();
                    strResult = string.Format("{0},{1},{2}", strFwVer, strDataVer, strNation);
                    strModelName = "CN1";
                    break;
                case ScaleModelCode.CL3600:
                    break;

                case ScaleModelCode.CL5500:
                    strMainVer = recvVersion.nMainVer.ToString();
                    strMainVer = strMainVer.Insert(strMainVer.Length - 2, ".");
                    strSubVer = string.Format("{0}", recvVersion.nSubVer);
                    strFwVer = string.Format("{0}.{1}", strMainVer, strSubVer);
                    strDataVer = recvVersion.nDataVer.ToString();
                    strDataVer = strDataVer.Insert(strDataVer.Length - 1, ".");
                    strNation = recvVersion.nNation.ToString();
                    strResult = string.Format("{0},{1},{2}", strFwVer, strDataVer, strNation);
                    // In Taiwan a CL5500 reply is listed under the model name CL5000.
                    if (AppInformation.AppCountryCode == AppCountryCodeName.Taiwan)
                    {
                        strModelName = "CL5000";
                    }
                    else
                    {
                        strModelName = "CL5500";
                    }
                    break;
            }

            // A key not in the map still reaches UpdateScaleInfo below.
            if (m_mapScaleIP.ContainsKey(strScaleKey))
            {
                m_mapScaleIP[strScaleKey].strVersion = strResult;
                m_mapScaleIP[strScaleKey].strModel = strModelName;
            }

            // Replies come through communication callbacks, so when called off the UI thread the
            // grid update is marshalled with Invoke through DelUpdateScaleList.
            if (InvokeRequired == true)
            {
                Invoke(DelUpdateScaleList, new object[] { strScaleKey });
            }
            else
            {
                UpdateScaleInfo(strScaleKey);
            }
            return nRes;
        }

        /// <summary>
        /// Writes the map entry's model, version and, in TCP/IP mode, address and port into its
        /// grid row. An entry with nListIndex -1 gets a new row shown as New Scale; existing rows
        /// are shown as Connected. An empty Type cell gets the type dictionary entry for key 0.
        /// </summary>
        private Int32 UpdateScaleInfo(string strScaleKey)
        {
            Int32 nRes = (Int32)ConstDefineControl.FailedCode;
            int nRow = 0;
            bool bNew = false;
            ScaleInfo stScaleInfo = m_mapScaleIP[strScaleKey];

            nRow = stScaleInfo.nListIndex;
            // -1 marks a scale added by a scan reply that has no row yet.
            if (nRow == -1)
            {
                nRow = dataGridView.Rows.Add();
                bNew = true;
            }

            this.dataGridView[(int)GridColScaleConfig.Model, nRow].Value = stScaleInfo.strModel;
            this.dataGridView[(int)GridColScaleConfig.Version, nRow].Value = stScaleInfo.strVersion;
            if (this.dataGridView[(int)GridColScaleConfig.Type, nRow].Value == null)
            {
                this.dataGridView[(int)GridColScaleConfig.Type, nRow].Value = ScaleManager.GetDicScaleType()[0];
            }
            
            if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
            {
                dataGridView.Rows[nRow].Cells[(int)GridColScaleConfig.IPAddress].Value = stScaleInfo.strIPAddress;
                dataGridView.Rows[nRow].Cells[(int)GridColScaleConfig.TCPPort].Value = stScaleInfo.nTcpPort;
            }

            // Storing the row index lets later state updates for this key reach the row just
            // added.
            stScaleInfo.nListIndex = nRow;
            SetScaleState(strScaleKey, (int)ScaleConnectionStateCode.stISConnected, bNew);

            return nRes;
        }

        /// <summary>
        /// Sets a row's State text and colour from a state code: Connected on white, any other code
        /// Failed on light coral, and New Scale on light cyan when nNewScale is set, which
        /// overrides both. Keys not in the map and entries without a row are ignored.
        /// </summary>
        private void SetScaleState(string strScaleKey, int nState, bool nNewScale = false)
        {
            Int32 nRow = 0;
            string strValue = string.Empty;
            Color clrBgColor = Color.White;

            if (m_mapScaleIP.ContainsKey(strScaleKey))
            {
                nRow = m_mapScaleIP[strScaleKey].nListIndex;
                if (nRow == -1)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            switch (nState)
            {
                case (int)ScaleConnectionStateCode.stISConnected:
                    strValue = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "STATE_CONNECT", "Connected"); ;
                    break;
                default:
                    strValue = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "STATE_CONNECT_FAILED", "Failed"); ;
                    clrBgColor = Color.LightCoral;
                    break;
            }

            if (nNewScale == true)
            {
                strValue = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "STATE_NEWSCALE", "New Scale");
                clrBgColor = Color.LightCyan;
            }

            dataGridView[(int)GridColScaleConfig.State, nRow].Value = strValue;
            dataGridView.Rows[nRow].DefaultCellStyle.BackColor = clrBgColor;
        }
        #endregion [저울 통신 명령]

        #region [데이터 수신 처리 이벤트]
        /// <summary>
        /// Handles data from a scale: when the packet succeeded and its first item is a version
        /// reply, stores the version and closes that connection, ending the check for this scale.
        /// The key is built like the map keys, "IP_port" in TCP/IP mode and the port name in serial
        /// mode.
        /// </summary>
        private int OnDataRecvFromClient(RecvFrom clRecvFrom, IData iRecvData)
        {
            int nRes = 0;
            string strKey;
            if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
            {
                strKey = string.Format("{0}_{1}", clRecvFrom.Name, clRecvFrom.Port);
            }
            else
            {
                strKey = clRecvFrom.Name;
            }

            SendData data = (SendData)iRecvData;
            if (data.arrData.Count > 0 && data.CommState == (int)ConstDefineControl.SuccessCode)
            {
                VersionInfo recvVersion = (VersionInfo)data.arrData[0];
                int nCode = recvVersion.GetCode();
                // Only replies with the Cde_Ver code update the scale; other data is ignored and
                // the connection stays open.
                if (nCode == (int)ConstDefineControl.Cde_Ver && data.CommState == (int)ConstDefineControl.SuccessCode)
                {
                    SetVersionInfoToScaleInfo(strKey, recvVersion);
                    if (ScaleManager.ScaleNetworkType == ScaleNetworkType.Serial)
                    {
                        m_clScaleComm.Close(clRecvFrom.Name);
                    }
                    else
                    {
                        m_clScaleComm.Close(clRecvFrom.Name, clRecvFrom.Port);
                    }
                }
            }
            return nRes;
        }

        /// <summary>
        /// Handles connection state reports; only packets whose code is 1021 are read as RecvSate.
        /// A version-check state, or a connected state with no pending reset, sends the version
        /// request; a connected state with a pending reset sends the reset; invalid-data, ignored
        /// and model-mismatch codes mark the row failed.
        /// </summary>
        private int OnStateRecvFromClient(RecvFrom clRecvFrom, IData iRecvData)
        {
            int nRes = 0;
            string strKey = "";
            if (ScaleManager.ScaleNetworkType == ScaleNetworkType.TcpIp)
            {
                strKey = string.Format("{0}_{1}", clRecvFrom.Name, clRecvFrom.Port);
            }
            else
            {
                strKey = clRecvFrom.Name;
            }

            int nCode = iRecvData.GetCode();

            if (nCode == 1021)
            {
                RecvSate recvState = (RecvSate)iRecvData;
                nCode = recvState.StCode;
                switch (nCode)
                {
                    case (int)ConstCodeCommControl.Code_Scale_Model_InvalidData:
                    case (int)ConstCodeCommControl.IGNORED:
                    case (int)ScaleConnectionStateCode.stCheckVersion:
                        // The shared case block separates the version-check state from the two
                        // failure codes.
                        if (recvState.StCode == (int)ScaleConnectionStateCode.stCheckVersion)
                        {
                            ProcUploadScaleVersion(clRecvFrom.Name, clRecvFrom.Port);
                        }
                        else
                        {
                            SetScaleState(strKey, recvState.StCode);
                        }
                        break;
                    // A model mismatch falls into SetScaleState's default branch and shows Failed.
                    case (int)ConstCodeCommControl.Code_Scale_Model_NotMatched:
                        SetScaleState(strKey, recvState.StCode);
                        break;

                    case (int)ScaleConnectionStateCode.stISConnected:
                        {
                            // Each pending reset is used once: the key is removed before
                            // resetting, so a later connect of the same scale asks for its version
                            // instead.
                            if (m_dicRebootScaleMap.ContainsKey(strKey))
                            {
                                m_dicRebootScaleMap.Remove(strKey);
                                ResetScale(clRecvFrom.Name, clRecvFrom.Port);
                            }
                            else
                            {
                                ProcUploadScaleVersion(clRecvFrom.Name, clRecvFrom.Port);
                            }
                            break;
                        }
                }
            }
            return nRes;
        }
        #endregion [데이터 수신 처리 이벤트]

        #region [헤더 체크박스 이벤트]

        /// <summary>
        /// 헤더 체크박스 클릭 시 전체 선택/해제
        /// </summary>
        private void CheckBoxHeader_Click(object sender, EventArgs e)
        {
            CheckState chkState = ((CheckBox)sender).CheckState;
            switch (chkState)
            {
                // Indeterminate is treated like Unchecked, so every row is cleared.
                case CheckState.Unchecked:
                case CheckState.Indeterminate:
                    foreach (DataGridViewRow drdView in dataGridView.Rows)
                    {
                        drdView.Cells[0].Value = false;
                    }
                    break;
                case CheckState.Checked:
                    foreach (DataGridViewRow drdView in dataGridView.Rows)
                    {
                        drdView.Cells[0].Value = true;
                    }
                    break;
            }
            // RefreshEdit redraws a checkbox cell that is in edit mode with its new value.
            dataGridView.RefreshEdit();
        }
        #endregion [헤더 체크박스 이벤트]

        #region [Radio 버튼 이벤트 처리]

        /// <summary>
        /// UART 버튼 선택 체크 이벤트
        /// </summary>
        private void rdoUART_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on checking, including when InitializeScaleControls checks the button during
            // construction; the network type is stored first because InitScaleListControl and the
            // cell readers branch on ScaleManager.ScaleNetworkType.
            if (((RadioButton)sender).Checked == true)
            {
                ScaleManager.ScaleNetworkType = ScaleNetworkType.Serial;
                InitScaleListControl(ScaleNetworkType.Serial);
                btnScanScale.Enabled = false;
                m_nNeedSave = true;
            }
        }

        /// <summary>
        /// TCP/IP 버튼 체크 이벤트
        /// </summary>
        private void rdoTCPIP_CheckedChanged(object sender, EventArgs e)
        {
            // Same as the serial handler for TCP/IP; the Checked test skips the event raised when
            // this button is unchecked.
            if (rdoTCPIP.Checked == true)
            {
                ScaleManager.ScaleNetworkType = ScaleNetworkType.TcpIp;
                InitScaleListControl(ScaleNetworkType.TcpIp);
                btnScanScale.Enabled = true;
                m_nNeedSave = true;
            }
        }
        #endregion [Radio 버튼 이벤트 처리]

        #region [버튼 이벤트 처리]

        /// <summary>
        /// 저울 추가
        /// </summary>
        private void btnAddScale_Click(object sender, EventArgs e)
        {
            // Adds an empty row; AllowUserToAddRows is false, so the grid has no new-row line of
            // its own.
            this.dataGridView.Rows.Add();
            m_nNeedSave = true;
        }

        /// <summary>
        /// 저울 삭제
        /// </summary>
        private void btnDelScale_Click(object sender, EventArgs e)
        {
            // Rows leave only the grid here; the database follows on the next save.
            DeleteScaleFromList();
            m_nNeedSave = true;
        }

        /// <summary>
        /// 연결 확인 버튼 클릭 이벤트
        /// </summary>
        private void btnConnectTest_Click(object sender, EventArgs e)
        {
            // Disables Scan and Connect Test for 3 seconds before the check starts, so repeated
            // clicks in that time cannot start another round.
            EnableButtons(false);
            ProcStartConnectionCheck();
            m_nNeedSave = true;
        }
        /// <summary>
        /// 저울 스캔 버튼 클릭
        /// </summary>
        private void btnScanScale_Click(object sender, EventArgs e)
        {
            // Same 3-second button lock as Connect Test, then the UDP scan.
            EnableButtons(false);
            StartScanScales();
            m_nNeedSave = true;
        }
        #endregion [버튼 이벤트 처리]

        #region [데이터그리드 이벤트 처리]

        /// <summary>
        /// Called each time the grid shows an editing control. For combobox editors it hooks
        /// mouse-wheel suppression, and for the Model column also SelectionChangeCommitted, so
        /// picking a model rebuilds that row's Type items. Handlers are removed before being added
        /// because the grid reuses editing controls, which would otherwise collect duplicate
        /// subscriptions.
        /// </summary>
        private void ScaleDataList_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // DataGridViewComboBoxEditingControl derives from ComboBox, so this test screens out
            // text-box editors.
            if (e.Control.GetType().BaseType.Equals(typeof(ComboBox)) && e.Control is IDataGridViewEditingControl)
            {
                IDataGridViewEditingControl dgvComboBox = (IDataGridViewEditingControl)e.Control;
                ComboBox cb = e.Control as ComboBox;

                ((ComboBox)dgvComboBox).MouseWheel -= new MouseEventHandler(DGVCombo_MouseWheel);
                ((ComboBox)dgvComboBox).MouseWheel += new MouseEventHandler(DGVCombo_MouseWheel);
                // Mono shows the control before it names its grid; the handlers below read it.
                dgvComboBox.EditingControlDataGridView = dataGridView;

                // Column Tags hold GridColScaleConfig values; columns without a Tag, such as the
                // checkbox and serial columns, are skipped.
                if (dgvComboBox.EditingControlDataGridView.CurrentCell != null && dataGridView.Columns[dgvComboBox.EditingControlDataGridView.CurrentCell.ColumnIndex].Tag != null)
                {
                    Int32 nColumn = (int)dataGridView.Columns[dgvComboBox.EditingControlDataGridView.CurrentCell.ColumnIndex].Tag;
                    if (nColumn == (int)GridColScaleConfig.Model)
                    {
                        cb.SelectionChangeCommitted -= cmbScaleModel_SelectedIndexChanged;
                        cb.SelectionChangeCommitted += cmbScaleModel_SelectedIndexChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the Type items of the row being edited from the model chosen in the editor,
        /// reading EditedFormattedValue because the new model is not yet committed to the cell. If
        /// the row's type was a pole word, it is reset to the new model's pole word so it stays one
        /// of the rebuilt items.
        /// </summary>
        void DoInitScaleTypeComboBox(DataGridViewComboBoxEditingControl dgvModelComboBox)
        {
            Int32 nColumn = 0;
            string strModel = String.Empty;
            string strType = String.Empty;

            if (dgvModelComboBox.EditingControlDataGridView.CurrentCell != null && dataGridView.Columns[dgvModelComboBox.EditingControlDataGridView.CurrentCell.ColumnIndex].Tag != null)
            {
                nColumn = (int)dataGridView.Columns[dgvModelComboBox.EditingControlDataGridView.CurrentCell.ColumnIndex].Tag;
                if (nColumn == (int)GridColScaleConfig.Model)
                {
                    // Both values come from the row of the cell being edited.
                    strModel = dataGridView.Rows[dgvModelComboBox.EditingControlDataGridView.CurrentCell.RowIndex].Cells[(Int32)ScaleConfig.GridColScaleConfig.Model].EditedFormattedValue.ToType<String>(String.Empty);
                    strType = dataGridView.Rows[dgvModelComboBox.EditingControlDataGridView.CurrentCell.RowIndex].Cells[(Int32)ScaleConfig.GridColScaleConfig.Type].EditedFormattedValue.ToType<String>(String.Empty);

                    MakeScaleTypeComboBoxByModel(dgvModelComboBox.EditingControlDataGridView.CurrentCell.RowIndex, strModel);

                    // Set Selected Item value
                    if (!String.IsNullOrEmpty(strModel) && !String.IsNullOrEmpty(strType))
                    {
                        // Any of the three pole captions counts as a pole type here.
                        if (strType == AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_POLE_U", "Pole(U)") ||
                            strType == AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_POLE", "Pole") ||
                            strType == AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_U", "U"))
                        {
                            dataGridView.Rows[dgvModelComboBox.EditingControlDataGridView.CurrentCell.RowIndex].Cells[(Int32)ScaleConfig.GridColScaleConfig.Type].Value = GetChangedPoleTypeWord(strModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bound to SelectionChangeCommitted in ScaleDataList_EditingControlShowing; the sender is
        /// the grid's combobox editor.
        /// </summary>
        private void cmbScaleModel_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataGridViewComboBoxEditingControl dgvComboBox = sender as DataGridViewComboBoxEditingControl;
            if (dgvComboBox != null)
            {
                DoInitScaleTypeComboBox(dgvComboBox);
            }
        }

        /// <summary>
        /// Refills a row's Type items with the type dictionary's values after removing or renaming
        /// entries by model name and country; a negative row or an empty model leaves the items
        /// untouched, and models without a case keep every entry. Dictionary.Remove on a missing
        /// key returns false instead of throwing, so unguarded removals do nothing when a key is
        /// absent.
        /// </summary>
        private void MakeScaleTypeComboBoxByModel(Int32 nRowIndex, string strScaleModel)
        {
            if (nRowIndex >= 0)
            {
                DataGridViewComboBoxCell clmCB = (DataGridViewComboBoxCell)this.dataGridView.Rows[nRowIndex].Cells[(Int32)ScaleConfig.GridColScaleConfig.Type];
                if (clmCB != null && !string.IsNullOrEmpty(strScaleModel))
                {
                    Dictionary<Int32, string> dicModel = ScaleManager.GetDicScaleType();
                    
                    clmCB.Items.Clear();

                    switch (strScaleModel)
                    {
                        case "CL3000":
                            {
                                //  Taiwan 은 Pole 선택 가능
                                if (AppInformation.AppCountryCode != AppCountryCodeName.Taiwan)
                                {
                                    // Outside Taiwan, CL3000 loses key 3.
                                    if ( dicModel.ContainsKey(3)) dicModel.Remove(3);
                                }
                                break;
                            }
                        case "CN1":
                            // With keys 1 to 5 all present, CN1 keeps key 2, renamed to the pole
                            // caption, plus any keys outside 1 to 5; the lines after it drop 4 and
                            // 5 and rename 2 even when only some keys exist.
                            if (dicModel.ContainsKey(5) && dicModel.ContainsKey(4) && dicModel.ContainsKey(2) && dicModel.ContainsKey(1) && dicModel.ContainsKey(3))
                            {
                                dicModel.Remove(5);
                                dicModel.Remove(4);
                                dicModel.Remove(1);
                                dicModel.Remove(3);
                                dicModel[2] = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_POLE", "Pole");
                            }
                            if (dicModel.ContainsKey(4)) dicModel.Remove(4);
                            if (dicModel.ContainsKey(5)) dicModel.Remove(5);
                            if (dicModel.ContainsKey(2)) dicModel[2] = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_POLE", "Pole");
                            break;

                        case "CL5000":
                        case "CL5000J":
                        case "CL5200J":
                            // CL5000, CL5000J and CL5200J drop key 5 and rename key 2 only when
                            // keys 2, 4 and 5 all exist.
                            if (dicModel.ContainsKey(5) && dicModel.ContainsKey(4) && dicModel.ContainsKey(2))
                            {
                                dicModel.Remove(5);
                                dicModel[2] = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_POLE", "Pole");
                            }
                            break;

                        case "CL5200":

                            // CL5200 drops keys 4 and 5 and renames key 2, each only when present.
                            if (dicModel.ContainsKey(4)) dicModel.Remove(4);
                            if (dicModel.ContainsKey(5)) dicModel.Remove(5);
                            if (dicModel.ContainsKey(2)) dicModel[2] = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_POLE", "Pole");
                            break;

                        case "CL5500":
                            // CL5500 renames key 2 when keys 2 and 4 exist; in Europe keys 1, 2, 4
                            // and 5 are all removed.
                            if (dicModel.ContainsKey(4) && dicModel.ContainsKey(2)) dicModel[2] = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_POLE", "Pole");

                            if (AppInformation.AppCountryCode == AppCountryCodeName.Europe)
                            {
                                dicModel.Remove(2);
                                dicModel.Remove(4);
                                dicModel.Remove(1);
                                dicModel.Remove(5);
                            }
                            break;

                        case "CL7200":

                            // CL7200 changes nothing unless key 2 exists; then it drops 1, 3 and
                            // 5, names key 2 with the TYPE_U caption, and also drops 4 in Saudi
                            // Arabia and Indonesia or 2 in Europe.
                            if (dicModel.ContainsKey(2))
                            {
                                dicModel.Remove(5);
                                dicModel.Remove(3);
                                dicModel.Remove(1);

                                dicModel[2] = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_U", "U");

                                if (AppInformation.AppCountryCode == AppCountryCodeName.SaudiArabia || AppInformation.AppCountryCode == AppCountryCodeName.Indonesia)
                                {
                                    dicModel.Remove(4);
                                }
                                else if (AppInformation.AppCountryCode == AppCountryCodeName.Europe)
                                {
                                    dicModel.Remove(2);
                                }
                            }                            
                            break;
                    }

                    // Items follow the dictionary's enumeration order of the remaining values.
                    clmCB.Items.AddRange(dicModel.Values.ToArray());
                }
            }
        }

        /// <summary>
        /// Returns the pole word shown for a model: the TYPE_POLE caption for the listed models and
        /// the TYPE_U caption for CL7200, matching the name MakeScaleTypeComboBoxByModel gives key
        /// 2. Unknown or empty models give an empty string.
        /// </summary>
        private string GetChangedPoleTypeWord( string strModel )
        {
            string strResult = string.Empty;
            if ( string.IsNullOrEmpty(strModel) == false )
            {
                switch ( strModel )
                {
                    case "CL3000":
                    case "CL5000":
                    case "CL5000J":
                    case "CL5200":
                    case "CL5200J":
                    case "CL5500":
                    case "CN1":
                        strResult = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_POLE", "Pole");
                        break;
                    case "CL7200":
                        strResult = AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "TYPE_U", "Pole");
                        break;             
                }
            }
            return strResult;
        }


        // 데이터그리드뷰 콤보박스 마우스 휠 이벤트
        void DGVCombo_MouseWheel(object sender, MouseEventArgs e)
        {
            //Cancel event (Prevent change value in combobox by mousewheering)
            ((HandledMouseEventArgs)e).Handled = true;

            //Focus to parent control
            dataGridView.Focus();
        }

        /// <summary>
        /// Any cell value change, including those made by code such as state updates, marks the
        /// list as modified.
        /// </summary>
        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            m_nNeedSave = true;
        }

        /// <summary>
        /// Handling this event keeps the grid from showing its default error dialog for a value a
        /// cell cannot display.
        /// </summary>
        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            object cell = this.dataGridView[e.ColumnIndex, e.RowIndex];
            // A combobox cell holding a value not among its items is cleared; the row then fails
            // CheckInputScaleData until a value is chosen.
            if (cell.GetType() == typeof(DataGridViewComboBoxCell))
            {
                ((DataGridViewComboBoxCell)cell).Value = null;
            }
        }
        #endregion [데이터그리드 이벤트 처리]

        #region [저울 재시작]
        /// <summary>
        /// Asks for confirmation, locks the buttons for 3 seconds, clears pending resets from any
        /// earlier round and starts the reset round.
        /// </summary>
        private void btnReboot_Click(object sender, EventArgs e)
        {
            DialogResult dlgRes;

            dlgRes = MessageBox.Show(AppFunctions.GetCaption(AppCaptionCategory.BaseInformation_Device_ScaleConfig, "ASK_REBOOT", "Reboot scales?"), "CL-Works Pro", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (dlgRes == DialogResult.Yes)
            {
                EnableButtons(false);
                // Clearing first keeps ResetScale's Dictionary.Add from throwing on keys left from
                // the last round.
                m_dicRebootScaleMap.Clear();
                StartResetScale();
            }
        }
        #endregion [저울 재시작]

        #region [외부망 사용 체크박스]
        /// <summary>
        /// Toggles the stored external-network flag along with the ID column, search button and IP
        /// label. The decision reads the stored flag, not the checkbox, so each CheckStateChanged
        /// flips the flag once; flag values other than 0 and 1 change nothing.
        /// </summary>
        private void chkExtNetwork_CheckStateChanged(object sender, EventArgs e)
        {
            Int32 nUseExtNetwork = AppInformation.AppUseIncludeExternalNetwork;
            int nColumn = (int)GridColScaleConfig.ID;

            if (nUseExtNetwork == 0)
            {
                AppInformation.AppUseIncludeExternalNetwork = 1;
                dataGridView.Columns[nColumn].Visible = true;
                btnSearchIP.Visible = true;
                lblIP.Visible = true;
            }
            else if (nUseExtNetwork == 1)
            {
                AppInformation.AppUseIncludeExternalNetwork = 0;
                dataGridView.Columns[(Int32)GridColScaleConfig.ID].Visible = false;
                btnSearchIP.Visible = false;
                lblIP.Visible = false;
            }
        }

        /// <summary>
        /// Brings the checkbox, ID column, search button and IP label in line with the stored flag.
        /// Setting CheckState raises CheckStateChanged when the state actually changes, and that
        /// handler flips the flag, so the assignments after it set the flag and visibility back to
        /// the intended values.
        /// </summary>
        private void InitExternalNetwork()
        {
            Int32 nUseExtNetwork = AppInformation.AppUseIncludeExternalNetwork;
            int nColumn = (int)GridColScaleConfig.ID;

            if (nUseExtNetwork == 1)
            {
                chkExtNetwork.CheckState = CheckState.Checked;
                AppInformation.AppUseIncludeExternalNetwork = 1;
                dataGridView.Columns[nColumn].Visible = true;
                btnSearchIP.Visible = true;
                lblIP.Visible = true;
            }
            else if (nUseExtNetwork == 0)
            {
                chkExtNetwork.CheckState = CheckState.Unchecked;
                AppInformation.AppUseIncludeExternalNetwork = 0;
                dataGridView.Columns[nColumn].Visible = false;
                btnSearchIP.Visible = false;
                lblIP.Visible = false;
            }
        }

        /// <summary>
        /// Shows the IP search dialog modally and copies its m_strIP into the label after it
        /// closes.
        /// </summary>
        private void btnSearchIP_Click(object sender, EventArgs e)
        {
            // ShowDialog blocks until the dialog closes, so m_strIP is read only after the user is
            // done.
            frmSearchIP frmSearchIP = new frmSearchIP();
            frmSearchIP.ShowDialog();
            lblIP.Text = frmSearchIP.m_strIP;
        }
        #endregion [외부망 사용 체크박스]

        #region [디자이너 코드]

        /// <summary>
        /// Designer disposal; base.Dispose raises the Disposed event, which stops a running UDP
        /// scan.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a top panel of buttons over the grid. The grid disallows user-added
        /// rows, so Rows holds only real scales and loops over it read every row; EditOnEnter opens
        /// a cell's editor on focus, which raises EditingControlShowing for the Model combobox.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSearchIP = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.lblIP = new System.Windows.Forms.Label();
            this.chkExtNetwork = new System.Windows.Forms.CheckBox();
            this.btnReboot = new System.Windows.Forms.Button();
            this.rdoTCPIP = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.btnAddScale = new System.Windows.Forms.Button();
            this.rdoUART = new System.Windows.Forms.RadioButton();
            this.btnDelScale = new System.Windows.Forms.Button();
            this.btnScanScale = new System.Windows.Forms.Button();
            this.btnConnectTest = new System.Windows.Forms.Button();
            this.dataGridView = new AlteVik.AppDefines.ReDesignDateGridView();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.BackgroundImage = global::CASUC.Properties.Resources.scale_bg_4;
            this.panel1.Controls.Add(this.btnSearchIP);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.lblIP);
            this.panel1.Controls.Add(this.chkExtNetwork);
            this.panel1.Controls.Add(this.btnReboot);
            this.panel1.Controls.Add(this.rdoTCPIP);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.btnAddScale);
            this.panel1.Controls.Add(this.rdoUART);
            this.panel1.Controls.Add(this.btnDelScale);
            this.panel1.Controls.Add(this.btnScanScale);
            this.panel1.Controls.Add(this.btnConnectTest);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1050, 80);
            this.panel1.TabIndex = 7;
            // 
            // btnSearchIP
            // 
            this.btnSearchIP.AutoSize = true;
            this.btnSearchIP.BackColor = System.Drawing.Color.Transparent;
            this.btnSearchIP.Image = global::CASUC.Properties.Resources.find;
            this.btnSearchIP.Location = new System.Drawing.Point(974, 30);
            this.btnSearchIP.Name = "btnSearchIP";
            this.btnSearchIP.Size = new System.Drawing.Size(28, 23);
            this.btnSearchIP.TabIndex = 13;
            this.btnSearchIP.UseVisualStyleBackColor = false;
            this.btnSearchIP.Click += new System.EventHandler(this.btnSearchIP_Click);
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Location = new System.Drawing.Point(835, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(2, 58);
            this.label2.TabIndex = 11;
            // 
            // lblIP
            // 
            this.lblIP.Font = new System.Drawing.Font("굴림", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.lblIP.Location = new System.Drawing.Point(852, 54);
            this.lblIP.Name = "lblIP";
            this.lblIP.Size = new System.Drawing.Size(117, 16);
            this.lblIP.TabIndex = 10;
            this.lblIP.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // chkExtNetwork
            // 
            this.chkExtNetwork.BackColor = System.Drawing.Color.Transparent;
            this.chkExtNetwork.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.chkExtNetwork.Location = new System.Drawing.Point(854, 26);
            this.chkExtNetwork.Name = "chkExtNetwork";
            this.chkExtNetwork.Size = new System.Drawing.Size(126, 33);
            this.chkExtNetwork.TabIndex = 8;
            this.chkExtNetwork.Text = "External Network";
            this.chkExtNetwork.UseVisualStyleBackColor = false;
            this.chkExtNetwork.CheckStateChanged += new System.EventHandler(this.chkExtNetwork_CheckStateChanged);
            // 
            // btnReboot
            // 
            this.btnReboot.Image = global::CASUC.Properties.Resources.Reset;
            this.btnReboot.Location = new System.Drawing.Point(713, 25);
            this.btnReboot.Name = "btnReboot";
            this.btnReboot.Size = new System.Drawing.Size(104, 33);
            this.btnReboot.TabIndex = 7;
            this.btnReboot.Text = "Reboot";
            this.btnReboot.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnReboot.UseVisualStyleBackColor = true;
            this.btnReboot.Click += new System.EventHandler(this.btnReboot_Click);
            // 
            // rdoTCPIP
            // 
            this.rdoTCPIP.AutoEllipsis = true;
            this.rdoTCPIP.BackColor = System.Drawing.Color.Transparent;
            this.rdoTCPIP.Image = global::CASUC.Properties.Resources.tcpip;
            this.rdoTCPIP.Location = new System.Drawing.Point(19, 17);
            this.rdoTCPIP.Name = "rdoTCPIP";
            this.rdoTCPIP.Size = new System.Drawing.Size(73, 60);
            this.rdoTCPIP.TabIndex = 0;
            this.rdoTCPIP.TabStop = true;
            this.rdoTCPIP.Text = "TCP / IP";
            this.rdoTCPIP.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoTCPIP.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.rdoTCPIP.UseVisualStyleBackColor = false;
            this.rdoTCPIP.CheckedChanged += new System.EventHandler(this.rdoTCPIP_CheckedChanged);
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Location = new System.Drawing.Point(194, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(2, 58);
            this.label1.TabIndex = 6;
            // 
            // btnAddScale
            // 
            this.btnAddScale.Image = global::CASUC.Properties.Resources.add;
            this.btnAddScale.Location = new System.Drawing.Point(216, 25);
            this.btnAddScale.Name = "btnAddScale";
            this.btnAddScale.Size = new System.Drawing.Size(105, 33);
            this.btnAddScale.TabIndex = 4;
            this.btnAddScale.Text = "Add";
            this.btnAddScale.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnAddScale.UseVisualStyleBackColor = true;
            this.btnAddScale.Click += new System.EventHandler(this.btnAddScale_Click);
            // 
            // rdoUART
            // 
            this.rdoUART.AutoEllipsis = true;
            this.rdoUART.BackColor = System.Drawing.Color.Transparent;
            this.rdoUART.Image = global::CASUC.Properties.Resources.serial;
            this.rdoUART.Location = new System.Drawing.Point(117, 17);
            this.rdoUART.Name = "rdoUART";
            this.rdoUART.Size = new System.Drawing.Size(73, 60);
            this.rdoUART.TabIndex = 1;
            this.rdoUART.TabStop = true;
            this.rdoUART.Text = "Serial";
            this.rdoUART.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoUART.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.rdoUART.UseVisualStyleBackColor = false;
            this.rdoUART.CheckedChanged += new System.EventHandler(this.rdoUART_CheckedChanged);
            // 
            // btnDelScale
            // 
            this.btnDelScale.Image = global::CASUC.Properties.Resources.delete;
            this.btnDelScale.Location = new System.Drawing.Point(326, 25);
            this.btnDelScale.Name = "btnDelScale";
            this.btnDelScale.Size = new System.Drawing.Size(105, 33);
            this.btnDelScale.TabIndex = 5;
            this.btnDelScale.Text = "Delete";
            this.btnDelScale.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnDelScale.UseVisualStyleBackColor = true;
            this.btnDelScale.Click += new System.EventHandler(this.btnDelScale_Click);
            // 
            // btnScanScale
            // 
            this.btnScanScale.Image = global::CASUC.Properties.Resources.find;
            this.btnScanScale.Location = new System.Drawing.Point(602, 25);
            this.btnScanScale.Name = "btnScanScale";
            this.btnScanScale.Size = new System.Drawing.Size(105, 33);
            this.btnScanScale.TabIndex = 2;
            this.btnScanScale.Text = "Scan ";
            this.btnScanScale.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnScanScale.UseVisualStyleBackColor = true;
            this.btnScanScale.Click += new System.EventHandler(this.btnScanScale_Click);
            // 
            // btnConnectTest
            // 
            this.btnConnectTest.Image = global::CASUC.Properties.Resources.connect;
            this.btnConnectTest.Location = new System.Drawing.Point(468, 25);
            this.btnConnectTest.Name = "btnConnectTest";
            this.btnConnectTest.Size = new System.Drawing.Size(128, 33);
            this.btnConnectTest.TabIndex = 3;
            this.btnConnectTest.Text = "Connect Test";
            this.btnConnectTest.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnConnectTest.UseVisualStyleBackColor = true;
            this.btnConnectTest.Click += new System.EventHandler(this.btnConnectTest_Click);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeColumns = false;
            this.dataGridView.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.dataGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(246)))), ((int)(((byte)(247)))));
            dataGridViewCellStyle2.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(68)))), ((int)(((byte)(68)))));
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView.ColumnHeadersHeight = 30;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView.EnableHeadersVisualStyles = false;
            this.dataGridView.Location = new System.Drawing.Point(0, 80);
            this.dataGridView.Name = "ScaleDataList";
            this.dataGridView.RowHeadersVisible = false;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(38)))), ((int)(((byte)(38)))));
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(213)))), ((int)(((byte)(242)))));
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.Black;
            this.dataGridView.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView.RowTemplate.Height = 23;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new System.Drawing.Size(1050, 331);
            this.dataGridView.TabIndex = 0;
            this.dataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.ScaleDataList_EditingControlShowing);
            this.dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
            this.dataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView_DataError);
            // 
            // ScaleConfig
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.LightSteelBlue;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.dataGridView);
            this.Name = "ScaleConfig";
            this.Size = new System.Drawing.Size(1050, 411);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion [디자이너 코드]
    }
} // namespace ScaleConfig
