using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AlteVik;
using AlteVik.AppDefines;
using GaltaVia.Data;
using GaltaVia.Data.Structure;

namespace CASUC
{
    /// <summary>
    /// The scale work of the transfer menu beside the tables: the sales reports (upload of each kind,
    /// and the PLU report followed by clearing the sales), setting the scales' clock to this
    /// PC's, and the upload of labels, keys and parameters, the delete of
    /// labels. Each runs through the transfer dialog on the scales it ticks; what an upload brings
    /// back is listed in lstRecvData.
    /// </summary>
    public partial class frmMain
    {
        static readonly Dictionary<string, REPORT_DATA_TYPE> m_dicReportKind = new Dictionary<string, REPORT_DATA_TYPE>()
        {
            { "PLU", REPORT_DATA_TYPE.REPORT_TYPE_PLU },
            { "Scale", REPORT_DATA_TYPE.REPORT_TYPE_SCALE },
            { "Department", REPORT_DATA_TYPE.REPORT_TYPE_DEPART },
            { "Group", REPORT_DATA_TYPE.REPORT_TYPE_GROUP },
            { "Clerk", REPORT_DATA_TYPE.REPORT_TYPE_CLERK },
            { "Tax", REPORT_DATA_TYPE.REPORT_TYPE_TAX },
            { "Hourly", REPORT_DATA_TYPE.REPORT_TYPE_HOURLY_DATA },
        };

        /// <summary>
        /// The parameters an upload asks for: those the interpreter of the 3000-7200 family converts
        /// (label, ticket and calibration label sizes and gaps, print intensity, pre-print length,
        /// the scale's network addresses).
        /// </summary>
        static readonly uint[] m_arrParameterNo = { 1753, 1754, 1755, 1756, 1757, 1758, 1759, 1760, 1761, 1774, 1777, 1910, 1911, 1912, 1914, 1916, 1920, 1921 };

        void InitScaleWorkMenu()
        {
            m_clCommManager.OnReceiveDataFromScale += OnReceiveScaleWork;
            ToolStripMenuItem menu = MakeWorkMenu("REPORT", AppInformation.GetDataSubMenuList()[DataSubMenuCode.REPORT]);
            foreach (KeyValuePair<string, REPORT_DATA_TYPE> kind in m_dicReportKind)
            {
                AddWorkItem(menu, "Upload" + kind.Key, "Upload " + kind.Key, TransType.UploadAll, DataType.REPORT, () => new[] { kind.Value });
            }
            // The clear follows an upload in one run: CommManager sends a report clear as such only after a first step.
            AddWorkItem(menu, "UploadPLUAndClear", "Upload PLU and clear", TransType.UploadAll, DataType.REPORT,
                () => new[] { REPORT_DATA_TYPE.REPORT_TYPE_PLU, REPORT_DATA_TYPE.REPORT_TYPE_DELETE1 });

            menu = MakeWorkMenu("DATETIMESYNC", "Date and Time");
            AddWorkItem(menu, "Download", "Set to this PC's clock", TransType.Download, DataType.DATETIMESYNC, () => null);

            menu = MakeWorkMenu("LABEL", AppInformation.GetStoreSubMenuList()[StoreSubMenuCode.LABELFORMAT]);
            AddWorkItem(menu, "Upload", "Upload", TransType.Upload, DataType.LABEL, () => null);
            AddWorkItem(menu, "DeleteAll", "Delete all", TransType.Download, DataType.LABELDELETE, () => new IData[] { new Label_Deletion_Info() { blAllDelete = true } });

            menu = MakeWorkMenu("KEY", "Key");
            AddWorkItem(menu, "Upload", "Upload", TransType.Upload, DataType.KEY, () => null);

            menu = MakeWorkMenu("PARAMETER", "Parameter");
            AddWorkItem(menu, "Upload", "Upload", TransType.Upload, DataType.PARAMETER, () => m_arrParameterNo.Select(n => (IData)new Parameter_and_menu() { nNo = n }).ToArray());
        }

        /// <summary>
        /// What the record lines leave out, as lines of the same form: the keys of an uploaded key
        /// table (function keys as hex codes, PLU keys as PLU numbers, each after its key number;
        /// pages without keys left out) and the rate and amount of a tax report record.
        /// </summary>
        void OnReceiveScaleWork(StRecvDataFromScale stRecvData)
        {
            List<IData> lstData = stRecvData.objRecvData as List<IData>;
            if (lstData == null)
            {
                return;
            }
            foreach (IData data in lstData)
            {
                Key key = data as Key;
                Report_tax tax = data as Report_tax;
                if (key != null)
                {
                    for (int i = 0; i < key.arrFunctionPage.Length; i++)
                    {
                        AddKeyLine(stRecvData.strScaleKey, "KeyFunctionPage", string.Format("nPage={0}; arrFunction=", i + 1),
                            key.arrFunctionPage[i].arrFunction.Select(f => f == 0xFFFF ? 0 : (uint)f), "X4");
                    }
                    for (int c = 0; c < key.arrPLUCategory.Length; c++)
                    {
                        for (int i = 0; i < key.arrPLUCategory[c].arrPLUPage.Length; i++)
                        {
                            AddKeyLine(stRecvData.strScaleKey, "KeyPLUPage", string.Format("nCategory={0}; nPage={1}; arrPlu=", c + 1, i + 1),
                                key.arrPLUCategory[c].arrPLUPage[i].arrPlu, "D");
                        }
                    }
                }
                else if (tax != null && tax.nNo >= 1 && tax.nNo <= tax.arrTaxRate.Length)
                {
                    lstRecvData.Items.Add(string.Format("{0} Report_tax nNo={1}; nTaxType={2}; nTaxRate={3}; nTaxPrice={4}",
                        stRecvData.strScaleKey, tax.nNo, tax.arrTaxType[tax.nNo - 1], tax.arrTaxRate[tax.nNo - 1], tax.arrTaxPrice[tax.nNo - 1]));
                }
            }
        }

        void AddKeyLine(string strScaleKey, string strClass, string strHead, IEnumerable<uint> values, string strFormat)
        {
            string[] arrKey = values.Select((v, i) => v == 0 ? null : string.Format("{0}:{1}", i + 1, v.ToString(strFormat))).Where(k => k != null).ToArray();
            if (arrKey.Length > 0)
            {
                lstRecvData.Items.Add(string.Format("{0} {1} {2}{3}", strScaleKey, strClass, strHead, string.Join(",", arrKey)));
            }
        }

        ToolStripMenuItem MakeWorkMenu(string strName, string strCaption)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(strCaption) { Name = "tsmi" + strName };
            tsdTransfer.DropDownItems.Add(menu);
            return menu;
        }

        void AddWorkItem(ToolStripMenuItem menu, string strName, string strCaption, TransType transType, DataType dataType, Func<object> data)
        {
            menu.DropDownItems.Add(new ToolStripMenuItem(strCaption, null, (s, e) =>
            {
                lstRecvData.Items.Clear();
                m_clCommManager.SendTransData(transType, dataType, data());
            }) { Name = menu.Name + strName });
        }
    }
}
