using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using AlteVik;
using AlteVik.AppDefines;
using AlteVik.DBInfo;
using CASUC;
using DBManager;
using Xunit;
using static Tests.MainProgramSupport;

namespace Tests
{
    /// <summary>
    /// The main program's scale setup, through the panel as frmMain creates it: the grid columns are
    /// check, ID, IP address (serial: port), TCP port (serial: baud rate), model, type, name, state, version.
    /// </summary>
    public class MainProgramTests : IDisposable
    {
        /// <summary>
        /// Grid column indexes; 0 is the check box and 1 the ID column, which the tests address by
        /// number.
        /// </summary>
        const int IP = 2, PORT = 3, MODEL = 4, TYPE = 5, NAME = 6, STATE = 7, VERSION = 8;

        public MainProgramTests()
        {
            // Runs before every test, since xUnit builds a new instance for each.
            ResetSettings();
        }

        public void Dispose()
        {
            // Copied first because disposing a form removes it from OpenForms.
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                open.Dispose();
            ResetSettings();
        }

        /// <summary>
        /// Stores a scale the way the panel's save does (EX_SP_SAVE_SCALE, 24 parameters).
        /// </summary>
        static void StoreScale(int nCommType, string strIP, int nPort, string strSerial, string strName, string strModel, string strVer1, string strVer2, int nCountry)
        {
            CDBManager db = new CDBManager();
            int nIndex = 0;
            // Opens the main database with the settings ResetSettings left behind; OpenDB fills
            // nIndex with the handle used below.
            Assert.Equal(1, db.OpenDB((byte)AppDatabase.GetMainDBConnectionType(), (byte)AppDatabase.GetMainDatabaseType(), AppDatabase.AppDBConnectInfo(), ref nIndex));
            // nCommType 1 rows show under the TCP/IP link with their IP and port, and 0 rows under
            // the serial link with strSerial as their port.
            ArrayList arrParam = new ArrayList { nCommType, strIP, nPort, strSerial, strName, 57600, 0, 8, 1, (short)3000, (short)3, strModel, 1, strVer1, strVer2, "", "", nCountry, 0, "", 0, "", 0, 0 };
            Assert.Equal(1, db.ExcuteCmd(nIndex, (uint)SP.EX_SP_SAVE_SCALE, (uint)SP._SP_SAVE_SCALE, arrParam));
            db.CloseDB(nIndex);
        }

        static string[] Row(DataGridView grid, int nRow)
        {
            // Empty cells come back as null, so comparisons must allow for that.
            return grid.Rows[nRow].Cells.Cast<DataGridViewCell>().Select(c => c.Value == null ? null : c.Value.ToString()).ToArray();
        }

        static void AddRow(frmMain frm, string strIP, int nPort, string strModel, string strName)
        {
            Find<Button>(frm, "btnAddScale").PerformClick();
            DataGridView grid = Grid(frm);
            // The added row is the last one; its cells are set in code, bypassing the editing
            // controls.
            DataGridViewRow row = grid.Rows[grid.Rows.Count - 1];
            row.Cells[IP].Value = strIP;
            row.Cells[PORT].Value = nPort;
            row.Cells[MODEL].Value = strModel;
            row.Cells[TYPE].Value = "Bench";
            row.Cells[NAME].Value = strName;
        }

