/*
 * A DataGridView subclass adds right-to-left cell drawing and keyboard copy and paste, and the
 * same file holds application-wide constants and country lookups. The grid hooks its own handlers
 * on CellPainting and EditingControlShowing, then forwards each event to at most one outside
 * subscriber. Ctrl+C first caches the bound DataTable's primary-key column names, and paste only
 * writes into a bound row after that cache exists. Grid column 0 is treated as a row-selection
 * checkbox, so grid column n lines up with table column n-1. AppCountryLanguage maps each country
 * code to a language ID and a display name, and falls back to the UN entry for codes it lacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace AlteVik.AppDefines
{
    /// <summary>
    /// Grid used in place of DataGridView. Its CellPainting and EditingControlShowing events are
    /// wrapped, and Ctrl+C / Ctrl+V are intercepted in ProcessCmdKey before the base grid sees
    /// them.
    /// </summary>
    public class ReDesignDateGridView : DataGridView
    {
        public ReDesignDateGridView()
        {
            // Double buffering cuts flicker when many cells are repainted, which matters because
            // cells may be drawn by hand in the painting handler.
            this.DoubleBuffered = true;

            dgvCellPaintingEvent = null;
            // The grid's own handlers are attached here, so right-to-left drawing and editing work
            // even when no outside code subscribes.
            base.CellPainting += new DataGridViewCellPaintingEventHandler(dgvDataView_CellPaintingEvent);
            dgvEditingControlShowing = null;
            base.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dgvDataView_EditingControlShowing);
        }

        /// <summary>
        /// Holds a single outside handler, not a multicast list; it is invoked from the grid's own
        /// painting handler.
        /// </summary>
        DataGridViewCellPaintingEventHandler dgvCellPaintingEvent;
        public new event DataGridViewCellPaintingEventHandler CellPainting
        {
            add
            {
                // A second subscriber replaces the first rather than being added alongside it.
                dgvCellPaintingEvent = value;
                // Removing before adding keeps the internal handler attached exactly once, however
                // many times add runs.
                base.CellPainting -= new DataGridViewCellPaintingEventHandler(dgvDataView_CellPaintingEvent);
                base.CellPainting += new DataGridViewCellPaintingEventHandler(dgvDataView_CellPaintingEvent);
            }
            remove
            {
                // Clears the stored handler whatever delegate is passed. It also detaches the
                // internal handler, so right-to-left drawing stops for this grid until add runs
                // again.
                dgvCellPaintingEvent = null;
                base.CellPainting -= new DataGridViewCellPaintingEventHandler(dgvDataView_CellPaintingEvent);
            }
        }

        DataGridViewEditingControlShowingEventHandler dgvEditingControlShowing;
        public new event DataGridViewEditingControlShowingEventHandler EditingControlShowing
        {
            add
            {
                // As with CellPainting, only the latest subscriber is kept.
                dgvEditingControlShowing = value;
                base.EditingControlShowing -= new DataGridViewEditingControlShowingEventHandler(dgvDataView_EditingControlShowing);
                base.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dgvDataView_EditingControlShowing);
            }
            remove
            {
                dgvEditingControlShowing = null;
                base.EditingControlShowing -= new DataGridViewEditingControlShowingEventHandler(dgvDataView_EditingControlShowing);
            }
        }

        /// <summary>
        /// Static, so one setting covers every instance of this grid. Only this class can read it.
        /// </summary>
        public static bool IsRightToLeft { private get; set; }
        public void dgvDataView_CellPaintingEvent(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells have index -1 and are left to default drawing. Checkbox columns are
            // skipped by comparing type names, so their box still renders normally.
            if (IsRightToLeft &&
                e.ColumnIndex >= 0 && e.RowIndex >= 0 &&
                this.Columns[e.ColumnIndex].GetType().Name != typeof(DataGridViewCheckBoxColumn).Name)
            {
                // Paints background and selection colour first, because e.Handled below suppresses
                // the grid's own drawing of this cell.
                e.PaintBackground(e.CellBounds, true);
                // Draws the formatted text right-aligned in reading order right-to-left,
                // vertically centred, inside the cell bounds and current clip.
                TextRenderer.DrawText(e.Graphics, e.FormattedValue.ToString(), e.CellStyle.Font, e.CellBounds, e.CellStyle.ForeColor,
                    TextFormatFlags.Right | TextFormatFlags.RightToLeft | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping);
                e.Handled = true;
            }

            // The outside handler runs even after this method has drawn the cell, and can see
            // e.Handled already set to true.
            if (dgvCellPaintingEvent != null)
            {
                dgvCellPaintingEvent.Invoke(this, e);
            }
        }

        void dgvDataView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (IsRightToLeft)
            {
                // Makes the in-place editor (text box, combo box and so on) match the
                // right-to-left drawing of the cell.
                e.Control.RightToLeft = RightToLeft.Yes;
            }

            if (dgvEditingControlShowing != null)
            {
                dgvEditingControlShowing.Invoke(this, e);
            }
        }
        #region CopyPast
        #region CopyPast Member
        /// <summary>
        /// Column the last single-cell copy came from. Paste compares against it for combo-box
        /// cells.
        /// </summary>
        private int nCopyedColumnIndex { get; set; }
        /// <summary>
        /// Editor type of the copied cell; combo-box values may only be pasted back into the same
        /// column.
        /// </summary>
        private Type tpCopyedCellEditType { get; set; }
        private DataColumn[] arrPrimaryKey;
        /// <summary>
        /// Column names of the bound table's primary key, filled on Ctrl+C. Copy and paste never
        /// touch these columns.
        /// </summary>
        private List<string> lstPrimarKey;
        #endregion CopyPast Member

        #region Functions
        private void CopyCurrentCellData()
        {
            // Nothing is copied until a Ctrl+C on a grid with a DataSource has filled the key
            // list.
            if (lstPrimarKey != null)
            {
                if((DataRowView)Rows[this.CurrentCell.RowIndex].DataBoundItem == null)
                    return;
                // ColumnIndex - 1 maps the grid column to its table column because grid column 0
                // is the checkbox. For example, grid column 3 is checked against table column 2.
                if (CurrentCell.RowIndex >= 0 &&
                    CurrentCell.ColumnIndex >= 0 &&
                    !lstPrimarKey.Contains(((DataRowView)Rows[this.CurrentCell.RowIndex].DataBoundItem).Row.Table.Columns[this.CurrentCell.ColumnIndex - 1].ColumnName))
                {
                    // The clipboard format name is the cell's value type name, such as
                    // System.Int32. This limits paste to cells whose value type matches.
                    Clipboard.SetData(CurrentCell.ValueType.ToString(), CurrentCell.Value);
                    nCopyedColumnIndex = CurrentCell.ColumnIndex;
                    tpCopyedCellEditType = this.CurrentCell.EditType;
                }
            }
        }
        private void PasteCurrentCellData()
        {
            if (SelectedCells.Count > 0)
            {
                // Paste needs clipboard data under the current cell's value-type format. If the
                // copied cell used a combo-box editor, the target must also be the same column, so
                // a value outside that column's item list is not written.
                if ((Clipboard.ContainsData(CurrentCell.ValueType.ToString()) && tpCopyedCellEditType != typeof(DataGridViewComboBoxEditingControl))
                    || (Clipboard.ContainsData(CurrentCell.ValueType.ToString()) && tpCopyedCellEditType == typeof(DataGridViewComboBoxEditingControl) && nCopyedColumnIndex == this.CurrentCell.ColumnIndex))
                {
                    CurrentCell.Value = Clipboard.GetData(CurrentCell.ValueType.ToString());
                }
            }
        }
        #endregion Functions

        #region Override Functions
        /// <summary>
        /// Ctrl+C and Ctrl+V always return true, so the base grid never runs its own copy or paste.
        /// All other keys go to the base implementation.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool bResult = false;
            if (keyData == (Keys.Control | Keys.C))
            { 
                if (this.DataSource != null)
                {
                    // Works only when DataSource is a DataTable, or a BindingSource whose
                    // DataSource is a DataTable. Any other source makes the cast yield null and
                    // the PrimaryKey access throw.
                    arrPrimaryKey = this.DataSource.GetType() != typeof(BindingSource) ? (DataSource as DataTable).PrimaryKey : ((DataSource as BindingSource).DataSource as DataTable).PrimaryKey;
                    lstPrimarKey = new List<string>(arrPrimaryKey.AsEnumerable().Select(e => e.ColumnName));
                }
                // A current cell in a data column (index above 0) copies that one cell. A cell in
                // checkbox column 0, or no current cell, copies every checked row instead.
                if (CurrentCell != null && CurrentCell.RowIndex >= 0 && CurrentCell.ColumnIndex > 0)
                {
                    CopyCurrentCellData();
                }
                else
                {
                    CopySelectedRowsDataToClipBoard();
                }
                bResult = true;
            }
            else if (keyData == (Keys.Control | Keys.V))
            {
                // Mirrors the copy split: a data column pastes one typed value, and column 0
                // pastes tab and newline text across rows.
                if (CurrentCell != null && CurrentCell.ColumnIndex > 0)
                {
                    PasteCurrentCellData();
                }
                else if (CurrentCell != null)
                {
                    PasteDataToDataGridView();
                }
                bResult = true;
            }
            else
            {
                bResult = base.ProcessCmdKey(ref msg, keyData);
            }
            return bResult;
        }

        /// <summary>
        /// Builds tab-separated text from every row whose checkbox in column 0 is set, not from
        /// SelectedRows. SelectedRows only gates whether anything runs.
        /// </summary>
        public void CopySelectedRowsDataToClipBoard()
        {
            if (SelectedRows.Count == 0)
                return;

            StringBuilder strbString = new StringBuilder(1024);
            DataGridViewRow dgRow = null;
            List<int> lstSelectedRowIndex = new List<int>();
            
            foreach(DataGridViewRow row in this.Rows)
            {
                // Row order comes from the checkbox column, so a row can be copied without being
                // highlighted.
                if (row.Cells[0].Value.ToType<bool>(false))
                    lstSelectedRowIndex.Add(row.Index);
            }
            lstSelectedRowIndex.Sort();

            for (int j = 0; j < lstSelectedRowIndex.Count; j++)
            {
                dgRow = Rows[lstSelectedRowIndex[j]];
                // Starts at cell 1 to leave the checkbox value out of the text.
                for (int i = 1; i < dgRow.Cells.Count; i++)
                {
                    strbString.Append(dgRow.Cells[i].Value + "\t");

                }
                // Drops the trailing tab, then ends the row with a single newline (no carriage
                // return). PasteDataToDataGridView splits on that same newline.
                strbString.Remove(strbString.Length - 1, 1);
                strbString.Append("\n");
            }
            if (SelectedRows.Count > 0 && strbString.Length > 0)
            {
                // Removes the final newline, so two rows "a\tb" and "c\td" produce "a\tb\nc\td".
                strbString.Remove(strbString.Length - 1, 1);
            }
            
            if(strbString.Length > 0)
            {
                // Clears the clipboard only when there is text to write, so an empty checked set
                // leaves it unchanged.
                Clipboard.Clear();
                Clipboard.SetText(strbString.ToString());
            }
        }

        /// <summary>
        /// Writes clipboard text into consecutive rows from the current cell's row down. Each field
        /// j goes to grid column j+1, after the checkbox.
        /// </summary>
        public void PasteDataToDataGridView()
        {
            // CRLF pairs are first swapped for a placeholder so they survive the split on '\n' as
            // line breaks inside a cell. For example, "a\tb\r\nc\nd\te" becomes rows "a\tb¤c" and
            // "d\te", and the second cell of the first row receives "b\r\nc".
            string[] strRows = Clipboard.GetText().Replace("\r\n", "¤").Split('\n');

            // Split never returns an empty array, so in practice only the SelectedRows check can
            // stop here.
            if (strRows.Length == 0 || SelectedRows.Count == 0)
            {
                return;
            }

            string[] strSelectedRowCell = null;
            int nSelectedRowStartIndex = CurrentCell.RowIndex;

            for (int i = 0; i < strRows.Length; i++)
            {
                strSelectedRowCell = strRows[i].Split('\t');

                for (int j = 0; j < strSelectedRowCell.Length; j++)
                {
                    // A field is written only when the row exists, the grid has a column j+1, the
                    // row is data-bound, and table column j is not a primary-key column. Extra
                    // rows or fields past the grid's edge are dropped.
                    if (Rows.Count > nSelectedRowStartIndex &&
                        (Rows[nSelectedRowStartIndex].Cells.Count - 1 >= j + 1) && 
                        (lstPrimarKey != null && Rows[nSelectedRowStartIndex].DataBoundItem != null && !lstPrimarKey.Contains(((DataRowView)Rows[nSelectedRowStartIndex].DataBoundItem).Row.Table.Columns[j].ColumnName)))
                    {
                        // Puts back the CRLF line breaks hidden by the placeholder before the
                        // split.
                        Rows[nSelectedRowStartIndex].Cells[j + 1].Value = strSelectedRowCell[j].Contains("¤") == false ? strSelectedRowCell[j] : strSelectedRowCell[j].Replace("¤", "\r\n");
                    }
                }
                // Moves to the next grid row even when every field of this row was skipped.
                nSelectedRowStartIndex++;
            }
        }
        #endregion Override Functions
        #endregion CopyPast
    }

    public class AppSecurity
    {
        public const string DEFAULT_MDB_PASS    = "<mdb-password>";
        public const string CFG_DB_USER         = "admin";
        public const string CFG_DB_PASS         = "<config-db-password>";        
    }

    public class CMenuCode
    {
        /// <summary>
        /// Each menu code is OFFSET_CODE plus a multiple of 1000. For example, MENU_PLU is 100000 +
        /// 1000.
        /// </summary>
        public const int OFFSET_CODE = 100000;
        public const int MENU_PLU = 101000;
        public const int MENU_PLUDATA = 102000;
        public const int MENU_STOREDATA = 103000;
        public const int MENU_REPORT = 104000;
        public const int MENU_SPEEDKEY = 105000;
        public const int MENU_LABEL = 106000;
        public const int MENU_SCALESET = 107000;
        public const int MENU_CONFIG = 108000;
    }

    public class CDataCode
    {
        /// <summary>
        /// Data codes sit just above their menu code: DATA_PLU is MENU_PLU + 1, and the codes from
        /// 102001 to 102020 follow MENU_PLUDATA.
        /// </summary>
        public const int DATA_PLU = 101001;
        public const int DATA_DEPARTMENT = 102001;
        public const int DATA_GROUP = 102002;
        public const int DATA_TAXRATE = 102003;
        public const int DATA_SALEMSG = 102004;
        public const int DATA_ORIGIN = 102005;
        public const int DATA_BARCODE = 102006;
        public const int DATA_TARE = 102007;
        public const int DATA_PCS = 102008;
        public const int DATA_DISCOUNT = 102009;
        public const int DATA_INGREDIENT = 102010;
        public const int DATA_NUTRITION = 102011;
        public const int DATA_TRACEABILITY = 102012;
        public const int DATA_COUNTRY = 102013;
        public const int DATA_SGTHOUSE = 102014;
        public const int DATA_CUTTINGHALL = 102015;
        public const int DATA_LIVESTOCK_KR = 102016;
        public const int DATA_MEATGRADE_KR = 102017;
        public const int DATA_SGTHOUSE_KR = 102018;
        public const int DATA_SPECIALUSE_KR = 102019;
        public const int DATA_MEATPART_KR = 102020;
    }
    public class AppCaptionFileName
    {
        public const string CaptionMain = "main";
        public const string CaptionPLU = "plu";
        public const string CaptionData = "data";
        public const string CaptionStore = "store";
        public const string CaptionKey = "key";
        public const string CaptionReport = "report";
        public const string CaptionLabel = "label";
        public const string CaptionTrans = "trans";
        public const string CaptionScale = "scale";
        public const string CaptionConfig = "config";
        public const string CaptionCommon = "common";
        public const string CaptionKeypadFunction = "KeypadFunction";
    }

    public class AppInfo
    {
        public const string ProductName = "CL-Works Pro";
    }

    public class AppDirectoryNames
    {
        public const string Configuration = "Config";
        public const string Data = "Data";
        public const string KeyPad = "KeyPad";
        public const string Image = "Image";
        public const string CategoryImage = "CategoryImage";
        public const string Caption = "Caption";
        public const string Original = "Original";
        public const string Label = "Label";
        public const string Video = "Video";
        public const string ParameterFile = "Parameter File";
        public const string RecycleImage = "Recycle Image";
    }

    public class AppFileNames
    {
        public const string ConfigFile          = "Config.cfg";
        public const string MenuUseFile         = "CalteVan.ini";
        public const string ConfigDB            = "CfgDB.mdb";
        public const string MainMDB             = "MainData.mdb";
        public const string PLUSchemaFile       = "DalvaLix.ini";
        public const string ExcelSettingFile    = "ExcelPairSet.ini";
        public const string ConfigCSVFile       = "ConfigCSV.ini";
        public const string ConfigText          = "ConfigText.ini";
        public const string ConfigReplace       = "ConfigReplace.ini";
        public const string KeyPad              = "KeyPad.xls";
    }

    public class AppINIString
    {
        public const string USE_DEFAULT_DEPARTMENT_ONLY = "USE_DEFAULT_DEPARTMENT_ONLY";
        public const string USE_AUTO_IMAGE_RESIZING_CL7200_U = "USE_AUTO_IMAGE_RESIZING_CL7200_U";
        //file section
        public const string SESSION_START_UP = "START_UP";
        public const string SESSION_APP = "APP";
        public const string SESSION_SCALE = "START_UP";
        public const string SESSION_KEYPAD = "KEYPAD";
        public const string SESSION_LABEL = "LABEL";
        public const string SESSION_MAIN_WINDOW     = "MAIN_WINDOW";
        public const string SESSION_SIDE_WINDOW      = "SIDE_WINDOW";
        public const string SESSION_REPORT           = "REPORT";

        public const string SESSION_MENU_DATA        = "MENU_DATA";
        public const string SESSION_MENU_STORE       = "MENU_STORE";
        public const string SESSION_PARAMETER        = "PARAMETER";

        //key section
        public const string KEY_PARAMETER_FILE          = "ROM_FILE";
        public const string KEY_PLU_FILE                = "PLU_FILE";
        public const string KEY_PARAMETER_DATA_FILE     = "PRM_FILE";
        public const string KEY_COUNTRY                 = "COUNTRY";
        public const string KEY_LANGUAGE                = "LANGUAGE";
        public const string KEY_FONT                    = "FONT";
        public const string KEY_FONT_SIZE               = "FONT_SIZE";
        public const string KEY_PRICE_DECIMAL           = "PRICE_DECIMAL";
        public const string KEY_WEIGHT_DECIMAL          = "WEIGHT_DECIMAL";
        public const string KEY_PERCENT_DECIMAL         = "PERCENT_DECIMAL";
        public const string KEY_NUTRI_DECIMAL           = "NUTRI_DECIMAL";
        public const string KEY_INGREDIENT_SIZE         = "INGREDIENT_SIZE";
        public const string KEY_PLU_NAME_SIZE           = "PLU_NAME_SIZE";
        public const string KEY_USE_DECIMAL_PRICE_ON_IMPORT = "USE_DECIMAL_ON_IMPORT";
        public const string KEY_APPLY_EU_REGULATION = "APPLY_EU_REGULATION";
        public const string KEY_USE_OZ_UNIT_FIXED_WEIGHT = "USE_OZ_UNIT_FIXED_WEIGHT";
        public const string KEY_USE_LOGISTICS_FIELDS = "USE_LOGISTICS_FIELDS";
        public const string KEY_USE_DISCLOSURE_MEAT_PRICE = "USE_DISCLOSURE_MEAT_PRICE";
        public const string KEY_USE_PACKING_PRICE = "USE_PACKING_PRICE";
        public const string KEY_DATEFORMAT              = "DATE_FORMAT";
        public const string KEY_TIMEFORMAT               = "TIME_FORMAT";
        //Label Key
        public const string KEY_LABEL_LANGUAGE          = "LABEL_LANGUAGE";
        public const string KEY_DEFAULT_FONT            = "LABEL_DEFAULT_FONT";
        public const string KEY_LABEL_TTFFONT_LIST      = "LABEL_TTFFONT_LIST";

        public const string KEY_MENU_DATA               = "MENU";
        public const string KEY_NETTYPE                 = "NET_TYPE";
        public const string KEY_DIRECT_INGREDIENT_SIZE  = "DIRECT_INGREDIENT_SIZE";
        public const string KEY_USE_EXTERNAL_NETWORK    = "EXTERNAL_NETWORK";
        public const string KEY_RECENT_KEYPAD_FILE      = "RECENT_KEYPAD_FILE";
        public const string KEY_KEYPAD_RESIZE_TYPE      = "KEYPAD_RESIZE_TYPE";
        public const string KEY_KEYPAD_INFORMATION      = "INFORMATION";
        public const string KEY_KEYPAD_IMAGE_LIST       = "IMAGE_LIST";
        public const string KEY_KEYPAD_VERSION          = "VERSION";
        public const string KEY_KEYPAD_CATEGORY         = "CATEGORY";

        public const string KEY_SIDEVIEW_SHOW = "SIDEVIEW_SHOW";
        public const string KEY_SIDEVIEW_WIDTH = "SIDEVIEW_WIDTH";
        public const string KEY_WINDOW_STATE = "WINDOW_STATE";
        public const string KEY_WINDOW_LEFT = "WINDOW_LEFT";
        public const string KEY_WINDOW_TOP = "WINDOW_TOP";
        public const string KEY_WINDOW_WIDTH = "WINDOW_WIDTH";
        public const string KEY_WINDOW_HEIGHT = "WINDOW_HEIGHT";

        //Report
        public const string KEY_REPORT_MENU_CHECK = "REPORT_MENU_CHECK";
        public const string KEY_REPORT_CLEAR_CHECK = "REPORT_CLEAR_CHECK";

        //text import
        public const string TEXT_IMPORT_PATH    = "PATH";
        public const string TEXT_IMPORT_SETTING = "SETTING";
        public const string TEXT_IMPORT_PLU_IMPORT = "PLU_IMPORT";
        public const string TEXT_IMPORT_PLU_RANGE  = "PLU_RANGE";
        public const string TEXT_IMPORT_START_ROW = "START_ROW";
        public const string TEXT_IMPORT_WORD_WRAP = "WORDWRAP";
        public const string TEXT_IMPORT_START_POS = "START_POS";
        public const string TEXT_IMPORT_ID = "ID";
        public const string TEXT_IMPORT_LENGTH = "LENGTH";
    }
    public static class AppCountryLanguage
    {
        /// <summary>
        /// Language IDs are culture-style names. Some countries share one, such as UN, JO and US,
        /// which all give "en".
        /// </summary>
        private static Dictionary<AppCountryCodeName, string> dicCountryToLanguageIDString = new Dictionary<AppCountryCodeName, string>() 
        {
            { AppCountryCodeName.UN          , "en" } ,
            { AppCountryCodeName.KR          , "ko" } ,
            { AppCountryCodeName.AR          , "ar" } ,
            { AppCountryCodeName.AM          , "hy-AM" } ,
            { AppCountryCodeName.AU          , "en-AU" } ,
            { AppCountryCodeName.CA          , "en-CA" } ,
            { AppCountryCodeName.CN          , "zh" } ,
            { AppCountryCodeName.CRO         , "hr" } ,
            { AppCountryCodeName.DE          , "de-DE" } ,
            { AppCountryCodeName.FR          , "fr-FR" } ,
            { AppCountryCodeName.HU          , "hu" } ,
            { AppCountryCodeName.IR          , "fa" } ,
            { AppCountryCodeName.JO          , "en" } ,
            { AppCountryCodeName.KZ          , "kk-KZ" } ,
            { AppCountryCodeName.LT          , "lt-LT" } ,
            { AppCountryCodeName.MN          , "mn" } ,
            { AppCountryCodeName.MX          , "es-MX" } ,
            { AppCountryCodeName.PL          , "pl" } ,
            { AppCountryCodeName.RU          , "ru" } ,
            { AppCountryCodeName.TH          , "th-TH" } ,
            { AppCountryCodeName.TR          , "tr" } ,
            { AppCountryCodeName.UK          , "en-GB" } ,
            { AppCountryCodeName.US          , "en" } ,
            { AppCountryCodeName.VE          , "es-VE" } ,
            { AppCountryCodeName.VN          , "vi" } ,
            { AppCountryCodeName.GEO_UTF8    , "ka" } ,
            { AppCountryCodeName.UA          , "uk" }
        };
        /// <summary>
        /// Display names for country codes, read by GetCountryName. Its entries cover the same
        /// country codes as the language map.
        /// </summary>
        public static Dictionary<AppCountryCodeName, string> dicCountryCodeNameToCountryName = new Dictionary<AppCountryCodeName, string>() 
        {
            { AppCountryCodeName.UN          , "UN(English)" } ,
            { AppCountryCodeName.KR          , "Korea(Korean)" } ,
            { AppCountryCodeName.AR          , "Arab(English)" } ,
            { AppCountryCodeName.AM          , "Armenia(Russian)" } ,
            { AppCountryCodeName.AU          , "Australia(English)" } ,
            { AppCountryCodeName.CA          , "Canada(English)" } ,
            { AppCountryCodeName.CN          , "China(Chines)" } ,
            { AppCountryCodeName.CRO         , "Croatia(Hrvatska)" } ,
            { AppCountryCodeName.DE          , "Germany(German)" } ,
            { AppCountryCodeName.FR          , "France(French)" } ,
            { AppCountryCodeName.HU          , "Hungary(Hungarian)" } ,
            { AppCountryCodeName.IR          , "Iran(English)" } ,
            { AppCountryCodeName.JO          , "Jordan(English)" } ,
            { AppCountryCodeName.KZ          , "Kazakhstan(Kazak)" } ,
            { AppCountryCodeName.LT          , "Lithuania(English)" } ,
            { AppCountryCodeName.MN          , "Mongolia(English)" } ,
            { AppCountryCodeName.MX          , "Mexico(Spanish)" } ,
            { AppCountryCodeName.PL          , "Poland(Polish)" } ,
            { AppCountryCodeName.RU          , "Russia(Russian)" } ,
            { AppCountryCodeName.TH          , "Thailand(Thai)" } ,
            { AppCountryCodeName.TR          , "Turkey(Turkish)" } ,
            { AppCountryCodeName.UA          , "Ukraine(Ukrainian)" } ,
            { AppCountryCodeName.UK          , "United Kingdom(English)" } ,
            { AppCountryCodeName.US          , "USA(English)" } ,
            { AppCountryCodeName.VE          , "Venezuela(Spanish)" } ,
            { AppCountryCodeName.VN          , "Vietnam(English)" } ,
            { AppCountryCodeName.GEO_UTF8    , "Georgia_UTF8(English)" }
        };
        /// <summary>
        /// 국가를 받아서 언어를 반환하는 함수
        /// </summary>
        public static string GetLanguageIDString(AppCountryCodeName code)
        {
            // Codes missing from the map fall back to the UN entry, "en", instead of throwing.
            if (!dicCountryToLanguageIDString.ContainsKey(code))
            {
                return dicCountryToLanguageIDString[AppCountryCodeName.UN];
            }

            return dicCountryToLanguageIDString[code];
        }
        public static string GetCountryName(AppCountryCodeName code)
        {
            // Same UN fallback as GetLanguageIDString, giving "UN(English)" for a code with no
            // entry.
            if (!dicCountryCodeNameToCountryName.ContainsKey(code))
            {
                return dicCountryCodeNameToCountryName[AppCountryCodeName.UN];
            }

            return dicCountryCodeNameToCountryName[code];
        }
    }
}
