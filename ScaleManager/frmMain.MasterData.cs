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
        static readonly TransferItem m_itemCategoryName = Item(DataType.CATEGORYNAME, SP._SP_SELECT_CATEGORYNAME, AppCommManager.MakeCategoryNameData);
        /// <summary>
        /// The category pictures (the files the category rows name in the image folder) go as PLU images do.
        /// </summary>
        static readonly TransferItem m_itemCategoryImage = Item(DataType.PLUIMAGE, SP._SP_SELECT_CATEGORYNAME, row =>
            File.Exists(Path.Combine(AppPath.AppImagePath, row["ImageName"].ToString())) ? new CategoryImage { strName = Path.Combine(AppPath.AppImagePath, row["ImageName"].ToString()) } : null);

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
        /// slide show and movies (the files their tables name in the image folder), and its category
        /// names with their pictures. Only what AppCommManager sends of them is offered.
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

            // The names go through the CATEGORYNAME steps (names, pictures, notify), which send no
            // picture or notify here: the pictures go over FTP with Download pictures.
            menu = new ToolStripMenuItem("Category Name") { Name = "tsmiCATEGORYNAME" };
            menu.DropDownItems.Add(new ToolStripMenuItem("Download", null, (s, e) => SendCategoryName(TransType.Download, new object[] { ReadRecords(m_itemCategoryName), new IData[0] })) { Name = "tsmiCATEGORYNAMEDownload" });
            menu.DropDownItems.Add(new ToolStripMenuItem("Upload", null, (s, e) => SendCategoryName(TransType.UploadAll, new object[] { null, new CategoryName() })) { Name = "tsmiCATEGORYNAMEUpload" });
            menu.DropDownItems.Add(new ToolStripMenuItem("Download pictures", null, (s, e) => SendTransData(TransType.Download, m_itemCategoryImage)) { Name = "tsmiCATEGORYNAMEDownloadPictures" });
            tsdTransfer.DropDownItems.Add(menu);
        }

        void SendCategoryName(TransType transType, object[] arrData)
        {
            lstRecvData.Items.Clear();
            m_clCommManager.SendTransData(transType, DataType.CATEGORYNAME, arrData);
        }

        /// <summary>
        /// Download of files that go as the slide show's (REMOTE_CONTROL, over FTP): its first step
        /// (AppCommManager.GetRemoteControlData) sends them; the files sent after it and the
        /// notify step have none.
        /// </summary>
        ToolStripMenuItem MakeFileMenu(string strName, string strCaption, Func<IEnumerable<IData>> files)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(strCaption) { Name = "tsmi" + strName };
            menu.DropDownItems.Add(new ToolStripMenuItem("Download", null, (s, e) =>
            {
                lstRecvData.Items.Clear();
                IData[] arrFile = files().ToArray();
                m_clCommManager.SendTransData(TransType.Download, DataType.REMOTE_CONTROL, new object[] { arrFile, new IData[0] });
            }) { Name = "tsmi" + strName + "Download" });
            return menu;
        }
    }
}