        [Fact]
        public void StartCreatesTheDatabaseAndShowsTheStoredScales()
        {
            // The schema file must already sit beside the program before the first start.
            Assert.True(File.Exists(AppPath.AppPLUSchemaFile));
            using (frmMain frm = ShowMain())
            {
                // Showing the form creates the database file that ResetSettings removed.
                Assert.True(File.Exists(AppPath.AppMainDBFile));
                Assert.Equal(0, Grid(frm).Rows.Count);
                frm.Close();
            }
            // Two TCP/IP scales and one serial scale; under the default TCP/IP link only the two
            // TCP/IP rows appear.
            StoreScale(1, "127.0.0.1", 20304, null, "Deli 1", "CL5200", "1.89.1", "1.8", 3);
            StoreScale(0, null, 0, "COM1", "Bakery", "CL5000", "", "", 0);
            StoreScale(1, "127.0.0.2", 20305, null, "Deli 2", "CL7200", "3.01.1", "1.8", 3);

            using (frmMain frm = ShowMain())
            {
                Assert.True(Find<RadioButton>(frm, "rdoTCPIP").Checked);
                DataGridView grid = Grid(frm);
                Assert.Equal(2, grid.Rows.Count);
                Assert.Equal(new[] { "127.0.0.1", "20304", "CL5200", "Bench", "Deli 1" }, Row(grid, 0).Skip(IP).Take(5));
                // The version cell joins the two stored versions and the country: 1.89.1, 1.8 and
                // 3.
                Assert.Equal("1.89.1,1.8,3", Row(grid, 0)[VERSION]);
                Assert.Equal(new[] { "127.0.0.2", "20305", "CL7200" }, Row(grid, 1).Skip(IP).Take(3));
            }
        }

        [Fact]
        public void LinkTypeIsStoredInConfigAndTheListReloadsForIt()
        {
            StoreScale(1, "127.0.0.1", 20304, null, "Deli 1", "CL5200", "1.89.1", "1.8", 3);
            StoreScale(0, null, 0, "COM1", "Bakery", "CL5000", "", "", 0);
            using (frmMain frm = ShowMain())
            {
                DataGridView grid = Grid(frm);
                // Switching the link type rewrites NET_TYPE at once and reloads the list for the
                // other type.
                Find<RadioButton>(frm, "rdoUART").PerformClick();
                Assert.Contains("NET_TYPE=0", File.ReadAllText(AppPath.AppConfigFilePath));
                // Under the serial link the IP column becomes the port column.
                Assert.Equal("Port", grid.Columns[IP].HeaderText);
                Assert.Equal(1, grid.Rows.Count);
                Assert.Equal("CL5000", Row(grid, 0)[MODEL]);
                Assert.Equal("Bakery", Row(grid, 0)[NAME]);

                Find<RadioButton>(frm, "rdoTCPIP").PerformClick();
                Assert.Contains("NET_TYPE=1", File.ReadAllText(AppPath.AppConfigFilePath));
                Assert.Equal("IP Address", grid.Columns[IP].HeaderText);
                Assert.Equal(1, grid.Rows.Count);
                Assert.Equal("Deli 1", Row(grid, 0)[NAME]);
            }
        }

        [Fact]
        public void AddedEditedRowsAreSavedCheckedRowsDeletedAndANewStartShowsThem()
        {
            using (frmMain frm = ShowMain())
            {
                AddRow(frm, "127.0.0.1", 20304, "CL5200", "Deli 1");
                AddRow(frm, "127.0.0.2", 20305, "CL5500", "Deli 2");
                AddRow(frm, "127.0.0.3", 20306, "CL7200", "Deli 3");
                // Renaming a row before the first save checks that edits reach the stored record.
                Grid(frm).Rows[2].Cells[NAME].Value = "Meat";
                Save(frm);
                Assert.Equal("Saved", Status(frm));

                // Row 0 is checked and deleted, then a second save writes the deletion.
                Grid(frm).Rows[0].Cells[0].Value = true;
                Find<Button>(frm, "btnDelScale").PerformClick();
                Save(frm);
                frm.Close();
            }
            using (frmMain frm = ShowMain())
            {
                DataGridView grid = Grid(frm);
                Assert.Equal(2, grid.Rows.Count);
                // After reopening, the first scale is gone and the others keep their order, with
                // Meat for the renamed row.
                Assert.Equal(new[] { "127.0.0.2", "20305", "CL5500", "Bench", "Deli 2" }, Row(grid, 0).Skip(IP).Take(5));
                Assert.Equal(new[] { "127.0.0.3", "20306", "CL7200", "Bench", "Meat" }, Row(grid, 1).Skip(IP).Take(5));
            }
        }

