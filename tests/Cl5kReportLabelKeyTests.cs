using System;
using System.IO;
using System.Linq;
using System.Text;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Xunit;
using Zaldetor;
using Zaldetor.Ethernet;
using Zaldetor.Interpreter;

namespace Tests
{
    /// <summary>A report, a label form and the classic key table of the 3000-7200 family, through LibCl5k as Scales calls it.</summary>
    public class Cl5kReportLabelKeyTests : IDisposable
    {
        static readonly Encoding Ascii = Encoding.ASCII;
        readonly string labelFile = Path.Combine(Path.GetTempPath(), "cl5k-label-" + Guid.NewGuid().ToString("N") + ".lbl");

        public void Dispose() { File.Delete(labelFile); }

        static Client Link(int nWorkType, IData item) => IOLibSupport.Link(5200, "1.89.1,1.8,3", nWorkType, item);

        static byte[] Send(Client conn, IData item, ref int nResult)
        {
            return new LibCl5k(LibConfig.Instance).GenerateSendData(0, conn, item, ref nResult);
        }

        static IData Recv(Client conn, byte[] b, ref int nResult, ref int nCommState)
        {
            IConnect c = conn;
            return new LibCl5k(LibConfig.Instance).InterpreteRecvData(0, b, b.Length, ref c, ref nResult, ref nCommState);
        }

        static void NextStep(Client conn) => IOLibSupport.ClearReceive(conn);

        static byte[] Cat(params object[] parts)
        {
            return parts.SelectMany(p => p is string s ? Ascii.GetBytes(s) : p is byte b ? new[] { b } : (byte[])p).ToArray();
        }

        [Fact]
        public void TaxReportRequestIsR43FAndTheReplyGivesRateAmountAndResetTime()
        {
            var tax = new Report_tax { nNo = 3, nPeriodType = 1 };
            var conn = Link(2000, tax);
            int nResult = 0, nCommState = 0;

            // period 01, tax code 08, number 0003
            Assert.Equal("R43F0108,0003\n", Ascii.GetString(Send(conn, tax, ref nResult)));
            Assert.Equal(1, nResult);

            // Length "001F" at bytes 16-19 announces 31 bytes after the ':' at 20, then their BCC 0x4F: 21 + 31 + 1 = 53 bytes.
            // Y02= tax kind 2, type 1, rate 0x10A, amount 0x1F4; y= reset date 24-12-31; h= reset time 10:30:00.
            byte[] reply = Cat("W43F0108,000003L001F:", "Y02=110A,1F4.y=180C1F.h=0A1E00.", (byte)0x4F);
            Assert.Equal(53, reply.Length);
            var got = (Report_tax)Recv(conn, reply, ref nResult, ref nCommState);
            Assert.Equal((1, 1), (nResult, nCommState));
            Assert.Equal((1, 3, 3), ((int)got.nPeriodType, got.nNo, (int)got.nScaleID));
            Assert.Equal((1, 0x10A, 0x1F4), ((int)got.arrTaxType[1], got.arrTaxRate[1], got.arrTaxPrice[1]));
            Assert.Equal(new byte[] { 0x18, 0x0C, 0x1F }, got.arrResetDate);
            Assert.Equal(new byte[] { 0x0A, 0x1E, 0x00 }, got.arrResetTime);
            Assert.Equal(3, conn.LastUploadNo);
        }

        [Fact]
        public void ReportDeleteIsC00F43AndTheOkAcknowledgementGivesCommState1()
        {
            var del = new Report_delete { nPeriodType = 1, nPart = 8 };
            var conn = Link(5000, del);
            int nResult = 0, nCommState = 0;

            Assert.Equal("C00F43,0108\n", Ascii.GetString(Send(conn, del, ref nResult)));
            Assert.Equal(1, nResult);

            var got = (Report_delete)Recv(conn, Ascii.GetBytes("C00F43:O0001."), ref nResult, ref nCommState);
            Assert.Equal((1, 1), (nResult, nCommState));
            Assert.Equal("C00F43:O0001.", got.strName);
        }

        [Fact]
        public void SmallLabelFormGoesAsHeaderDataAndPrintAndEachAcknowledgementAdvances()
        {
            // Label file: 128-byte header (form no. 7 at 26, width 320 at 28, height 200 at 30, name at 32,
            // form size 4 at 48, no bitmaps) followed by the 4-byte form.
            var file = new byte[128 + 4];
            file[26] = 7; file[28] = 0x40; file[29] = 0x01; file[30] = 0xC8;
            Ascii.GetBytes("FORM1").CopyTo(file, 32);
            file[48] = 4;
            Ascii.GetBytes("ABCD").CopyTo(file, 128);
            File.WriteAllBytes(labelFile, file);

            var label = new Label_info { strName = labelFile };
            var conn = Link(1000, label);
            int nResult = 0, nCommState = 0;

            // Header: 29 command bytes (0x01D), BCC over them = 0x4B.
            Assert.Equal(Cat("W06F0007,0101L01D:S=0004.W=0140.H=00C8.Z=FORM1.", (byte)0x4B), Send(conn, label, ref nResult));
            Assert.Equal(1, nResult);
            Recv(conn, Ascii.GetBytes("C06F0007:O0001."), ref nResult, ref nCommState);
            Assert.Equal((6, 6), (nResult, nCommState));

            // Data: "N=0001.D=0004:" (14) + 4 form bytes = 0x012, BCC over both = 0x1F.
            NextStep(conn);
            Assert.Equal(Cat("W06F0007,0102L012:N=0001.D=0004:ABCD", (byte)0x1F), Send(conn, label, ref nResult));
            Recv(conn, Ascii.GetBytes("C06F0007:O0001."), ref nResult, ref nCommState);
            Assert.Equal((6, 6), (nResult, nCommState));

            // No bitmaps: print the form.
            NextStep(conn);
            Assert.Equal("C042F05,00\n", Ascii.GetString(Send(conn, label, ref nResult)));
            Recv(conn, Ascii.GetBytes("C42F05:O0001."), ref nResult, ref nCommState);
            Assert.Equal((1, 1), (nResult, nCommState));
        }

