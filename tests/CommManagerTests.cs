/*
 * Drives transfers from the main window's Transfer menu against StandInScale instances on
 * loopback, then checks what the scales logged and what an upload lists back in the window. Sql
 * and StoreScale write rows straight into the main SQLite database before the main window is shown
 * again. Transfer runs a start action while a 50 ms WinForms timer finds the transfer dialog,
 * ticks scales, presses Start, optionally cancels, and reads the grid before closing the dialog.
 * The tests expect start() to return only after the dialog has closed, since the collected states
 * are read right after it returns.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using AlteVik;
using AlteVik.AppDefines;
using AlteVik.DBInfo;
using CASUC;
using DBManager;
using Mono.Data.Sqlite;
using Xunit;
using static Tests.MainProgramSupport;

namespace Tests
{
    /// <summary>
    /// The transfer menu of the main window through AppCommManager and its dialog (Start pressed from
    /// a timer) against the stand-in scale on loopback.
    /// </summary>
    public class CommManagerTests : IDisposable
    {
        public CommManagerTests()
        {
            ResetSettings();
        }

        public void Dispose()
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                open.Dispose();
            ResetSettings();
        }

        internal static void Sql(string strSql, params object[] arrParam)
        {
            // The main database is first opened and closed through CDBManager, asserting that the
            // open returns 1; the statement itself then runs on a direct SqliteConnection to
            // AppPath.AppMainDBFile.
            CDBManager db = new CDBManager();
            int nIndex = 0;
            Assert.Equal(1, db.OpenDB((byte)AppDatabase.GetMainDBConnectionType(), (byte)AppDatabase.GetMainDatabaseType(), AppDatabase.AppDBConnectInfo(), ref nIndex));
            db.CloseDB(nIndex);
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + AppPath.AppMainDBFile))
            {
                conn.Open();
                using (SqliteCommand cmd = new SqliteCommand(strSql, conn))
                {
                    // Parameters bind by position, so the first value is @p0, the second @p1, and
                    // so on.
                    for (int i = 0; i < arrParam.Length; i++)
                        cmd.Parameters.AddWithValue("@p" + i, arrParam[i]);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        internal static void StoreScale(int nPort, string strModel = "CL5200")
        {
            Sql("INSERT INTO Scale (CommType, IPAddress, TCPPort, ScaleName, Model, ModelType, Ver1, Ver2, Country, Category, Timeout, Retry) VALUES (1, '127.0.0.1', @p0, @p1, @p2, 1, '1.89.1', '1.8', 3, 0, 3000, 3)", nPort, "S" + nPort, strModel);
        }

        /// <summary>
        /// Runs start (a menu click or a SendTransData); when the dialog opens, clicks the tick of each
        /// scale (or of the rows tick() takes; an upload keeps the last one only) and presses Start
        /// unless it started on its own; presses
        /// Cancel once cancelWhen() holds; closes it once every ticked scale ended, once closeWhen()
        /// holds after a cancel, or after 25 s. Returns per row the dialog's state column (or the given
        /// columns, joined by spaces).
        /// </summary>
        internal static string[] Transfer(Action start, Func<bool> cancelWhen = null, Func<bool> closeWhen = null, Func<int, bool> tick = null, params string[] arrColumn)
        {
            // With no columns given, each row reports only its colState.
            if (arrColumn.Length == 0)
                arrColumn = new[] { "colState" };
            string[] arrState = null;
            bool bStarted = false, bCanceled = false, bSawEnd = false;
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            // A WinForms timer raises Tick on the UI thread, so the handler may touch the dialog's
            // controls while the dialog's message loop runs.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is CommManager.frmTransmit);
                // Ticks that run before the dialog has opened do nothing.
                if (dlg == null)
                    return;
                DataGridView grid = Find<DataGridView>(dlg, "grdList");
                Button btnStart = Find<Button>(dlg, "btnStart");
                // The first tick that finds the dialog only ticks scales and starts the transfer;
                // every later tick checks for cancel and for the end.
                if (!bStarted)
                {
                    bStarted = true;
                    // A visible check column is taken as the dialog waiting for scales to be
                    // ticked; when the column is hidden, nothing is clicked or pressed.
                    if (grid.Columns["colCheck"].Visible)
                    {
                        // with one scale the dialog started on its own: Start would cancel it
                        foreach (DataGridViewRow row in grid.Rows)
                            if (tick == null || tick(row.Index))
                                ClickCell(grid, 0, row.Index);
                        btnStart.Focus();
                        btnStart.PerformClick();
                    }
                    return;
                }
                // Cancel is the same Start button pressed again while running, and bCanceled keeps
                // it to one press.
                if (!bCanceled && cancelWhen != null && cancelWhen())
                {
                    bCanceled = true;
                    btnStart.PerformClick();
                }
                // A scale counts as ended once it is either OK or NG; with 2 selected, 1 OK plus 1
                // NG gives 2 and ends the wait.
                int nDone = int.Parse(Find<Label>(dlg, "lblCountOK").Text) + int.Parse(Find<Label>(dlg, "lblCountNG").Text);
                // After a cancel, the end waits for closeWhen if one is given; the 25 s cap always
                // ends the polling, even for a transfer that never finishes.
                bool bEnd = (bCanceled && (closeWhen == null || closeWhen())) || nDone == int.Parse(Find<Label>(dlg, "lblCountSelect").Text) || sw.ElapsedMilliseconds > 25000;
                // Closed a tick after the end is seen: the dialog's SetState pumps messages
                // (DoEvents) before it has finished with its controls.
                bool bClose = bEnd && bSawEnd;
                bSawEnd = bEnd;
                if (bClose)
                {
                    timer.Stop();
                    // The chosen cells of each row are converted to text and joined with spaces;
                    // colState, colCount and colProgress give, for example, "Completed 2/2 100".
                    arrState = grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join(" ", arrColumn.Select(c => Convert.ToString(r.Cells[c].Value)))).ToArray();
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
                // The timer is stopped in finally, so a start() that throws doesn't leave it
                // ticking into later tests.
                timer.Stop();
                timer.Dispose();
            }
            // A null result means the timer never closed a dialog, for example because none
            // opened.
            Assert.NotNull(arrState);
            return arrState;
        }

        /// <summary>
        /// An entry of the transfer menu, on its top level or in its Store part.
        /// </summary>
        internal static ToolStripItem TransferMenu(frmMain frm, string strMenu, string strItem)
        {
            ToolStripDropDownButton tsd = (ToolStripDropDownButton)Find<ToolStrip>(frm, "tsMain").Items["tsdTransfer"];
            // The menu is looked for as tsmi plus its name directly under tsdTransfer, then under
            // the tsmiStoreMenu submenu; the entry is named from both parts, for example
            // tsmiDEPARTMENTDownload.
            ToolStripMenuItem menu = (ToolStripMenuItem)(tsd.DropDownItems["tsmi" + strMenu] ?? ((ToolStripMenuItem)tsd.DropDownItems["tsmiStoreMenu"]).DropDownItems["tsmi" + strMenu]);
            return menu.DropDownItems["tsmi" + strMenu + strItem];
        }

        /// <summary>
        /// Clicks the transfer menu entry and drives its dialog as Transfer does.
        /// </summary>
        internal static string[] RunTransfer(frmMain frm, string strMenu, string strItem, params string[] arrColumn)
        {
            return Transfer(() => TransferMenu(frm, strMenu, strItem).PerformClick(), null, null, null, arrColumn);
        }

        internal static string[] Received(frmMain frm)
        {
            // Each item of lstRecvData as its string, in list order.
            return Find<ListBox>(frm, "lstRecvData").Items.Cast<object>().Select(o => o.ToString()).ToArray();
        }

        /// <summary>
        /// Uploads the table from the scales and returns what the window lists.
        /// </summary>
        static string[] Held(frmMain frm, string strMenu)
        {
            // The tests compare the whole list after each upload, so they expect an upload to
            // leave only its own records in it.
            RunTransfer(frm, strMenu, "Upload");
            return Received(frm);
        }

        [Fact]
        public void PluGoesDownToTheCheckedScalesAndComesBackEqual()
        {
            int nPort1 = FreeUdpPort(), nPort2 = FreeUdpPort();
            using (StandInScale scale1 = new StandInScale(nPort1))
            using (StandInScale scale2 = new StandInScale(nPort2))
            {
                // The first window is disposed at once; the transfers run through the window shown
                // after the scales and rows are stored.
                ShowMain().Dispose();
                StoreScale(nPort1);
                StoreScale(nPort2);
                // Apple's barcode field stands just before its empty direct ingredient.
                Sql("INSERT INTO PLU (DeptNo, PluNo, ItemCode, PluType, UnitPrice, Name1, GroupNo, TaxNo, ExeBarcode) VALUES (1, 11, 1011, 1, 2.5, 'Apple', 2, 1, '2000000000001'), (2, 12, 1012, 1, 3.75, 'Pear', 3, 2, NULL)");
                frmMain frm = ShowMain();

                // Both scales are ticked, so each row reports that the two PLUs were sent in full.
                Assert.Equal(new[] { "Completed 2/2 100", "Completed 2/2 100" }, RunTransfer(frm, "PLU", "Download", "colState", "colCount", "colProgress"));
                foreach (StandInScale scale in new[] { scale1, scale2 })
                    Assert.True(scale.Logged("stored PLU dept 1 no 11") && scale.Logged("stored PLU dept 2 no 12"));

                // An upload reads one scale, the last one ticked, and all its departments; the list
                // scrolls sideways to the end of a record.
                string[] arrRecv = Held(frm, "PLU");
                Assert.Equal(2, arrRecv.Length);
                ListBox lst = Find<ListBox>(frm, "lstRecvData");
                // ListBox's non-public hscrollbar field is read by reflection to check that the
                // horizontal scrollbar shows for the long PLU lines.
                Assert.True(((Control)typeof(ListBox).GetField("hscrollbar", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(lst)).Visible);
                // Prices come back in hundredths: 2.5 is listed as nUnitPrice=250 and 3.75 as 375,
                // each line prefixed with the address and port of the second scale.
                Assert.Contains(arrRecv, l => l.StartsWith("127.0.0.1_" + nPort2 + " Plu ") && l.Contains("strName1=Apple;") && l.Contains("nPLU=11; nDepart=1;") && l.Contains("nPLUType=1; nUnitPrice=250;") && l.Contains("nTaxNo=1; nGroup=2; nItemCode=1011;"));
                Assert.Contains(arrRecv, l => l.StartsWith("127.0.0.1_" + nPort2 + " Plu ") && l.Contains("strName1=Pear;") && l.Contains("nPLU=12; nDepart=2;") && l.Contains("nPLUType=1; nUnitPrice=375;") && l.Contains("nTaxNo=2; nGroup=3; nItemCode=1012;"));
            }
        }

        [Fact]
        public void OnlyTheTickedScaleGetsTheData()
        {
            int nPort1 = FreeUdpPort(), nPort2 = FreeUdpPort();
            using (StandInScale scale1 = new StandInScale(nPort1))
            using (StandInScale scale2 = new StandInScale(nPort2))
            {
                ShowMain().Dispose();
                StoreScale(nPort1);
                StoreScale(nPort2);
                Sql("INSERT INTO Department (Code, Speedkey, DeptName) VALUES (1, 1, 'Meat')");
                frmMain frm = ShowMain();

                // tick accepts only row index 1, the second stored scale, and the result holds a
                // single row, for that scale.
                Assert.Equal(new[] { "S" + nPort2 + " Completed" }, Transfer(() => TransferMenu(frm, "DEPARTMENT", "Download").PerformClick(), null, null, nRow => nRow == 1, "colName", "colState"));
                Assert.True(scale2.Logged("stored W20F01 record 1"));
                Assert.False(scale1.Logged("stored W20F01"));
            }
        }

        [Fact]
        public void TablesOfTheDataMenuGoDownAndComeBackEqual()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort))
            {
                ShowMain().Dispose();
                StoreScale(nPort);
                Sql("INSERT INTO Department (Code, Speedkey, DeptName) VALUES (1, 1, 'Meat'), (2, 2, 'Fish')");
                Sql("INSERT INTO \"Group\" (Code, GroupName) VALUES (3, 'Fruit'), (4, 'Veg')");
                // Tax ratios come back in hundredths: 7.5 is listed as nValue=750 and 19 as 1900,
                // with an empty name.
                Sql("INSERT INTO Tax (Code, TaxType, Ratio) VALUES (1, 0, 7.5), (2, 1, 19)");
                Sql("INSERT INTO Origin (Code, OriginName) VALUES (5, 'Spain')");
                frmMain frm = ShowMain();
                var sent = new[]
                {
                    new { Menu = "DEPARTMENT", Records = new[] { "Depart nNo=1; nSpeedKey=1; strName=Meat", "Depart nNo=2; nSpeedKey=2; strName=Fish" } },
                    new { Menu = "RANDOMWEIGHT", Records = new[] { "Group nNo=3; strName=Fruit", "Group nNo=4; strName=Veg" } },
                    new { Menu = "TAX", Records = new[] { "Tax nNo=1; nType=0; nValue=750; strName=", "Tax nNo=2; nType=1; nValue=1900; strName=" } },
                    new { Menu = "ORIGIN", Records = new[] { "Origin nNo=5; strName=Spain" } },
                };
                foreach (var table in sent)
                {
                    // The count is taken before each table because the scale's log keeps every
                    // earlier store; each download must add exactly one line per record.
                    int nStored = scale.Log().Count(l => l.StartsWith("stored W"));
                    Assert.Equal(new[] { "Completed" }, RunTransfer(frm, table.Menu, "Download"));
                    Assert.Equal(nStored + table.Records.Length, scale.Log().Count(l => l.StartsWith("stored W")));
                    // An upload lists each record prefixed with the scale's address and port, in
                    // the order the records were inserted.
                    Assert.Equal(table.Records.Select(r => "127.0.0.1_" + nPort + " " + r), Held(frm, table.Menu));
                }
            }
        }

        [Fact]
        public void DeleteOneAndDeleteAllRemoveTheRecordsFromTheScale()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort))
            {
                ShowMain().Dispose();
                StoreScale(nPort);
                Sql("INSERT INTO Department (Code, Speedkey, DeptName) VALUES (1, 1, 'Meat'), (2, 2, 'Fish'), (3, 3, 'Deli')");
                Sql("INSERT INTO PLU (DeptNo, PluNo, Name1) VALUES (1, 11, 'Apple'), (1, 12, 'Pear'), (1, 13, 'Plum')");
                frmMain frm = ShowMain();
                RunTransfer(frm, "DEPARTMENT", "Download");
                RunTransfer(frm, "PLU", "Download");
                // These rows are removed locally after the download, so DeleteOne deletes from the
                // scale only the records still in the database: Meat and Fish, Apple and Pear.
                Sql("DELETE FROM Department WHERE Code = 3");
                Sql("DELETE FROM PLU WHERE PluNo = 13");

                // Delete one removes the records of the table, one by one: only the third stays.
                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "DEPARTMENT", "DeleteOne"));
                // The text after the last space of each line is kept, which for the remaining
                // department is its name field.
                Assert.Equal(new[] { "strName=Deli" }, Held(frm, "DEPARTMENT").Select(l => l.Substring(l.LastIndexOf(' ') + 1)));
                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "PLU", "DeleteOne"));
                // The PLU number is the space-separated field starting with nPLU=, so the
                // remaining Plum gives "nPLU=13;".
                Assert.Equal(new[] { "nPLU=13;" }, Held(frm, "PLU").Select(l => l.Split(' ').First(f => f.StartsWith("nPLU="))));

                // Delete all empties them: an empty table uploads as no records.
                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "DEPARTMENT", "DeleteAll"));
                Assert.Empty(Held(frm, "DEPARTMENT"));
                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "PLU", "DeleteAll"));
                Assert.Empty(Held(frm, "PLU"));
                Assert.True(scale.Logged("deleted all of W20F01") && scale.Logged("deleted all PLUs"));
            }
        }
    }
}
