using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlteVik;
using AlteVik.AppDefines;
using CommManager;
using GaltaVia.Data;
using GaltaVia.Data.Structure;

namespace CASUC
{
    /// <summary>
    /// Master data of the transfer menu picked by the settings of Config.cfg at the click, and a
    /// CL7200's files, which go to its FTP server.
    /// </summary>
    public partial class frmMain
    {
        static readonly TransferItem m_itemPLUImage = Item(DataType.PLUIMAGE, SP._SP_SELECT_PLU, AppCommManager.MakePLUImageData);

        /// <summary>
        /// Nutrition facts: the EU layout when EU regulation applies (AppCommManager sends NutritionEU
        /// then), else the layout of the country (US, Canada, UK, or the default one).
        /// </summary>
        static TransferItem NutritionItem()
        {
            if (AppInformation.AppApplyEURegulation != 0)
                return Item(DataType.DATA_NUTRITION, SP._SP_SELECT_NUTRITION, AppCommManager.MakeNutritionData_EU);
            switch (AppInformation.AppCountryCode)
            {
                case AppCountryCodeName.US:
                    return Item(DataType.DATA_NUTRITION, SP._SP_SELECT_NUTRITION, AppCommManager.MakeNutritionData_US);
                case AppCountryCodeName.CA:
                    return Item(DataType.DATA_NUTRITION, SP._SP_SELECT_NUTRITION, AppCommManager.MakeNutritionData_CA);
                case AppCountryCodeName.UK:
                    return Item(DataType.DATA_NUTRITION, SP._SP_SELECT_NUTRITION, AppCommManager.MakeNutritionData_UK);
                default:
                    return Item(DataType.DATA_NUTRITION, SP._SP_SELECT_NUTRITION, AppCommManager.MakeNutritionData_Default);
            }
        }

        /// <summary>
        /// The files of a CL7200: PLU images (the pictures of the PLU table in the image folder), the
        /// slide show and movies (the files their tables name in the image folder). Only what
        /// AppCommManager sends of them is offered.
        /// </summary>
        void InitFileTransferMenu()
        {
            ToolStripMenuItem menu = MakeTransferMenu("PLUIMAGE", "PLU Image", m_itemPLUImage);
            menu.DropDownItems.RemoveByKey("tsmiPLUIMAGEUpload");
            menu.DropDownItems.RemoveByKey("tsmiPLUIMAGEDeleteAll");
            tsdTransfer.DropDownItems.Add(menu);
            tsdTransfer.DropDownItems.Add(MakeFileMenu("SLIDESHOW", "Slide Show", () => ReadRecords(Item(DataType.REMOTE_CONTROL, SP._SP_SELECT_SLIDESHOW, AppCommManager.MakeSlideShowData))
                .Cast<ScrollMsg>().Where(m => !string.IsNullOrEmpty(m.strMessage)).Select(m => new SlideShow { strName = Path.Combine(AppPath.AppImagePath, m.strMessage) })));
            tsdTransfer.DropDownItems.Add(MakeFileMenu("MOVIE", "Movie", () => ReadRecords(Item(DataType.REMOTE_CONTROL, SP._SP_SELECT_MOVIE, AppCommManager.MakeMovieData))
                .Cast<MovieFile>().Where(m => !string.IsNullOrEmpty(m.strName)).Select(m => new MovieFile { strName = Path.Combine(AppPath.AppImagePath, m.strName) })));
        }

        /// <summary>
        /// Download of files that go as the slide show's (REMOTE_CONTROL, over FTP): its two steps
        /// (AppCommManager.GetRemoteControlData) each send them, the first one and then the files
        /// sent after it.
        /// </summary>
        ToolStripMenuItem MakeFileMenu(string strName, string strCaption, Func<IEnumerable<IData>> files)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(strCaption) { Name = "tsmi" + strName };
            menu.DropDownItems.Add(new ToolStripMenuItem("Download", null, (s, e) =>
            {
                lstRecvData.Items.Clear();
                IData[] arrFile = files().ToArray();
                m_clCommManager.SendTransData(TransType.Download, DataType.REMOTE_CONTROL, new object[] { arrFile, arrFile });
            }) { Name = "tsmi" + strName + "Download" });
            return menu;
        }
    }
}