        [Fact]
        public void LabelUploadReadsHeaderThenFormAndWritesTheLabelFile()
        {
            var label = new Label_info { nNo = 1, strName = labelFile };
            var conn = Link(2000, label);
            int nResult = 0, nCommState = 0;

            Assert.Equal("R57F01,0101\n", Ascii.GetString(Send(conn, label, ref nResult)));
            // Header block (0x3C bytes): form no. 7 at 36, width 320, height 200, name "FORM1" at 42, form size 4 at 58.
            var head = new byte[60];
            head[36] = 7; head[38] = 0x40; head[39] = 0x01; head[40] = 0xC8; head[58] = 4;
            Ascii.GetBytes("FORM1").CopyTo(head, 42);
            Recv(conn, Cat("W57F0001,0101L003C:", head, (byte)0xAD), ref nResult, ref nCommState);
            Assert.Equal((6, 6), (nResult, nCommState));

            NextStep(conn);
            Assert.Equal("R57F01,0201\n", Ascii.GetString(Send(conn, label, ref nResult)));
            var got = (Label_info)Recv(conn, Cat("W57F0001,0201L0012:N=0001.D=0004:ABCD", (byte)0x1F), ref nResult, ref nCommState);
            Assert.Equal((1, 1), (nResult, nCommState));
            Assert.Equal((7, 320, 200, "FORM1", 4), ((int)got.nFormNumber, (int)got.nLabelWidth, (int)got.nLabelHeight, got.strFormName, got.nFormSize));
            byte[] file = File.ReadAllBytes(labelFile);
            Assert.Equal((7, 4), (file[26], file[48]));            // where the download reads them back
            Assert.Equal("ABCD", Ascii.GetString(file, 128, 4));
        }

        // Function keys of a bench key table on the wire: 256 little-endian words, hard key 1 on page 1 = 0x0123,
        // on page 2 (128 + 1) = 0x0234, every other word 0xFFFF; the BCC of the 512 bytes is 0x23^0x01^0x34^0x02 = 0x14.
        static byte[] BenchFunctionWords()
        {
            byte[] w = Enumerable.Repeat((byte)0xFF, 512).ToArray();
            w[2] = 0x23; w[3] = 0x01;
            w[258] = 0x34; w[259] = 0x02;
            return w;
        }

        static GaltaVia.Data.Structure.Key BenchKeyTable()
        {
            var key = new GaltaVia.Data.Structure.Key { nNo = 1, m_blSendFunction = true };
            key.SetSubData(1);                          // KEY.KEY_TYPE.BENCH: 48 keys
            key.arrPLUCategory[0].blUseCategory = true;
            return key;
        }

        [Fact]
        public void KeyTableFunctionStepIsW04FWithTheMappedWordsAndTheOkEndsTheWork()
        {
            var key = BenchKeyTable();
            for (int i = 1; i < 48; i++)
            {
                key.arrFunctionPage[0].arrFunction[i] = 0x400;   // 0x400-0x4FF: no function, sent as 0xFFFF
                key.arrFunctionPage[1].arrFunction[i] = 0x400;
            }
            key.arrFunctionPage[0].arrFunction[0] = 0x0123;
            key.arrFunctionPage[1].arrFunction[0] = 0x0234;
            var conn = Link(1000, key);
            int nResult = 0, nCommState = 0;

            // 10 | bench << 8 = 0x010A, 512 data bytes (0x200), then the BCC.
            Assert.Equal(Cat("W04F010A,0000L200:", BenchFunctionWords(), (byte)0x14), Send(conn, key, ref nResult));
            Assert.Equal(1, nResult);

            Recv(conn, Ascii.GetBytes("C04F010A:O0001."), ref nResult, ref nCommState);
            Assert.Equal((1, 1), (nResult, nCommState));
        }

        [Fact]
        public void KeyTableUploadAsksR04F0BAndTheReplyFillsBothFunctionPages()
        {
            var key = BenchKeyTable();
            var conn = Link(2000, key);
            int nResult = 0, nCommState = 0;

            Assert.Equal("R04F0B,0000\n", Ascii.GetString(Send(conn, key, ref nResult)));
            Assert.Equal(1, nResult);

            // Operation 04, bench key type 01 and table 0B, 0x200 bytes from byte 19, then their BCC.
            var got = (GaltaVia.Data.Structure.Key)Recv(conn, Cat("W04F010B,0000L0200:", BenchFunctionWords(), (byte)0x14), ref nResult, ref nCommState);
            Assert.Equal((1, 1), (nResult, nCommState));
            Assert.Equal(1, got.GetSubData());
            Assert.Equal(((ushort)0x0123, (ushort)0x0234), (got.arrFunctionPage[0].arrFunction[0], got.arrFunctionPage[1].arrFunction[0]));
            Assert.Equal(((ushort)0xFFFF, (ushort)0xFFFF), (got.arrFunctionPage[0].arrFunction[47], got.arrFunctionPage[1].arrFunction[47]));
        }
    }
}