        /// <summary>
        /// In the new first row: picks CL5200 and Bench in their combos, types the name, leaves the
        /// cell, saves and closes the window.
        /// </summary>
        static void PickModelTypeNameAndSave(frmMain frm, string strName)
        {
            DataGridView grid = Grid(frm);
            PickInCell(grid, MODEL, 0, "CL5200");
            PickInCell(grid, TYPE, 0, "Bench");
            // The name is typed into the editing box of the name cell.
            ClickCell(grid, NAME, 0);
            grid.EditingControl.Text = strName;
            // Clicking the state cell leaves the name cell, so the typed text is committed before
            // saving.
            ClickCell(grid, STATE, 0);
            Save(frm);
            Assert.Equal("Saved", Status(frm));
            frm.Close();
        }

        [Fact]
        public void ANewRowGetsItsModelAndTypeFromTheGridsChoicesAndIsSaved()
        {
            using (frmMain frm = ShowMain())
            {
                Find<Button>(frm, "btnAddScale").PerformClick();
                DataGridView grid = Grid(frm);
                // IP and port are set directly, while model and type go through the combos so that
                // their choice handlers run.
                grid.Rows[0].Cells[IP].Value = "127.0.0.1";
                grid.Rows[0].Cells[PORT].Value = 20304;
                PickModelTypeNameAndSave(frm, "Deli 1");
            }
            using (frmMain frm = ShowMain())
                Assert.Equal(new[] { "127.0.0.1", "20304", "CL5200", "Bench", "Deli 1" }, Row(Grid(frm), 0).Skip(IP).Take(5));
        }

