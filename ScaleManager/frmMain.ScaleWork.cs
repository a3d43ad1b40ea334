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
    /// and upload of every kind followed by clearing the sales), setting the scales' clock to this
    /// PC's, and the upload of labels, keys (CL7200: version-2 keys) and parameters, the delete of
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

        void InitScaleWorkMenu()
        {
            ToolStripMenuItem menu = MakeWorkMenu("REPORT", AppInformation.GetDataSubMenuList()[DataSubMenuCode.REPORT]);
            foreach (KeyValuePair<string, REPORT_DATA_TYPE> kind in m_dicReportKind)
            {
                AddWorkItem(menu, "Upload" + kind.Key, "Upload " + kind.Key, TransType.UploadAll, DataType.REPORT, () => new[] { kind.Value });
            }
            // The clear follows the uploads in one run: 007 sends a report clear as such only after a first step.
            AddWorkItem(menu, "UploadAllAndClear", "Upload all and clear", TransType.UploadAll, DataType.REPORT,
                () => m_dicReportKind.Values.Concat(new[] { REPORT_DATA_TYPE.REPORT_TYPE_DELETE1 }).ToArray());

            menu = MakeWorkMenu("DATETIMESYNC", "Date and Time");
            AddWorkItem(menu, "Download", "Set to this PC's clock", TransType.Download, DataType.DATETIMESYNC, () => null);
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
