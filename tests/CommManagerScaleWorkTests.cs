using System;
using System.Linq;
using System.Windows.Forms;
using CASUC;
using Xunit;
using Xunit.Abstractions;
using static Tests.CommManagerTests;
using static Tests.MainProgramSupport;

namespace Tests
{
    public class CommManagerScaleWorkTests : IDisposable
    {
        static readonly System.IO.StreamWriter m_log = new System.IO.StreamWriter("/tmp/w14/explore.log", true) { AutoFlush = true };
        
        public CommManagerScaleWorkTests(ITestOutputHelper output)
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
        public void Explore()
        {
            int nPort = FreeUdpPort();
            using (StandInScale scale = new StandInScale(nPort, 0, "5200", "--label no=1,name=FORM1,width=320,height=200,form=ABCD --plu-key 1=11 --plu-key 2=12 --param 1753=62 --sale plu=11,weight=500,amount=1250,clerk=2,group=3,tax=1,hour=9 --sale plu=12,dept=2,weight=250,amount=300,clerk=2,group=3,tax=2,hour=10 --sale plu=11,weight=100,amount=250,clerk=1,tax=1,hour=9"))
            {
                ShowMain().Dispose();
                StoreScale(nPort);
                frmMain frm = ShowMain();
                foreach (var (menu, item) in new[] { ("KEY", "Upload"), ("REPORT", "UploadTax") })
                {
                    string[] st = RunTransfer(frm, menu, item, "colState", "colCount");
                    m_log.WriteLine(menu + " " + item + ": " + string.Join(" | ", st));
                    foreach (string l in Received(frm).Where(l => !l.Contains("nAmountCount=0;")).Take(14)) m_log.WriteLine("  " + l.Substring(0, Math.Min(300, l.Length)));
                }
                foreach (string l in scale.Log()) m_log.WriteLine("log " + (l.Length > 200 ? l.Substring(0, 200) : l));
            }
        }
    }
}
