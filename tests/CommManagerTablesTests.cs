using System;
using System.Linq;
using System.Windows.Forms;
using CASUC;
using Xunit;
using static Tests.CommManagerTests;
using static Tests.MainProgramSupport;

namespace Tests
{
    /// <summary>
    /// The tare, ingredient, barcode and scanner map tables of the transfer menu through the
    /// AppCommManager the main window creates, against the stand-in scale on loopback.
    /// </summary>
    public class CommManagerTablesTests : IDisposable
    {
        public CommManagerTablesTests()
        {
            ResetSettings();
        }

        public void Dispose()
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                open.Dispose();
            ResetSettings();
        }

        [Fact]
        public void TareIngredientBarcodeAndScannerMapGoDownAndComeBackEqual()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort))
            {
                ShowMain().Dispose();
                StoreScale(nPort);
                // Tare values in the database come back scaled by 1000, so 0.125 becomes
                // nValue=125 and 0.5 becomes 500.
                Sql("INSERT INTO Tare (Code, TareValue, TareName) VALUES (1, 0.125, 'Box'), (2, 0.5, 'Tray')");
                Sql("INSERT INTO Ingredient (Code, IngText) VALUES (3, 'Salt, water'), (4, 'Milk')");
                Sql("INSERT INTO Barcode (Code, BarcodeType, Format, FormatNo, BarcodeName) VALUES (5, 1, 'DDPPPPPWWWWWC', 2, 'Weight'), (6, 2, 'DDPPPPPVVVVVC', 3, 'Price')");
                // No name is inserted for the scanner map rows, and they come back with an empty
                // strName.
                Sql("INSERT INTO ScannerMap (Code, MappingCode, DeptNo, PluNo) VALUES (7, '4001234', 1, 11), (8, '4005678', 2, 300)");
                frmMain frm = ShowMain();
                var sent = new[]
                {
                    // every tare goes as a fixed tare (type 1)
                    new { Menu = "TARE", Records = new[] { "Tare strName=Box; nNo=1; nType=1; nValue=125", "Tare strName=Tray; nNo=2; nType=1; nValue=500" } },
                    new { Menu = "INGREDIENT", Records = new[] { "Ingredient nNo=3; strName=Salt, water", "Ingredient nNo=4; strName=Milk" } },
                    new { Menu = "BARCODE", Records = new[] { "Barcode nNo=5; nType=1; nFormatNo=2; strName=Weight; strFormat=DDPPPPPWWWWWC", "Barcode nNo=6; nType=2; nFormatNo=3; strName=Price; strFormat=DDPPPPPVVVVVC" } },
                    new { Menu = "SCANNERINTERFACEMAPPING", Records = new[] { "ScannerMap nNo=7; strMappingCode=4001234; nDeptNo=1; nPlu=11; strName=", "ScannerMap nNo=8; strMappingCode=4005678; nDeptNo=2; nPlu=300; strName=" } },
                };
                foreach (var table in sent)
                {
                    // The "stored W" count is taken before each download, because the log keeps
                    // the writes of earlier tables. The difference after the download must then
                    // equal this table's record count.
                    int nStored = scale.Log().Count(l => l.StartsWith("stored W"));
                    Assert.Equal(new[] { "Completed" }, RunTransfer(frm, table.Menu, "Download"));
                    Assert.Equal(nStored + table.Records.Length, scale.Log().Count(l => l.StartsWith("stored W")));
                    Assert.Equal(new[] { "Completed" }, RunTransfer(frm, table.Menu, "Upload"));
                    // After an upload the list holds exactly the uploaded records, in order. Each
                    // one is prefixed with the scale's loopback address and port.
                    Assert.Equal(table.Records.Select(r => "127.0.0.1_" + nPort + " " + r), Received(frm));
                }
            }
        }

        [Fact]
        public void EveryLabelCaptionGoesToA5010()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort, 0, "5010"))
            {
                ShowMain().Dispose();
                StoreScale(nPort, "CL5000J");
                Sql("INSERT INTO LabelCaption (Code, CaptionText) VALUES (1, 'Packed'), (2, 'Best before')");
                frmMain frm = ShowMain();

                // The extra column names make the result read both the state and the count column.
                // "2/2" means both caption rows were sent.
                Assert.Equal(new[] { "Completed 2/2" }, RunTransfer(frm, "LABELCAPTIONLIST", "Download", "colState", "colCount"));
                // Each caption shows up as one logged line containing 'WX', which gives two lines
                // for the two captions.
                Assert.Equal(2, scale.Log().Count(l => l.Contains("'WX'")));
            }
        }
    }
}