        [Fact]
        public void ASerialScaleOnThePtyOfTheReadmeIsPickedSavedAndTested()
        {
            // The README's pty pair: the program's end is a /dev/ttyUSB name, which the Port column lists.
            string strTty = "/dev/ttyUSB" + (5000 + new Random().Next(4000));
            string strScaleEnd = Path.Combine(Path.GetTempPath(), "scale-" + Guid.NewGuid().ToString("N"));
            using (System.Diagnostics.Process socat = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/socat",
                string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", strScaleEnd, strTty)) { UseShellExecute = false }))
            {
                try
                {
                    // Waits until socat has created both links.
                    Assert.True(IOLibSupport.WaitFor(() => File.Exists(strTty) && File.Exists(strScaleEnd)));
                    // The port list is read once per run, as at a new start of the program.
                    ((System.Collections.IDictionary)typeof(AlteVik.AppScale.ScaleManager).GetField("m_dicStrPortToValue", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
                    using (StandInScale scale = new StandInScale(0, 0, "5200", "--serial " + strScaleEnd))
                    {
                        using (frmMain frm = ShowMain())
                        {
                            Find<RadioButton>(frm, "rdoUART").PerformClick();
                            Find<Button>(frm, "btnAddScale").PerformClick();
                            DataGridView grid = Grid(frm);
                            // Under the serial link the IP column picks the port and the PORT
                            // column picks the baud rate.
                            PickInCell(grid, IP, 0, strTty);
                            PickInCell(grid, PORT, 0, "57600");
                            PickModelTypeNameAndSave(frm, "Bakery");
                        }
                        using (frmMain frm = ShowMain())
                        {
                            DataGridView grid = Grid(frm);
                            Assert.Equal(new[] { strTty, "57600", "CL5200", "Bench", "Bakery" }, Row(grid, 0).Skip(IP).Take(5));
                            grid.Rows[0].Cells[0].Value = true;
                            // The connection test runs only on checked rows; Pump keeps the window
                            // working until the state cell reads Connected.
                            Find<Button>(frm, "btnConnectTest").PerformClick();
                            Assert.True(Pump(() => "Connected".Equals(grid.Rows[0].Cells[STATE].Value)), string.Join("|", Row(grid, 0)) + "\n" + string.Join("\n", scale.Log()));
                        }
                    }
                }
                finally
                {
                    // socat is stopped and its tty link removed even when an assertion fails.
                    socat.Kill();
                    socat.WaitForExit(5000);
                    File.Delete(strTty);
                }
            }
        }

        [Fact]
        public void ClosingWithUnsavedRowsAsksAndYesSavesThem()
        {
            using (frmMain frm = ShowMain())
            {
                AddRow(frm, "127.0.0.1", 20304, "CL5200", "Deli 1");
                // The answering timer must be running before Close, which blocks in the prompt
                // about unsaved rows.
                using (Answer("Yes"))
                    frm.Close();
            }
            using (frmMain frm = ShowMain())
            {
                Assert.Equal(1, Grid(frm).Rows.Count);
                Assert.Equal("Deli 1", Row(Grid(frm), 0)[NAME]);
            }
        }

        [Fact]
        public void ScanShowsTheAnsweringStandInAsANewScaleWithItsVersion()
        {
            int nUdpPort = FreeUdpPort();
            ResetSettings(1, nUdpPort);
            using (StandInScale scale = new StandInScale(IOLibSupport.FreePort(), nUdpPort, "5200"))
            using (frmMain frm = ShowMain())
            {
                Find<Button>(frm, "btnScanScale").PerformClick();
                DataGridView grid = Grid(frm);
                Assert.True(Pump(() => grid.Rows.Count == 1 && "1.89.1,1.8,3".Equals(grid.Rows[0].Cells[VERSION].Value)), string.Join("\n", scale.Log()));
                Assert.Equal(new[] { "127.0.0.1", scale.TcpPort.ToString(), "CL5200" }, Row(grid, 0).Skip(IP).Take(3));
                // A scale found by the scan and not yet stored is marked New Scale.
                Assert.Equal("New Scale", Row(grid, 0)[STATE]);
            }
        }

        [Fact]
        public void ConnectionTestShowsModelVersionAndConnectedOrFailed()
        {
            using (StandInScale scale = new StandInScale(IOLibSupport.FreePort(), 0, "7200"))
            using (frmMain frm = ShowMain())
            {
                AddRow(frm, "127.0.0.1", scale.TcpPort, "CL5200", "Deli 1");
                AddRow(frm, "127.0.0.1", IOLibSupport.FreePort(), "CL5200", "Nobody");
                DataGridView grid = Grid(frm);
                grid.Rows[0].Cells[0].Value = true;
                grid.Rows[1].Cells[0].Value = true;
                Find<Button>(frm, "btnConnectTest").PerformClick();
                Assert.True(Pump(() => "Connected".Equals(grid.Rows[0].Cells[STATE].Value) && "Failed".Equals(grid.Rows[1].Cells[STATE].Value)),
                    string.Join("|", Row(grid, 0)) + " / " + string.Join("|", Row(grid, 1)));
                Assert.Equal("CL7200", Row(grid, 0)[MODEL]);
                Assert.Equal("3.01.1,1.8,3", Row(grid, 0)[VERSION]);
            }
        }

        [Fact]
        public void ConnectionTestShowsFailedForAScaleThatDoesNotAnswer()
        {
            // This listener accepts connections but never reads or replies, so the scale is
            // reachable yet does not answer.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                using (frmMain frm = ShowMain())
                {
                    AddRow(frm, "127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port, "CL5200", "Silent");
                    DataGridView grid = Grid(frm);
                    grid.Rows[0].Cells[0].Value = true;
                    Find<Button>(frm, "btnConnectTest").PerformClick();
                    Assert.True(Pump(() => "Failed".Equals(grid.Rows[0].Cells[STATE].Value)), string.Join("|", Row(grid, 0)));
                    // The version cell may be null or empty; both count as blank.
                    Assert.Equal("", Row(grid, 0)[VERSION] ?? "");
                }
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void RebootOfCheckedScalesReachesTheStandIn()
        {
            using (StandInScale scale = new StandInScale(IOLibSupport.FreePort(), 0, "5200"))
            using (frmMain frm = ShowMain())
            {
                AddRow(frm, "127.0.0.1", scale.TcpPort, "CL5200", "Deli 1");
                Grid(frm).Rows[0].Cells[0].Value = true;
                // Reboot asks for confirmation first, which the timer answers with Yes.
                using (Answer("Yes"))
                    Find<Button>(frm, "btnReboot").PerformClick();
                Assert.True(Pump(() => scale.Logged("reboot requested")), string.Join("\n", scale.Log()));
            }
        }

        [Fact]
        public void ExternalNetworkSwitchShowsTheIdColumnAndTheIpSearch()
        {
            using (frmMain frm = ShowMain())
            {
                CheckBox chkExtNetwork = Find<CheckBox>(frm, "chkExtNetwork");
                // Column 1 is the ID column, hidden while the external network flag is 0.
                Assert.False(Grid(frm).Columns[1].Visible);
                // Each click toggles the check box, writes EXTERNAL_NETWORK at once, and shows or
                // hides the ID column and the IP search button.
                Click(chkExtNetwork);
                Assert.Contains("EXTERNAL_NETWORK=1", File.ReadAllText(AppPath.AppConfigFilePath));
                Assert.True(Grid(frm).Columns[1].Visible);
                Assert.True(Find<Button>(frm, "btnSearchIP").Visible);

                Click(chkExtNetwork);
                Assert.Contains("EXTERNAL_NETWORK=0", File.ReadAllText(AppPath.AppConfigFilePath));
                Assert.False(Grid(frm).Columns[1].Visible);
                Assert.False(Find<Button>(frm, "btnSearchIP").Visible);
            }
        }

        [Fact]
        public void SearchIpPutsTheChosenAddressBesideTheSwitch()
        {
            // The external network flag starts at 1 so that the IP search button is shown.
            ResetSettings(1, 20304, 1);
            using (frmMain frm = ShowMain())
            {
                // The before callback types the address into the dialog's cmbIP box before OK is
                // pressed.
                using (Answer("OK", dlg => Find<ComboBox>(dlg, "cmbIP").Text = "127.0.0.1"))
                    Find<Button>(frm, "btnSearchIP").PerformClick();
                Assert.Equal("127.0.0.1", Find<Label>(frm, "lblIP").Text);
            }
        }

        [Fact]
        public void SpreadsheetFilterWithoutASpreadsheetProgramOffersTheTextTypesForPluExport()
        {
            GarveLor.CExcelInfor xl = new GarveLor.CExcelInfor();
            xl.InitializeExcelInfo();
            // The test expects -1 here, and then only the text formats in the PLU export filter.
            Assert.Equal(-1, xl.m_nExcelVersion);
            Assert.Equal("Text File (*.txt)|*.txt|Text File (*.dat)|*.dat|CSV File (*.csv)|*.csv", xl.GetFileDialogFilterString(GarveLor.ExcelWorkType.ExpPLUData));
        }

        [Fact]
        public void FailedDatabaseOpenLeavesTheListEmptyAndSaveFails()
        {
            StoreScale(1, "127.0.0.1", 20304, null, "Deli 1", "CL5200", "1.89.1", "1.8", 3);
            // The database file is replaced by a directory of that name, so opening it fails;
            // ResetSettings removes the directory afterwards.
            File.Delete(AppPath.AppMainDBFile);
            Directory.CreateDirectory(AppPath.AppMainDBFile);
            using (frmMain frm = ShowMain())
            {
                Assert.Equal(0, Grid(frm).Rows.Count);
                AddRow(frm, "127.0.0.1", 20304, "CL5200", "Deli 1");
                Save(frm);
                // Save must not report Saved while the database cannot be opened.
                Assert.NotEqual("Saved", Status(frm));
            }
        }
    }
}
