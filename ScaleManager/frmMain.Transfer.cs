/*
 * Static tables map each menu code to a TransferItem that holds the scale data type, the select
 * statement of its table and a builder that turns one row into a record. A menu click resolves the
 * item, reads its whole table through CDBManager into an array typed by the builder's return type,
 * and passes it to AppCommManager.SendTransData with the chosen transfer type. Records the scales
 * send back arrive through OnReceiveDataFromScale and are listed field by field. InitTransferMenu
 * adds to tsMain and reorders ucScaleConfig, so both must exist when it runs, and it must run
 * before any transfer is clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlteVik;
using AlteVik.AppDefines;
using AlteVik.DBInfo;
using CommManager;
using DBManager;
using GaltaVia.Data;

namespace CASUC
{
    /// <summary>
    /// The transfer menu of the main window: for each data type the Data and Store menus list (and PLU),
    /// Download sends the rows of its table to the scales the dialog checks, Upload reads them back,
    /// Delete one deletes the table's records one by one, Delete all the whole table. What the
    /// scales send back is listed in lstRecvData.
    /// </summary>
    public partial class frmMain
    {
        private ToolStripDropDownButton tsdTransfer;
        private ListBox lstRecvData;
        /// <summary>
        /// Created and wired in InitTransferMenu; every transfer and the receive event go through
        /// this one instance.
        /// </summary>
        private AppCommManager m_clCommManager;

        /// <summary>
        /// A data type of the menu: its DataType, the statement of its table and its record builder.
        /// </summary>
        class TransferItem
        {
            public DataType DataType;
            public SP SelectCode;
            /// <summary>
            /// This is typed as IData so that one table can hold builders for different record
            /// classes; Item&lt;T&gt; wraps the typed builder to fit.
            /// </summary>
            public Func<DataRow, IData> Make;
            /// <summary>
            /// This is the builder's own return type T, so the array handed to the comm layer has
            /// that element type rather than IData.
            /// </summary>
            public Type RecordType;
            /// <summary>
            /// Picks the item by the settings at the click (nutrition: the layout of the country).
            /// </summary>
            public Func<TransferItem> Pick;
        }

        /// <summary>
        /// Wraps a builder returning T into Func&lt;DataRow, IData&gt; and records typeof(T). For
        /// example, passing AppCommManager.MakeTaxrateData makes Tax transfers send an array of
        /// MakeTaxrateData's return type.
        /// </summary>
        static TransferItem Item<T>(DataType dataType, SP selectCode, Func<DataRow, T> make) where T : IData
        {
            return new TransferItem { DataType = dataType, SelectCode = selectCode, Make = row => make(row), RecordType = typeof(T) };
        }

        /// <summary>
        /// Only Data menu codes found here get a menu entry. NUTRITION holds just Pick, so its data
        /// type, statement and builder come from NutritionItem at each click.
        /// </summary>
        static readonly Dictionary<DataSubMenuCode, TransferItem> m_dicTransferItem = new Dictionary<DataSubMenuCode, TransferItem>()
        {
            { DataSubMenuCode.DEPARTMENT, Item(DataType.DATA_DEPART, SP._SP_SELECT_DEPARTMENT, AppCommManager.MakeDepartmentData) },
            { DataSubMenuCode.RANDOMWEIGHT, Item(DataType.DATA_GROUP, SP._SP_SELECT_GROUP, AppCommManager.MakeGroupData) },
            { DataSubMenuCode.TAX, Item(DataType.DATA_TAX, SP._SP_SELECT_TAX, AppCommManager.MakeTaxrateData) },
            { DataSubMenuCode.TARE, Item(DataType.DATA_TARE, SP._SP_SELECT_TARE, AppCommManager.MakeTareData) },
            { DataSubMenuCode.ORIGIN, Item(DataType.DATA_ORIGIN, SP._SP_SELECT_ORIGIN, AppCommManager.MakeOriginData) },
            { DataSubMenuCode.INGREDIENT, Item(DataType.DATA_INGREDIENT, SP._SP_SELECT_INGREDIENT, AppCommManager.MakeIngredientData) },
            { DataSubMenuCode.BARCODE, Item(DataType.DATA_BARCODE, SP._SP_SELECT_BARCODE, AppCommManager.MakeBarcodeData) },
            { DataSubMenuCode.SCANNERINTERFACEMAPPING, Item(DataType.DATA_SCANNERMAP, SP._SP_SELECT_SCANNERMAP, AppCommManager.MakeScannerMapData) },
            { DataSubMenuCode.LABELCAPTIONLIST, Item(DataType.DATA_CAPTION, SP._SP_SELECT_LABELCAPTION, AppCommManager.MakeLabelCaptionData) },
            { DataSubMenuCode.NUTRITION, new TransferItem { Pick = NutritionItem } },
            { DataSubMenuCode.DISCOUNT, Item(DataType.DATA_DISCOUNT, SP._SP_SELECT_DISCOUNT, row => AppCommManager.MakeDiscountData(row)) },
            { DataSubMenuCode.DISCOUNTKEY, Item(DataType.DATA_DISCOUNT_KEY, SP._SP_SELECT_DISCOUNTKEY, AppCommManager.MakeDiscountKeyData) },
            { DataSubMenuCode.SALEMESSAGE, Item(DataType.DATA_SALEMSG, SP._SP_SELECT_SALEMSG, AppCommManager.MakeSaleMsgData) },
            { DataSubMenuCode.SYMBOL, Item(DataType.DATA_SYMBOL, SP._SP_SELECT_SYMBOL, AppCommManager.MakeSymbolData) },
            { DataSubMenuCode.COUNTRY, Item(DataType.DATA_NATION, SP._SP_SELECT_COUNTRY, AppCommManager.MakeCountryData) },
            { DataSubMenuCode.TRACEABILITY, Item(DataType.DATA_TRACEABILITY, SP._SP_SELECT_TRACEABILITY, AppCommManager.MakeTraceabilityData) },
            { DataSubMenuCode.SLAUGHTERHOUSE, Item(DataType.DATA_SLAUGHT, SP._SP_SELECT_SLAUGHTERHOUSE, AppCommManager.MakeSlaughterHouseData) },
            { DataSubMenuCode.CUTTINGHALL, Item(DataType.DATA_CUTTING, SP._SP_SELECT_CUTTINGHALL, AppCommManager.MakeCuttingHallData) },
            { DataSubMenuCode.KTRACEABILITY, Item(DataType.DATA_KTRACE, SP._SP_SELECT_KTRACEABILITY, AppCommManager.MakeKrTraceabilityData) },
            { DataSubMenuCode.KTRACEGRADE, Item(DataType.DATA_CLASSINFO, SP._SP_SELECT_KTRACEGRADE, AppCommManager.MakeKrGradeData) },
            { DataSubMenuCode.KTRACEPART, Item(DataType.DATA_PARTINFO, SP._SP_SELECT_KTRACEPART, AppCommManager.MakeKrPartData) },
            { DataSubMenuCode.KTRACEUSE, Item(DataType.DATA_USEINFO, SP._SP_SELECT_KTRACEUSE, AppCommManager.MakeKrUseData) },
            { DataSubMenuCode.KTRACESLAUGHTERHOUSE, Item(DataType.DATA_SLAUINFO, SP._SP_SELECT_KTRACESLAUGHTER, AppCommManager.MakeKrSlaughterData) },
        };

        /// <summary>
        /// The data types of the Store menu, as m_dicTransferItem.
        /// </summary>
        static readonly Dictionary<StoreSubMenuCode, TransferItem> m_dicStoreTransferItem = new Dictionary<StoreSubMenuCode, TransferItem>()
        {
            { StoreSubMenuCode.CLERK, Item(DataType.DATA_CLERK, SP._SP_SELECT_CLERK, AppCommManager.MakeClerkData) },
            { StoreSubMenuCode.CUSTOMER, Item(DataType.DATA_CUSTOMER, SP._SP_SELECT_CUSTOMER, AppCommManager.MakeCustomerData) },
            { StoreSubMenuCode.SCROLLMSG, Item(DataType.DATA_SCROLLMSG, SP._SP_SELECT_SCROLLMSG, AppCommManager.MakeScrollMsgData) },
            { StoreSubMenuCode.STORE, Item(DataType.DATA_STORE, SP._SP_SELECT_STORE, AppCommManager.MakeStoreData) },
        };

        /// <summary>
        /// PLU sits outside both tables and is always added first in the Transfer menu.
        /// </summary>
        static readonly TransferItem m_itemPLU = Item(DataType.PLU, SP._SP_SELECT_PLU, AppCommManager.MakePLUData);

        /// <summary>
        /// Build order sets the menu order: PLU, then what InitFileTransferMenu adds, then the Data
        /// types in the order of AppInformation's list, then the Store submenu.
        /// </summary>
        void InitTransferMenu()
        {
            tsdTransfer = new ToolStripDropDownButton { Name = "tsdTransfer", Text = "Transfer" };
            tsdTransfer.DropDownItems.Add(MakeTransferMenu("PLU", "PLU", m_itemPLU));
            InitFileTransferMenu();
            foreach (KeyValuePair<DataSubMenuCode, string> menu in AppInformation.GetDataSubMenuList())
            {
                if (m_dicTransferItem.ContainsKey(menu.Key))
                {
                    tsdTransfer.DropDownItems.Add(MakeTransferMenu(menu.Key.ToString(), menu.Value, m_dicTransferItem[menu.Key]));
                }
            }
            ToolStripMenuItem tsmiStore = new ToolStripMenuItem("Store") { Name = "tsmiStoreMenu" };
            foreach (KeyValuePair<StoreSubMenuCode, string> menu in AppInformation.GetStoreSubMenuList().Where(m => m_dicStoreTransferItem.ContainsKey(m.Key)))
            {
                tsmiStore.DropDownItems.Add(MakeTransferMenu(menu.Key.ToString(), menu.Value, m_dicStoreTransferItem[menu.Key]));
            }
            tsdTransfer.DropDownItems.Add(tsmiStore);
            tsMain.Items.Add(tsdTransfer);

            lstRecvData = new ListBox { Name = "lstRecvData", Dock = DockStyle.Bottom, Height = 120, HorizontalScrollbar = true };
            Controls.Add(lstRecvData);
            // Docking lays out controls from the back of the z-order to the front. The list is
            // moved to the front, and ucScaleConfig is then brought in front of it, so
            // ucScaleConfig is laid out in the space the bottom-docked list leaves.
            Controls.SetChildIndex(lstRecvData, 0);
            ucScaleConfig.BringToFront();

            m_clCommManager = new AppCommManager();
            m_clCommManager.InitCommLibrary(0, AppPath.AppPLUSchemaFile);
            // The handler is attached before any menu click can start a transfer, so replies to
            // the first transfer are listed.
            m_clCommManager.OnReceiveDataFromScale += OnReceiveDataFromScale;
            InitScaleWorkMenu();
        }

        /// <summary>
        /// Names are built from strName, so DEPARTMENT gives tsmiDEPARTMENT and
        /// tsmiDEPARTMENTDownload. Each lambda captures item, so a click always uses the entry
        /// passed in here.
        /// </summary>
        ToolStripMenuItem MakeTransferMenu(string strName, string strCaption, TransferItem item)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(strCaption) { Name = "tsmi" + strName };
            menu.DropDownItems.Add(new ToolStripMenuItem("Download", null, (s, e) => SendTransData(TransType.Download, item)) { Name = "tsmi" + strName + "Download" });
            menu.DropDownItems.Add(new ToolStripMenuItem("Upload", null, (s, e) => SendTransData(TransType.UploadAll, item)) { Name = "tsmi" + strName + "Upload" });
            menu.DropDownItems.Add(new ToolStripMenuItem("Delete one", null, (s, e) => SendTransData(TransType.DeleteOne, item)) { Name = "tsmi" + strName + "DeleteOne" });
            menu.DropDownItems.Add(new ToolStripMenuItem("Delete all", null, (s, e) => SendTransData(TransType.DeleteAll, item)) { Name = "tsmi" + strName + "DeleteAll" });
            return menu;
        }

        /// <summary>
        /// Runs one transfer of the type with the records of its table (an array of its record class).
        /// </summary>
        void SendTransData(TransType transType, TransferItem item)
        {
            lstRecvData.Items.Clear();
            // The picked item replaces item only for this call; the table entry keeps its Pick, so
            // the next click picks again.
            item = item.Pick != null ? item.Pick() : item;
            // The table is read for every transfer type, including uploads and deletes, and the
            // array is passed in every case.
            m_clCommManager.SendTransData(transType, item.DataType, ReadRecords(item));
        }

        /// <summary>
        /// Opens the main database, runs the select for item.SelectCode with no parameters and
        /// closes the database. If the open fails, or the select fails before filling, dtRows stays
        /// null and an empty array of RecordType is returned, so the transfer proceeds with zero
        /// records.
        /// </summary>
        static Array ReadRecords(TransferItem item)
        {
            DataTable dtRows = null;
            CDBManager db = new CDBManager();
            int nIndex = 0;
            if (db.OpenDB((byte)AppDatabase.GetMainDBConnectionType(), (byte)AppDatabase.GetMainDatabaseType(), AppDatabase.AppDBConnectInfo(), ref nIndex) == 1)
            {
                db.SelectCmd(nIndex, (uint)SP.EX_SP_SELECT_DATA, (int)item.SelectCode, new ArrayList(), out dtRows);
                // The connection is closed straight after the select, and the rows stay available
                // in the DataTable.
                db.CloseDB(nIndex);
            }
            // A builder gives no record for a row it cannot send (a PLU image whose file is missing).
            List<IData> lstRecord = dtRows == null ? new List<IData>() : dtRows.Rows.Cast<DataRow>().Select(item.Make).Where(r => r != null).ToList();
            // The array is built with RecordType as its element type. For example, 3 rows where
            // one builder returns null give an array of length 2. Item<T> guarantees each record
            // matches RecordType, so SetValue accepts it.
            Array arrRecord = Array.CreateInstance(item.RecordType, lstRecord.Count);
            for (int i = 0; i < lstRecord.Count; i++)
            {
                arrRecord.SetValue(lstRecord[i], i);
            }
            return arrRecord;
        }

        /// <summary>
        /// Lists each record a scale sent: the scale, the record class and its fields.
        /// </summary>
        void OnReceiveDataFromScale(StRecvDataFromScale stRecvData)
        {
            // Only a List<IData> payload is listed; null or any other payload type is ignored.
            List<IData> lstData = stRecvData.objRecvData as List<IData>;
            if (lstData == null)
            {
                return;
            }
            foreach (IData data in lstData.Where(d => d != null))
            {
                // Only public instance fields of non-array types from the System namespace are
                // shown, such as int, string or DateTime; nested record types and arrays are
                // skipped, giving entries like A=1; B=x.
                IEnumerable<string> fields = data.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                    .Where(f => !f.FieldType.IsArray && f.FieldType.Namespace == "System")
                    .Select(f => string.Format("{0}={1}", f.Name, f.GetValue(data)));
                // Each record produces one line: scale key, class name, then fields. Lines
                // accumulate until the next transfer clears the list.
                lstRecvData.Items.Add(string.Format("{0} {1} {2}", stRecvData.strScaleKey, data.GetType().Name, string.Join("; ", fields)));
            }
        }
    }
}
