/*
 * Drives the main window's transfer menu end to end for the master-data tables: each test fills
 * the database with Sql, stores one or more scales, opens frmMain and compares what RunTransfer
 * reports with what the listening scale or FTP server logged or kept. The scale runs on a free UDP
 * port on loopback, and uploads are checked through the lines the window lists after a transfer.
 * Settings are reset before and after every test, and each test disposes the window it used first
 * before opening the one it transfers through, so the scale and rows stored in between are in
 * place when that window starts.
 */
using System;
using System.Collections.Generic;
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
    /// The master data of the transfer menu beyond PLU and the first Data-menu tables (its Data and
    /// Store entries), through the AppCommManager the main window creates, against the stand-in scale
    /// on loopback.
    /// </summary>
    public class CommManagerMasterDataTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from reset settings.
        /// </summary>
        public CommManagerMasterDataTests()
        {
            ResetSettings();
        }

        public void Dispose()
        {
            // The form list is copied with ToList before the loop, since disposing forms can
            // change Application.OpenForms while it is being walked.
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                open.Dispose();
            // Resetting again afterwards keeps a test's stored scales and config edits out of the
            // next test.
            ResetSettings();
        }

        /// <summary>
        /// Uploads the type and returns the records the window lists, without the scale key.
        /// </summary>
        static string[] Held(frmMain frm, string strMenu)
        {
            // Held always uploads before reading, so its result reflects the scale's current
            // contents, not an earlier listing.
            RunTransfer(frm, strMenu, "Upload");
            // Each listed line begins with a key and a space; cutting at the first space leaves
            // "TypeName field=value; ...", e.g. "DiscountKey nNo=1; nDiscountRate=10". A line
            // without a space gives IndexOf -1 and is kept whole.
            return Received(frm).Select(l => l.Substring(l.IndexOf(' ') + 1)).ToArray();
        }

        [Fact]
        public void EveryTableTypeGoesDownComesBackEqualAndIsDeleted()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort))
            {
                // The first window is disposed at once; the one transfers use is opened only after
                // StoreScale and the inserts.
                ShowMain().Dispose();
                StoreScale(nPort);
                // Every type has exactly two rows, and Records lists the two lines an upload is
                // expected to list, in row order; the scale-side values can differ from the SQL,
                // e.g. Nutrition ServSize 250 is listed as nServingSize=2500.
                var types = new[]
                {
                    new { Menu = "NUTRITION", Table = "Nutrition", Rows = "(Code, Description, ServSizeText, ServPer, NutriUnit, ServSize, BaseSize, Calories, TotalFat, Salt) VALUES (1, 'Milk', '250 ml', '4', 1, 250, 100, 64, 3.6, 0.1), (2, 'Bread', '50 g', '10', 0, 50, 100, 265, 3.2, 1.2)",
                        Records = new[] { "Nutrition nNo=1; strName=Milk; strServingSize=250 ml; strServingPer=4; nType=0; nServingUnit=1; nServingSize=2500; nBaseSize=1000", "Nutrition nNo=2; strName=Bread; strServingSize=50 g; strServingPer=10; nType=0; nServingUnit=0; nServingSize=500; nBaseSize=1000" } },
                    new { Menu = "DISCOUNT", Table = "Discount", Rows = "(PluType, DeptNo, PluNo, DCType, Target1, Value1, Target2, Value2, BeginDate, BeginTime, EndDate, EndTime, Monday, FSP) VALUES (1, 1, 11, 1, '2', '50', '0', '0', '2024-01-01', '08:00:00', '2024-12-31', '20:00:00', 1, 0), (1, 1, 12, 1, '3', '20', '0', '0', '2024-01-01', '08:00:00', '2024-12-31', '20:00:00', 0, 0)",
                        Records = new[] { "Discount blFSP=False; nPriority=0; nNo=1; strName=; nDeptNo=1; nPluNo=11; nDiscountType=1; nPluType=0; nTarget1=2; nTarget2=0; nValue1=50; nValue2=0",
                                          "Discount blFSP=False; nPriority=0; nNo=1; strName=; nDeptNo=1; nPluNo=12; nDiscountType=1; nPluType=0; nTarget1=3; nTarget2=0; nValue1=20; nValue2=0" } },
                    new { Menu = "DISCOUNTKEY", Table = "DiscountKey", Rows = "(Code, DiscountRate) VALUES (1, 10), (2, 25)",
                        Records = new[] { "DiscountKey nNo=1; nDiscountRate=10", "DiscountKey nNo=2; nDiscountRate=25" } },
                    new { Menu = "SALEMESSAGE", Table = "SaleMsg", Rows = "(Code, Message) VALUES (1, 'Fresh'), (2, 'Sale')",
                        Records = new[] { "SaleMsg strName=Fresh; nNo=1", "SaleMsg strName=Sale; nNo=2" } },
                    new { Menu = "SYMBOL", Table = "Symbol", Rows = "(Code, Symbol) VALUES (1, 'EUR'), (2, 'kg')",
                        Records = new[] { "Symbol nNo=1; strName=EUR", "Symbol nNo=2; strName=kg" } },
                    new { Menu = "COUNTRY", Table = "Country", Rows = "(Code, CountryName) VALUES (1, 'Spain'), (2, 'France')",
                        Records = new[] { "Nation nNo=1; strName=Spain", "Nation nNo=2; strName=France" } },
                    new { Menu = "TRACEABILITY", Table = "Traceability", Rows = "(Code, Description, BornCountry, BredCountry, SlaughterHouseCode, CuttingHallCode) VALUES (1, 'Beef A', 1, 2, 3, 4), (2, 'Beef B', 2, 2, 1, 1)",
                        Records = new[] { "Traceability nNo=1; strName=Beef A; nBornNation=1; nBredNation=2; nSlaughtHouse=3; nCuttingHall=4", "Traceability nNo=2; strName=Beef B; nBornNation=2; nBredNation=2; nSlaughtHouse=1; nCuttingHall=1" } },
                    new { Menu = "SLAUGHTERHOUSE", Table = "SlaughterHouse", Rows = "(Code, SlaughterHouseName, CountryCode) VALUES (3, 'North', 1), (4, 'South', 2)",
                        Records = new[] { "Slaught nNo=3; strName=North; nNation=1", "Slaught nNo=4; strName=South; nNation=2" } },
                    new { Menu = "CUTTINGHALL", Table = "CuttingHall", Rows = "(Code, CuttingHallName, CountryCode) VALUES (4, 'Hall A', 1), (5, '', 2)",
                        Records = new[] { "Cutting nNo=4; strName=Hall A; nNation=1", "Cutting nNo=5; strName=; nNation=2" } },
                    new { Menu = "KTRACEABILITY", Table = "KTraceability", Rows = "(Code, TraceabilityId, SlaughterHouse, SlaughtDate, Breed, Grade, FarmAddress) VALUES (1, '002012345678', 'Seoul', '2024-03-05', 'Hanwoo', 2, 'Farm 1'), (2, '002087654321', 'Busan', '2024-04-06', 'Angus', 1, 'Farm 2')",
                        Records = new[] { "KTraceability strBreed=Hanwoo; strFarm=Farm 1; strSlaughtHouse=Seoul; nType=0; nGradeNo=2; strGrade=; nAction=0; nHarmful=0; nNo=1; strName=; strTraceabilityID=002012345678; nWeight=0; strLotPart=; nSlaughtYear=2024; nSlaughtMonth=3; nSlaughtDay=5; strReserved=",
                                          "KTraceability strBreed=Angus; strFarm=Farm 2; strSlaughtHouse=Busan; nType=0; nGradeNo=1; strGrade=; nAction=0; nHarmful=0; nNo=2; strName=; strTraceabilityID=002087654321; nWeight=0; strLotPart=; nSlaughtYear=2024; nSlaughtMonth=4; nSlaughtDay=6; strReserved=" } },
                    new { Menu = "KTRACEGRADE", Table = "KTraceGrade", Rows = "(Code, GradeName, GradeOrder) VALUES (1, '1++', 1), (2, '1+', 2)",
                        Records = new[] { "Ktrace_Grade nNo=1; strName=1++; nOrder=1", "Ktrace_Grade nNo=2; strName=1+; nOrder=2" } },
                    new { Menu = "KTRACEPART", Table = "KTracePart", Rows = "(Code, PartName) VALUES (1, 'Loin'), (2, 'Rib')",
                        Records = new[] { "Ktrace_Part nNo=1; strName=Loin", "Ktrace_Part nNo=2; strName=Rib" } },
                    new { Menu = "KTRACEUSE", Table = "KTraceUse", Rows = "(Code, UseName) VALUES (1, 'Roast'), (2, 'Soup')",
                        Records = new[] { "Ktrace_Use nNo=1; strName=Roast", "Ktrace_Use nNo=2; strName=Soup" } },
                    new { Menu = "KTRACESLAUGHTERHOUSE", Table = "KTraceSlaughterHouse", Rows = "(Code, SlaughterHouseName) VALUES (1, 'Seoul'), (2, 'Busan')",
                        Records = new[] { "Ktrace_slaught nNo=1; strName=Seoul", "Ktrace_slaught nNo=2; strName=Busan" } },
                    new { Menu = "CLERK", Table = "Clerk", Rows = "(Code, UserName, Nickname, UserPassword, UserLevel) VALUES (1, 'Anna', 'An', '1234', 2), (2, 'Ben', 'B', '5678', 1)",
                        Records = new[] { "Clerk nNo=1; strName=Anna; strNickName=An; strPassword=1234; nLevel=2", "Clerk nNo=2; strName=Ben; strNickName=B; strPassword=5678; nLevel=1" } },
                    new { Menu = "CUSTOMER", Table = "Customer", Rows = "(Code, CustomerName, Telephone, CreditLimit, Address1, Address2, Address3) VALUES (1, 'Acme', '555', 100, 'Street 1', 'Town', 'Land'), (2, 'Bolt', '556', 200, 'Road 2', 'City', 'Land')",
                        Records = new[] { "Customer nNo=1; strName=Acme; strTel=555; nCreditLimit=100; strAdd1=Street 1; strAdd2=Town; strAdd3=Land", "Customer nNo=2; strName=Bolt; strTel=556; nCreditLimit=200; strAdd1=Road 2; strAdd2=City; strAdd3=Land" } },
                    new { Menu = "STORE", Table = "Store", Rows = "(Code, StoreName, Telephone, Description) VALUES (1, 'Main', '777', 'First'), (2, 'Side', '778', 'Second')",
                        Records = new[] { "Store nNo=1; strName=Main; strTel=777; strDescription=First", "Store nNo=2; strName=Side; strTel=778; strDescription=Second" } },
                    new { Menu = "SCROLLMSG", Table = "ScrollMsg", Rows = "(Code, Message, Speed, BlinkCount, Effect, FontSize, PictureCode, UseFlag) VALUES (1, 'Welcome', 2, 1, 0, 1, 0, 1), (2, 'Offer', 3, 0, 1, 2, 0, 1)",
                        Records = new[] { "ScrollMsg nNo=1; strMessage=Welcome; nEffect=0; blDateSetting=False; blUse=True; nBlinkCt=1; nFontSize=1; nImageId=0; nSpeed=2; nWaitTime=0; strName=", "ScrollMsg nNo=2; strMessage=Offer; nEffect=1; blDateSetting=False; blUse=True; nBlinkCt=0; nFontSize=2; nImageId=0; nSpeed=3; nWaitTime=0; strName=" } },
                };
                foreach (var type in types)
                    Sql("INSERT INTO \"" + type.Table + "\" " + type.Rows);
                frmMain frm = ShowMain();

                foreach (var type in types)
                {
                    // Counted per type before the download, so the check below only sees lines
                    // this download adds.
                    int nStored = scale.Log().Count(l => l.StartsWith("stored "));
                    Assert.Equal(new[] { "Completed" }, RunTransfer(frm, type.Menu, "Download"));
                    // Two rows per table give exactly two new "stored " lines; a skipped or
                    // repeated record changes the count.
                    Assert.Equal(nStored + 2, scale.Log().Count(l => l.StartsWith("stored ")));
                    Assert.Equal(type.Records, Held(frm, type.Menu));
                    // Discount keys cannot be deleted on any model (see the not-supported test),
                    // so only the download and upload are checked for them.
                    if (type.Menu == "DISCOUNTKEY")
                        continue;

                    // Delete one deletes the table's records: the record no longer in the table stays.
                    Sql("DELETE FROM \"" + type.Table + "\" WHERE rowid = (SELECT MIN(rowid) FROM \"" + type.Table + "\")");
                    // The first row is removed only from the database; DeleteOne then deletes on
                    // the scale the records the table still holds.
                    Assert.Equal(new[] { "Completed" }, RunTransfer(frm, type.Menu, "DeleteOne"));
                    // So the record the table no longer has, the first, is the one left on the
                    // scale.
                    Assert.Equal(type.Records.Take(1), Held(frm, type.Menu));
                    Assert.Equal(new[] { "Completed" }, RunTransfer(frm, type.Menu, "DeleteAll"));
                    // After DeleteAll the upload lists nothing for the type.
                    Assert.Empty(Held(frm, type.Menu));
                }
            }
        }

        [Fact]
        public void NutritionGoesInTheLayoutOfTheCountryOfTheSettings()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort))
            {
                ShowMain().Dispose();
                StoreScale(nPort);
                // A single row with ServSize 250, BaseSize 100 and TotalFat 3.6 is enough to see
                // each country's scaling.
                Sql("INSERT INTO Nutrition (Code, Description, ServSize, BaseSize, Calories, TotalFat) VALUES (1, 'Milk', 250, 100, 64, 3.6)");
                frmMain frm = ShowMain();
                // The config text is kept as read so each layout edits a fresh copy and it can be
                // written back afterwards.
                string strConfig = File.ReadAllText(AppPath.AppConfigFilePath);
                // Worked values from the one row: UN gives serving 2500 and base 1000 (both times
                // ten) and fat 0x24 = 36; US keeps 250 and 100 with fat 0x0004; UK without the EU
                // rule gives 250 and 1000; UK with APPLY_EU_REGULATION=1 lists a NutritionEU
                // record with fat 0x168 = 360 in slot 04.
                var layouts = new[]
                {
                    // serving and base size; the total fat as the scale stores it (Z=05: its slot)
                    new { Country = "UN", EU = 0, Record = "Nutrition", Sizes = "nServingSize=2500; nBaseSize=1000", Fat = "Z=05:0024." },
                    new { Country = "US", EU = 0, Record = "Nutrition", Sizes = "nServingSize=250; nBaseSize=100", Fat = "Z=05:0004." },
                    new { Country = "CA", EU = 0, Record = "Nutrition", Sizes = "nServingSize=250; nBaseSize=100", Fat = "Z=05:0024." },
                    new { Country = "UK", EU = 0, Record = "Nutrition", Sizes = "nServingSize=250; nBaseSize=1000", Fat = "Z=05:0024." },
                    new { Country = "UK", EU = 1, Record = "NutritionEU", Sizes = "nServingSize=250; nBaseSize=100", Fat = "Z=04:00000168." },
                };
                foreach (var layout in layouts)
                {
                    // Each pass replaces "COUNTRY=UN" in the saved text, so the settings of one
                    // layout never carry into the next.
                    File.WriteAllText(AppPath.AppConfigFilePath, strConfig.Replace("COUNTRY=UN", "COUNTRY=" + layout.Country + "\nAPPLY_EU_REGULATION=" + layout.EU));
                    // Only log lines after this point belong to this layout's download.
                    int nLog = scale.Log().Length;
                    Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "NUTRITION", "Download"));
                    // The log records bytes as two-digit lower-case hex joined by spaces, so
                    // "Z=05:" becomes "5a 3d 30 35 3a" before it is searched for.
                    string strFat = string.Join(" ", layout.Fat.Select(c => ((int)c).ToString("x2")));
                    Assert.Contains(scale.Log().Skip(nLog), l => l.Contains(strFat));
                    string[] arrRecv = Held(frm, "NUTRITION");
                    // One row in the table must give exactly one uploaded record for every layout.
                    Assert.Single(arrRecv);
                    Assert.StartsWith(layout.Record + " nNo=1; strName=Milk;", arrRecv[0]);
                    Assert.Contains(layout.Sizes, arrRecv[0]);
                }

                // Below main version 1.31 the values go without the serving fields.
                File.WriteAllText(AppPath.AppConfigFilePath, strConfig);
                // The window is reopened after the version change; the only check is that the
                // download still completes.
                Sql("UPDATE Scale SET Ver1 = '1.30.1'");
                frm.Dispose();
                frm = ShowMain();
                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "NUTRITION", "Download"));
            }
        }

        [Fact]
        public void ATypeTheScalesInterpreterLacksIsReportedAsNotSupported()
        {
            // Two scales listen on separate free ports, the second answering as a 5010.
            int nPort = FreeUdpPort(), nPortJr = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort))
            using (StandInScale scaleJr = new StandInScale(nPortJr, 0, "5010"))
            {
                ShowMain().Dispose();
                StoreScale(nPort);
                // The second scale is stored as a CL5000J, so RunTransfer returns two results, the
                // default scale's first.
                StoreScale(nPortJr, "CL5000J");
                Sql("INSERT INTO Traceability (Code, Description, BornCountry) VALUES (1, 'Beef A', 1)");
                Sql("INSERT INTO DiscountKey (Code, DiscountRate) VALUES (1, 10)");
                frmMain frm = ShowMain();

                // The 5010 family has no traceability; the other scale takes it.
                Assert.Equal(new[] { "Completed", "Not support in this model (-1007)" }, RunTransfer(frm, "TRACEABILITY", "Download"));
                // No model deletes discount keys.
                Assert.Equal(new[] { "Not support in this model (-1007)", "Not support in this model (-1007)" }, RunTransfer(frm, "DISCOUNTKEY", "DeleteOne"));
                // DeleteOne and DeleteAll both give -1007 on both models, which is why the table
                // loop skips the delete steps for DISCOUNTKEY.
                Assert.Equal(new[] { "Not support in this model (-1007)", "Not support in this model (-1007)" }, RunTransfer(frm, "DISCOUNTKEY", "DeleteAll"));
            }
        }

        [Fact]
        public void CategoryNamesGoDownToA7200AndComeBack()
        {
            int nPort = FreeUdpPort();
            // This scale answers as a 7200 and is stored as CL7200, the model that takes category
            // names here.
            using (StandInScale scale = new StandInScale(nPort, 0, "7200"))
            {
                ShowMain().Dispose();
                StoreScale(nPort, "CL7200");
                Sql("INSERT INTO CategoryName (Code, UseCategory, Name, ImageName) VALUES (1, 1, 'Fruit', 'fruit.bmp'), (2, 0, 'Meat', 'meat.bmp')");
                frmMain frm = ShowMain();

                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "CATEGORYNAME", "Download"));
                // The log names each record it stores; record 2 ("Meat", UseCategory 0) must have
                // been sent too.
                Assert.True(scale.Logged("stored W32F08 record 2"));
                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "CATEGORYNAME", "Upload"));
                // These lines are compared after Trim instead of through Held; UseCategory 1 and 0
                // come back as blCategoryKey True and False.
                Assert.Equal(new[] { "CategoryName nNo=1; strCategoryName=Fruit; blCategoryKey=True; strCategoryImage=fruit.bmp",
                                     "CategoryName nNo=2; strCategoryName=Meat; blCategoryKey=False; strCategoryImage=meat.bmp" },
                    Received(frm).Select(l => l.Trim()));
            }
        }

        [Fact]
        public void DownloadOfAnEmptyTableHasNoDataToSend()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort))
            {
                ShowMain().Dispose();
                StoreScale(nPort);
                frmMain frm = ShowMain();

                // No rows in CUTTINGHALL stops the transfer before anything goes out.
                Assert.Equal(new[] { "No data to Send" }, RunTransfer(frm, "CUTTINGHALL", "Download"));
                // The scale's log gains no line containing " > ", so no frame reached it.
                Assert.DoesNotContain(scale.Log(), l => l.Contains(" > "));
            }
        }

        [Fact]
        public void A7200sFilesGoToItsFtpServer()
        {
            // Test files go into the application's own image folder; the finally block removes
            // them again.
            Directory.CreateDirectory(AppPath.AppImagePath);
            Random random = new Random();
            Dictionary<string, byte[]> dicFile = new Dictionary<string, byte[]>();
            foreach (string strName in new[] { "apple.bmp", "pear.bmp", "intro.png", "offer.png", "promo.mp4", "fruit.bmp" })
            {
                // Random sizes from 3000 to 32999 bytes with random contents, so arrived can catch
                // a truncated or altered copy.
                dicFile[strName] = new byte[3000 + random.Next(30000)];
                random.NextBytes(dicFile[strName]);
                File.WriteAllBytes(Path.Combine(AppPath.AppImagePath, strName), dicFile[strName]);
            }
            // The main program logs in to a 7200 with the user and password AppCommManager names.
            using (ScaleFtpServer ftp = new ScaleFtpServer("<FTP_USER>", "<FTP_PASSWORD>"))
            try
            {
                // held lists one server folder's file names sorted by name, so the expected arrays
                // below must be in that order.
                Func<string, string[]> held = strFolder => Directory.GetFiles(Path.Combine(ftp.Root, strFolder)).Select(Path.GetFileName).OrderBy(n => n).ToArray();
                // Each file arrived once, whole.
                Func<string, string[], bool> arrived = (strFolder, arrName) => held(strFolder).SequenceEqual(arrName)
                    && arrName.All(n => File.ReadAllBytes(Path.Combine(ftp.Root, strFolder, n)).SequenceEqual(dicFile[n]))
                    && arrName.All(n => ftp.Stored().Count(f => f.EndsWith("/" + strFolder + "/" + n)) == 1);
                ShowMain().Dispose();
                // The scale row points at the FTP server's port (@p0), with model CL7200 and
                // version 3.01.1.
                Sql("INSERT INTO Scale (CommType, IPAddress, TCPPort, ScaleName, Model, ModelType, Ver1, Ver2, Country, Category, Timeout, Retry) VALUES (1, '127.0.0.1', @p0, 'S7200', 'CL7200', 1, '3.01.1', '1.8', 3, 0, 3000, 3)", ftp.Port);
                // a PLU or category without a picture in the image folder has no image to send
                Sql("INSERT INTO PLU (DeptNo, PluNo, Name1, PictureFile) VALUES (1, 11, 'Apple', 'apple.bmp'), (1, 12, 'Pear', 'pear.bmp'), (1, 13, 'Plum', 'plum.bmp')");
                Sql("INSERT INTO CategoryName (Code, UseCategory, Name, ImageName) VALUES (1, 1, 'Fruit', 'fruit.bmp'), (2, 1, 'Meat', 'meat.bmp')");
                Sql("INSERT INTO SlideShow (Code, File, DateSecond) VALUES (1, 'intro.png', 10), (2, 'offer.png', 20)");
                Sql("INSERT INTO Movie (MovieName) VALUES ('promo.mp4')");
                frmMain frm = ShowMain();

                // Plum's picture is not in the image folder, so only apple.bmp and pear.bmp go to
                // the "image" folder.
                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "PLUIMAGE", "Download"));
                Assert.True(arrived("image", new[] { "apple.bmp", "pear.bmp" }));
                // The folder is created on the server first; the slideshow step below shows the
                // server refusing files while a target folder is missing.
                Directory.CreateDirectory(Path.Combine(ftp.Root, "category_image"));
                // Only fruit.bmp exists locally; meat.bmp has no file and is not sent.
                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "CATEGORYNAME", "DownloadPictures"));
                Assert.True(arrived("category_image", new[] { "fruit.bmp" }));
                // The server refuses the files while it has no movie folder.
                Assert.Equal(new[] { "Communication Error (0)" }, RunTransfer(frm, "SLIDESHOW", "Download"));
                // With the "movie" folder present the same slideshow download now completes.
                Directory.CreateDirectory(Path.Combine(ftp.Root, "movie"));
                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "SLIDESHOW", "Download"));
                // The arrival check is retried through IOLibSupport.WaitFor here, unlike the image
                // checks above.
                Assert.True(IOLibSupport.WaitFor(() => arrived("movie", new[] { "intro.png", "offer.png" })));
                // The movie goes into the same "movie" folder as the slideshow pictures, so all
                // three must be there, each stored once.
                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "MOVIE", "Download"));
                Assert.True(IOLibSupport.WaitFor(() => arrived("movie", new[] { "intro.png", "offer.png", "promo.mp4" })));

                // Delete one deletes the table's images on the scale.
                Sql("UPDATE PLU SET PictureFile = '' WHERE PluNo = 11");
                // Apple's picture was cleared in the table, so DeleteOne removes only pear.bmp,
                // the image a PLU still names.
                Assert.Equal(new[] { "Completed" }, RunTransfer(frm, "PLUIMAGE", "DeleteOne"));
                // The same rule as for the tables: the image no longer referenced stays on the
                // scale.
                Assert.Equal(new[] { "apple.bmp" }, held("image"));
                // An image the scale no longer holds is not deleted: the scale fails.
                Assert.Equal(new[] { "Communication Error (0)" }, RunTransfer(frm, "PLUIMAGE", "DeleteOne"));
            }
            finally
            {
                // Runs even after a failed assertion; the FTP server itself is disposed by its
                // using block.
                foreach (string strName in dicFile.Keys)
                    File.Delete(Path.Combine(AppPath.AppImagePath, strName));
            }
        }
    }
}
