using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlteVik;
using CASUC;
using Xunit;
using static Tests.CommManagerTests;
using static Tests.MainProgramSupport;

namespace Tests
{
    /// <summary>
    /// The scale work of the transfer menu (sales reports, date and time, labels, keys, parameters),
    /// clicked as a user does, against the stand-in scale holding sales, labels, keys and parameters.
    /// </summary>
    public class CommManagerScaleWorkTests : IDisposable
    {
        public CommManagerScaleWorkTests()
        {
            ResetSettings();
        }

        public void Dispose()
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                open.Dispose();
            ResetSettings();
        }

        /// <summary>
        /// The lines of the window's list that carry all the given fields.
        /// </summary>
        static string[] Lines(frmMain frm, params string[] arrField)
        {
            // Each line is split on spaces and semicolons, and every field must equal a whole
            // token. For example, "nPluNo=1" does not match a line that holds "nPluNo=11", and a
            // value that contains a space splits into more than one token.
            return Received(frm).Where(l => arrField.All(f => l.Split(new[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries).Contains(f))).ToArray();
        }

        /// <summary>
        /// Three sales in total. PLU 11 is sold twice, at 500 g for 1250 and 100 g for 250, which
        /// sums to a count of 2, a weight of 600 and an amount of 1500. PLU 12 is sold once, at 250
        /// g for 300. Only the first two sales carry group 3, so the group 3 total is 1250 + 300 =
        /// 1550. The scale total is 3 sales, 850 g and 1800.
        /// </summary>
        const string Sales = "--sale plu=11,dept=1,weight=500,amount=1250,clerk=2,group=3,tax=1,hour=9"
            + " --sale plu=12,dept=2,weight=250,amount=300,clerk=2,group=3,tax=2,hour=10"
            + " --sale plu=11,dept=1,weight=100,amount=250,clerk=1,tax=1,hour=9";

        [Fact]
        public void SalesReportsShowTheSalesTheScaleHoldsAndClearEmptiesThem()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort, 0, "5200", Sales))
            {
                ShowMain().Dispose();
                StoreScale(nPort);
                // Tax 1 is sent to the scale first. Its 7.5 ratio comes back in the tax report as
                // nTaxRate=750, next to the 1500 taken by the two sales at tax 1.
                Sql("INSERT INTO Tax (Code, TaxType, Ratio) VALUES (1, 0, 7.5)");
                frmMain frm = ShowMain();
                RunTransfer(frm, "TAX", "Download");

                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "REPORT", "UploadPLU"));
                Assert.Single(Lines(frm, "Report_plu", "nPluNo=11", "nDeptNo=1", "nSaleCount=2", "nSaleWeight=600", "nSalePrice=1500"));
                Assert.Single(Lines(frm, "Report_plu", "nPluNo=12", "nDeptNo=2", "nSaleCount=1", "nSaleWeight=250", "nSalePrice=300"));
                RunTransfer(frm, "REPORT", "UploadScale");
                Assert.Single(Lines(frm, "Report_scale", "nAmountCount=3", "nAmountWeight=850", "nAmount=1800"));
                RunTransfer(frm, "REPORT", "UploadDepartment");
                // Department 2 holds only the 300 sale of PLU 12.
                Assert.Single(Lines(frm, "Report_depart", "nDeptNo=2", "nAmountCount=1", "nAmount=300"));
                RunTransfer(frm, "REPORT", "UploadGroup");
                Assert.Single(Lines(frm, "Report_group", "nGroupNo=3", "nAmountCount=2", "nAmount=1550"));
                RunTransfer(frm, "REPORT", "UploadClerk");
                // Both sales by clerk 2 are in group 3, so the clerk total matches the group total
                // of 1550.
                Assert.Single(Lines(frm, "Report_clerk", "nClerk=2", "nAmountCount=2", "nAmount=1550"));
                RunTransfer(frm, "REPORT", "UploadTax");
                Assert.Single(Lines(frm, "Report_tax", "nNo=1", "nTaxRate=750", "nTaxPrice=1500"));
                // A counter report has no end record: it is read from hour 0 up to 23 and ends there.
                RunTransfer(frm, "REPORT", "UploadHourly");
                Assert.Equal(24, Lines(frm, "Report_hourly").Length);
                // Hour 9 holds the 1250 and 250 sales of PLU 11, which gives a count of 2 and an
                // amount of 1500.
                Assert.Single(Lines(frm, "Report_hourly", "nHour=9", "nAmountCount=2", "nAmount=1500"));

                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "REPORT", "UploadPLUAndClear"));
                // The list shows only the lines of the latest run, so PLU 12 appears once here.
                // The later UploadPLU then finds no PLU 11, because the clear emptied the sales.
                Assert.Single(Lines(frm, "nPluNo=12"));
                Assert.True(scale.Logged("cleared 3 sales (period 00, part 09)"));
                RunTransfer(frm, "REPORT", "UploadPLU");
                Assert.Empty(Lines(frm, "nPluNo=11"));
            }
        }

        [Fact]
        public void DateAndTimeSetsTheScalesClockToThePCs()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort))
            {
                ShowMain().Dispose();
                StoreScale(nPort);
                frmMain frm = ShowMain();

                // The -1 second lower bound allows for the logged time being cut to whole seconds
                // by the format read back below.
                DateTime before = DateTime.Now;
                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "DATETIMESYNC", "Download"));

                string strSet = scale.Log().Single(l => l.StartsWith("clock set to ")).Substring("clock set to ".Length);
                DateTime set = DateTime.ParseExact(strSet, "yyyy-MM-dd HH:mm:ss", null);
                Assert.InRange(set, before.AddSeconds(-1), DateTime.Now);
            }
        }

        [Fact]
        public void LabelUploadWritesTheLabelFileAndDeleteAllRemovesTheLabels()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort, 0, "5200", "--label no=1,name=FORM1,width=320,height=200,form=ABCD"))
            {
                ShowMain().Dispose();
                StoreScale(nPort);
                frmMain frm = ShowMain();
                // The label file is named from the scale's address, its port and the form number.
                string strFile = Path.Combine(AppPath.AppLabelPath, "127.0.0.1_" + nPort + "_1.lbl");

                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "LABEL", "Upload"));
                Assert.Single(Lines(frm, "Label_info", "nFormNumber=1", "nLabelWidth=320", "nLabelHeight=200", "strFormName=FORM1", "nFormSize=4"));
                byte[] arrFile = File.ReadAllBytes(strFile);
                // The four form bytes "ABCD" are expected at offset 128 of the file, and their
                // length matches nFormSize=4.
                Assert.Equal("ABCD", System.Text.Encoding.ASCII.GetString(arrFile, 128, 4));

                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "LABEL", "DeleteAll"));
                Assert.True(scale.Logged("deleted all labels"));
                // Deleting the file keeps it from being found in a later run that uses the same
                // port.
                File.Delete(strFile);
            }
        }

        [Fact]
        public void KeyUploadListsTheKeyTableOfA7200()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort, 0, "7200", "--plu-key 1=11 --plu-key 2=12"))
            {
                ShowMain().Dispose();
                StoreScale(nPort, "CL7200");
                frmMain frm = ShowMain();

                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "KEY", "Upload"));
                // Both seeded keys, 1 to 11 and 2 to 12, come back on one page line in category 1.
                Assert.Single(Lines(frm, "KeyPLUPage", "nCategory=1", "nPage=1", "arrPlu=1:11,2:12"));
            }
        }

        [Fact]
        public void ParameterUploadListsTheParametersTheScaleHolds()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort, 0, "5200", "--param 1753=62"))
            {
                ShowMain().Dispose();
                StoreScale(nPort);
                frmMain frm = ShowMain();

                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "PARAMETER", "Upload"));
                Assert.Equal(18, Lines(frm, "Parameter_and_menu").Length);
                Assert.Single(Lines(frm, "nNo=1753", "obValue=62"));
                Assert.Single(Lines(frm, "nNo=1910", "obValue=127.0.0.1"));
            }
        }

        [Fact]
        public void A5010ListsEachRecordItReadsAndSaysWhatItDoesNotSupport()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort, 0, "5010", Sales + " --plu-key 2=12 --label no=1,name=JR,form=ABCD"))
            {
                ShowMain().Dispose();
                StoreScale(nPort, "CL5000J");
                frmMain frm = ShowMain();

                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "REPORT", "UploadPLU"));
                // For this model no nSaleWeight is asserted; only the count and amount of each PLU
                // are checked.
                Assert.Single(Lines(frm, "Report_plu", "nPluNo=11", "nDeptNo=1", "nSaleCount=2", "nSalePrice=1500"));
                Assert.Single(Lines(frm, "Report_plu", "nPluNo=12", "nDeptNo=2", "nSaleCount=1", "nSalePrice=300"));
                // Each menu item is paired with the fields of one total line it must produce.
                // Department 1 holds the two PLU 11 sales, and hour 10 holds only the 300 sale.
                var totals = new[]
                {
                    new { Item = "UploadDepartment", Fields = new[] { "Report_depart", "nDeptNo=1", "nAmountCount=2", "nAmount=1500" } },
                    new { Item = "UploadGroup", Fields = new[] { "Report_group", "nGroupNo=3", "nAmountCount=2", "nAmount=1550" } },
                    new { Item = "UploadHourly", Fields = new[] { "Report_hourly", "nHour=10", "nAmountCount=1", "nAmount=300" } },
                };
                foreach (var report in totals)
                {
                    RunTransfer(frm, "REPORT", report.Item);
                    Assert.Single(Lines(frm, report.Fields));
                }
                RunTransfer(frm, "KEY", "Upload");
                // Only key 2 is seeded here, so the page lists 2:12 alone.
                Assert.Single(Lines(frm, "KeyPLUPage", "nCategory=1", "nPage=1", "arrPlu=2:12"));
                RunTransfer(frm, "LABEL", "Upload");
                Assert.Single(Lines(frm, "Label_info", "strFormName=JR", "nFormSize=4"));

                // The clock item does not complete on this model; it returns error code (-1007) as
                // its only state.
                Assert.Equal(new[] { "Not support in this model (-1007)" }, RunTransfer(frm, "DATETIMESYNC", "Download"));
            }
        }
    }
}
