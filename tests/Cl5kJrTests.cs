using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Xunit;
using Zaldetor;
using Zaldetor.Ethernet;
using Zaldetor.Interpreter;

namespace Tests
{
    /// <summary>The 5010 binary frames through LibCl5kJr: cmd(2) id(4) ',' len(2) ':' body ':' sum CR.</summary>
    public class Cl5kJrTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "cl5kjr-" + Guid.NewGuid().ToString("N"));

        public Cl5kJrTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        static Client Link(int nWorkType, IData item) => IOLibSupport.Link(5010, "0.21.8,1.2,3", nWorkType, item);

        static byte[] Send(Client conn, IData item, ref int nResult)
        {
            return new LibCl5kJr(LibConfig.Instance).GenerateSendData(0, conn, item, ref nResult);
        }

        static IData Recv(Client conn, byte[] reply, ref int nResult, ref int nCommState)
        {
            IConnect c = conn;
            return new LibCl5kJr(LibConfig.Instance).InterpreteRecvData(0, reply, reply.Length, ref c, ref nResult, ref nCommState);
        }

        static void NextFrame(Client conn) => IOLibSupport.ClearReceive(conn);

        // Hex text, a count of zero bytes, bytes, or a list of these.
        static byte[] B(params object[] parts)
        {
            var b = new List<byte>();
            foreach (object p in parts)
            {
                if (p is int n) b.AddRange(new byte[n]);
                else if (p is byte[] a) b.AddRange(a);
                else if (p is object[] o) b.AddRange(B(o));
                else
                {
                    string h = ((string)p).Replace(" ", "");
                    for (int i = 0; i < h.Length; i += 2) b.Add(Convert.ToByte(h.Substring(i, 2), 16));
                }
            }
            return b.ToArray();
        }

        // PLU body (version 0.21.8: tax no, tare per case and a reserved byte where older scales have the special price):
        // depart 1, PLU 23, type 1, name1 "APPLE" (40), name2 (40), name3 (5), group 2, label1, label2, origin, unit,
        // fixed weight, item code, pieces, quantity symbol, price type, unit price 1500, tax 3, tare per case,
        // reserved, tare, tare no, barcode1 4, barcode2, produced, packed, packed time, sell date, sell time,
        // ingredient, traceability, nutrition fact, sale message 5: 147 bytes.
        static readonly object[] PluBody =
        {
            "0100 17000000 01", "4150504C45", 35, 40, 5, "0200", 6, "00", 8, "0000 00 00", "DC050000", "03 0000 00",
            4, "00", "0400", 6, "00", 4, "00", 6, "05",
        };

        static Plu Apple()
        {
            return new Plu
            {
                nDepart = 1, nPLU = 23, nPLUType = 1, strName1 = "APPLE", nGroup = 2, nUnitPrice = 1500, nTaxNo = 3,
                nBarcode1 = 4, nSaleMSG = 5, strDirectIngredient = "",
            };
        }

        [Fact]
        public void PluDownloadIsAWLFrameOf147AndTheGLReplyGivesThePluBack()
        {
            var plu = Apple();
            var conn = Link(1000, plu);
            int nResult = 0, nCommState = 0;

            byte[] packet = Send(conn, plu, ref nResult);
            Assert.Equal(B("574C 00000000 2C 9300 3A", PluBody, "3A AD 0D"), packet);
            Assert.Equal(1, nResult);

            // 'G','L', number 1000023 (department 1 * 1000000 + PLU 23).
            var got = (Plu)Recv(conn, B("474C 00000000 2C 0400 3A 57420F00 3A 4C 0D"), ref nResult, ref nCommState);
            Assert.Equal((1, 1), (nResult, nCommState));
            Assert.Equal(((ushort)1, 23u), (got.nDepart, got.nPLU));
        }

        [Fact]
        public void PluUploadOneAsksR13FAndTheWLReplyOf151ParsesIntoAPlu()
        {
            var plu = new Plu { nDepart = 1, nPLU = 23 };
            var conn = Link(2001, plu);
            int nResult = 0, nCommState = 0;

            // The 5010 asks for one PLU with the text request of the 3000-7200 family and answers in binary.
            Assert.Equal("R13F01000017,00\n", System.Text.Encoding.ASCII.GetString(Send(conn, plu, ref nResult)));
            Assert.Equal(1, nResult);

            // Two chunks: the first 10 bytes leave the reply open (8).
            byte[] reply = B("574C 00000000 2C 9700 3A 01000000", PluBody, "3A B2 0D");
            Assert.Null(Recv(conn, reply.Take(10).ToArray(), ref nResult, ref nCommState));
            Assert.Equal(8, nResult);
            var got = (Plu)Recv(conn, reply.Skip(10).ToArray(), ref nResult, ref nCommState);
            Assert.Equal((1, 1), (nResult, nCommState));
            Assert.Equal((1u, (ushort)1, 23u, "APPLE", (ushort)2, 1500u), (got.nNo, got.nDepart, got.nPLU, got.strName1, got.nGroup, got.nUnitPrice));
            Assert.Equal(((ushort)3, (ushort)4, (ushort)5), (got.nTaxNo, got.nBarcode1, got.nSaleMSG));
        }

        [Fact]
        public void PluDeleteOneSendsDepartAndNumberAndABadSumInTheReplyGivesMinus254()
        {
            var plu = new Plu { nDepart = 1, nPLU = 23 };
            var conn = Link(5000, plu);
            int nResult = 0, nCommState = 0;

            Assert.Equal(B("574C 00000000 2C 0600 3A 0100 17000000 3A BE 0D"), Send(conn, plu, ref nResult));
            Assert.Equal(1, nResult);

            var got = (Plu)Recv(conn, B("474C 00000000 2C 0400 3A 57420F00 3A 4C 0D"), ref nResult, ref nCommState);
            Assert.Equal((1, 1), (nResult, nCommState));
            Assert.Equal(((ushort)1, 23u), (got.nDepart, got.nPLU));

            NextFrame(conn);
            Recv(conn, B("474C 00000000 2C 0400 3A 57420F00 3A 4D 0D"), ref nResult, ref nCommState);
            Assert.Equal((1, -254), (nResult, nCommState));
        }

        [Fact]
        public void GroupUploadAllAsksNumber1AndTheWQReplyGivesItsNameAndAsksForTheNext()
        {
            var group = new Group();
            var conn = Link(2002, group);
            int nResult = 0, nCommState = 0;

            // Upload all numbers the request CountOnMultiSend + 1.
            Assert.Equal(B("5251 00000000 2C 0400 3A 01000000 3A A5 0D"), Send(conn, group, ref nResult));
            Assert.Equal(1, nResult);

            // Number 2, name "MEAT" in 32 bytes.
            var got = (Group)Recv(conn, B("5751 00000000 2C 2400 3A 02000000 4D454154", 28, "3A ED 0D"), ref nResult, ref nCommState);
            Assert.Equal((1, -101), (nResult, nCommState));
            Assert.Equal((2u, "MEAT"), (got.nNo, got.strName));
        }

        [Fact]
        public void ReportClearSendsWU100000000AndTheGUReplyGivesTheCountWithStateOk()
        {
            var clear = new Report_delete();
            var conn = Link(5000, clear);
            int nResult = 0, nCommState = 0;

            Assert.Equal(B("5755 00000000 2C 0400 3A 00E1F505 3A 7F 0D"), Send(conn, clear, ref nResult));
            Assert.Equal(1, nResult);

            var got = (Report_delete)Recv(conn, B("4755 00000000 2C 0800 3A 00E1F505 01000000 3A 84 0D"), ref nResult, ref nCommState);
            Assert.Equal((1, 1), (nResult, nCommState));
            Assert.Equal(1, got.nNo);
        }

        [Fact]
        public void VersionQueryIsRVAndTheWVReplyGivesModel5010Version21()
        {
            var vi = new VersionInfo { nNo = 1 };
            vi.SetSubData(5010);
            var conn = Link(2000, vi);
            int nResult = 0, nCommState = 0;

            Assert.Equal(B("5256 00000000 2C 0000 3A 3A A0 0D"), Send(conn, vi, ref nResult));
            Assert.Equal(1, nResult);

            // class 1, model 5010, type 2, id 7, main 21, sub 8, data 102, name "CL", nation "EU".
            var got = (VersionInfo)Recv(conn, B("5756 00000000 2C 1000 3A 01 9213 02 0700 1500 0800 6600 434C 4555 3A 0B 0D"), ref nResult, ref nCommState);
            Assert.Equal((1, 1), (nResult, nCommState));
            Assert.Equal((5010u, 7u, 21u, 8u, 102u, "CL", 3u), (got.nScaleModel, got.nScaleId, got.nMainVer, got.nSubVer, got.nDataVer, got.strName, got.nNation));
        }

        // Label file: 128-byte header (form 7, 320 x 240 dots, name "FORM", form size 300), then 257 bytes.
        static readonly byte[] LabelHeader = B(26, "0700 4001 F000", "464F524D", 12, "2C010000", 76);
        static readonly string Block1 = string.Concat(Enumerable.Repeat("AA", 256));

        // The frames of that label, the same whether the PC writes them (download) or the scale answers with them
        // (upload): the header, a full 256-byte block and the last, shorter block.
        static readonly byte[][] LabelFrames =
        {
            B("5746 00000000 2C 8400 3A 07000000", LabelHeader, "3A C4 0D"),
            B("5746 01000000 2C 0401 3A 07000000", Block1, "3A AD 0D"),
            B("5746 02000000 2C 0500 3A 07000000 01 3A AF 0D"),
        };

        [Fact]
        public void StoreDataDownloadSendsTheHeaderThenBlocksOf256AndEndsAfterTheShortOne()
        {
            string path = Path.Combine(dir, "form7.lbl");
            File.WriteAllBytes(path, LabelHeader.Concat(B(Block1, "01")).ToArray());
            var label = new Label_info { strName = path };
            var conn = Link(1000, label);
            int nResult = 0, nCommState = 0;
            byte[][] acks =
            {
                B("4746 00000000 2C 0400 3A 07000000 3A AB 0D"),
                B("4746 01000000 2C 0400 3A 07000000 3A AC 0D"),
                B("4746 02000000 2C 0400 3A 07000000 3A AD 0D"),
            };

            for (int i = 0; i < 3; i++)
            {
                NextFrame(conn);
                Assert.Equal(LabelFrames[i], Send(conn, label, ref nResult));
                Assert.Equal(1, nResult);
                Recv(conn, acks[i], ref nResult, ref nCommState);
                // 6 and SEND: Scales sends the next frame (SendRemainData); 1 and 1 at the end.
                Assert.Equal(i < 2 ? (6, 6) : (1, 1), (nResult, nCommState));
            }

            // A bad sum, or the scale's error reply (length 5, code 0x99 at 14), gives the failure state.
            NextFrame(conn);
            Recv(conn, B("4746 02000000 2C 0400 3A 07000000 3A AE 0D"), ref nResult, ref nCommState);
            Assert.Equal((1, -254), (nResult, nCommState));
            NextFrame(conn);
            Recv(conn, B("4E46 00000000 2C 0500 3A 07000000 99 3A 45 0D"), ref nResult, ref nCommState);
            Assert.Equal((1, -89), (nResult, nCommState));
        }

        [Fact]
        public void StoreDataUploadAsksForTheHeaderAndEachBlockAndWritesTheLabelFile()
        {
            string path = Path.Combine(dir, "up7.lbl");
            var label = new Label_info { nNo = 7, strName = path };
            var conn = Link(2000, label);
            int nResult = 0, nCommState = 0;
            byte[][] requests =
            {
                B("5246 00000000 2C 0400 3A 07000000 3A AB 0D"),
                B("5246 01000000 2C 0400 3A 07000000 3A AC 0D"),
                B("5246 02000000 2C 0400 3A 07000000 3A AD 0D"),
            };

            Label_info got = null;
            for (int i = 0; i < 3; i++)
            {
                NextFrame(conn);
                Assert.Equal(requests[i], Send(conn, label, ref nResult));
                Assert.Equal(1, nResult);
                got = (Label_info)Recv(conn, LabelFrames[i], ref nResult, ref nCommState);
                Assert.Equal(i < 2 ? (6, 6) : (1, 1), (nResult, nCommState));
            }

            Assert.Equal(((short)7, (short)320, (short)240, "FORM", 300), (got.nFormNumber, got.nLabelWidth, got.nLabelHeight, got.strFormName, got.nFormSize));
            Assert.Equal(LabelHeader.Concat(B(Block1, "01")).ToArray(), File.ReadAllBytes(path));
        }
    }
}
