using System;
using System.Linq;
using System.Windows.Forms;
using CASUC;
using Xunit;
using static Tests.CommManagerTests;
using static Tests.MainProgramSupport;

namespace Tests
{
    public class CommManagerScaleWorkTests : IDisposable
    {
        static readonly System.IO.StreamWriter m_log = new System.IO.StreamWriter("/tmp/w14/explore.log", true) { AutoFlush = true };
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

        const string More = "--label no=1,name=FORM1,width=320,height=200,form=ABCD --plu-key 1=11 --plu-key 2=12 --param 1753=62 --sale plu=11,weight=500,amount=1250,clerk=2,group=3,tax=1,hour=9 --sale plu=12,dept=2,weight=250,amount=300,clerk=2,group=3,tax=2,hour=10 --sale plu=11,weight=100,amount=250,clerk=1,tax=1,hour=9";

        void Explore(string strModel, string strDbModel, string strVer)
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort, 0, strModel, More))
            {
                ShowMain().Dispose();
                Sql("INSERT INTO Scale (CommType, IPAddress, TCPPort, ScaleName, Model, ModelType, Ver1, Ver2, Country, Category, Timeout, Retry) VALUES (1, '127.0.0.1', @p0, 'S', @p1, 1, @p2, '1.8', 3, 0, 3000, 3)", nPort, strDbModel, strVer);
                frmMain frm = ShowMain();
                m_log.WriteLine("===== " + strModel);
                foreach (var (menu, item) in new[] { ("REPORT", "UploadPLU"), ("REPORT", "UploadScale"), ("REPORT", "UploadDepartment"), ("REPORT", "UploadGroup"), ("REPORT", "UploadClerk"), ("REPORT", "UploadTax"), ("REPORT", "UploadHourly"), ("DATETIMESYNC", "Download"), ("LABEL", "Upload"), ("KEY", "Upload"), ("KEYV2", "Upload"), ("PARAMETER", "Upload"), ("LABEL", "DeleteAll"), ("REPORT", "UploadPLUAndClear"), ("REPORT", "UploadPLU") })
                {
                    var sw = System.Diagnostics.Stopwatch.StartNew();
                    string[] st = RunTransfer(frm, menu, item, "colState", "colCount");
                    m_log.WriteLine(menu + " " + item + ": " + string.Join(" | ", st) + "  (" + sw.ElapsedMilliseconds + " ms, " + Received(frm).Length + " lines)");
                    foreach (string l in Received(frm).Where(l => !l.Contains("nAmountCount=0;")).Take(4)) m_log.WriteLine("  " + l.Substring(0, Math.Min(250, l.Length)));
                }
                foreach (string l in scale.Log().Where(l => !l.Contains(" > ") && !l.Contains(" < ") && !l.Contains("link closed"))) m_log.WriteLine("log " + l);
            }
        }

        [Fact]
        public void Explore7200() { }

        [Fact]
        public void Explore5010() { Explore("5010", "CL5000J", "2.1.8"); }
    }
}
