/*
 * Builds master data packets with LibCl5k and parses hand-made replies, checking packets byte for
 * byte and the parsed fields. Send copies onto the network Client the work state that a caller
 * sets before each job, then calls GenerateSendData. Recv passes a reply to InterpreteRecvData
 * through the same conn, so a reply that arrives in chunks is joined on the link between calls.
 * The link is never opened; it serves only as the holder of model and work state. Length fields in
 * these frames are hex byte counts of the body after the colon, not counting the final BCC: in
 * "L00B:D=06.DRINKSX" the body "D=06.DRINKS" has 11 bytes.
 */
using System.Linq;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Xunit;
using Zaldetor;
using Zaldetor.Ethernet;
using Zaldetor.Interpreter;

namespace Tests
{
    /// <summary>
    /// PLU, department, group and tax through LibCl5k as Scales drives it. Every packet and reply below is worked out by
    /// hand from Cl5k.Plu / Depart / Group / Tax (PLU fields: the shipped DalvaLix.ini at user level 2, a 5200 on 1.89.1,
    /// data version 1.8, nation 3); the last character of each frame is the BCC, the XOR of the bytes after the header.
    /// </summary>
    public class Cl5kMasterDataTests
    {
        /// <summary>
        /// Code page passed on every call; the version tests pass 0 instead.
        /// </summary>
        const int CodePage = 1252;
        /// <summary>
        /// Model 5200 with the version string that GetScaleOfModel stores on the model, port 1,
        /// timeout 1000 and one retry; all facts share one link, which Send resets for each job.
        /// </summary>
        IConnect conn = new Client(5200, "1.89.1,1.8,3", 0, "127.0.0.1", 1, 1000, 1, (PROTOCOL_TYPE)5200, "");
        readonly LibCl5k lib = new LibCl5k(LibConfig.Instance);

        /// <summary>What Scales.SendDataToScale sets on the link before it asks LibCl5k for the bytes.</summary>
        byte[] Send(int workType, IData item)
        {
            // The work state lives on the link, not on LibCl5k, so it must be set before
            // GenerateSendData reads it.
            var scale = (ScaleDevice)conn;
            var data = new SendData { WorkType = workType };
            data.arrData.Add(item);
            scale.WorkType = workType;
            scale.WorkData = item.GetCode();
            scale.BackupSendData = data;
            scale.TempData = data;
            // Counters and receive sizes are reset so that a job does not continue from where the
            // previous fact's job stopped.
            scale.TotalSendCount = scale.SendStep = 0;
            scale.m_nRecvCurSize = scale.m_nRecvExpectSize = 0;
            int result = 0;
            byte[] bytes = lib.GenerateSendData(CodePage, conn, item, ref result);
            // Every packet in these tests must be built with result 1.
            Assert.Equal(1, result);
            return bytes;
        }

        IData Recv(string reply, out int result, out int state)
        {
            result = state = 0;
            // reply.Length is also the byte count, because B turns each character into exactly one
            // byte.
            return lib.InterpreteRecvData(CodePage, B(reply), reply.Length, ref conn, ref result, ref state);
        }

        static byte[] B(string s) { return s.Select(c => (byte)c).ToArray(); }

        [Fact]
        public void PluDownloadSendsEverySchemaFieldAndReadsTheAcknowledgement()
        {
            var plu = new Plu { nDepart = 1, nPLU = 17, nPLUType = 1, nUnitPrice = 1234, strName1 = "APPLE" };
            Assert.Equal(B("W02A00011,01L0313:"
                + "F=01.57,2:\u0001\0F=02.4C,4:\u0011\0\0\0F=04.4D,1:\u0001F=05.42,1:\0F=06.4C,4:\u00D2\u0004\0\0"
                + "F=08.42,1:\0F=09.57,2:\0\0F=0B.4C,4:\0\0\0\0F=0C.42,1:\0F=0D.4C,4:\0\0\0\0F=0E.57,2:\0\0"
                + "F=0F.42,1:\0F=10.4C,4:\0\0\0\0F=11.42,1:\0F=12.57,2:\0\0F=13.42,1:\0F=14.57,2:\0\0"
                + "F=16.57,2:\0\0F=17.57,2:\0\0F=18.57,4:\0\0\0\0F=19.57,2:\0\0F=1A.42,1:\0F=23.57,2:\0\0"
                + "F=24.42,1:\0F=32.57,2:\0\0F=37.57,2:\0\0F=3C.42,1:\0F=3D.57,2:\0\0F=3E.57,2:\0\0F=40.57,2:\0\0"
                + "F=41.4C,4:\0\0\0\0F=42.4C,4:\0\0\0\0F=44.4C,4:\0\0\0\0F=45.4C,4:\0\0\0\0F=46.57,2:\0\0"
                + "F=47.57,2:\0\0F=50.57,2:\0\0F=51.57,2:\0\0F=55.57,2:\0\0F=56.57,2:\0\0F=5A.42,1:\0"
                + "F=5B.42,4:\0\0\0\0F=64.4C,4:\0\0\0\0F=4C.42,1:\0F=4D.42,1:\0F=4E.42,1:\0F=4F.42,1:\0"
                + "F=27.42,1:\0F=28.42,1:\0F=29.42,1:\0F=2A.42,1:\0F=2B.42,1:\0F=2C.42,1:\0F=2D.42,1:\0"
                + "F=2E.42,1:\0F=33.42,1:\0F=0A.53,5:APPLEF=1E.53,0:F=1F.53,0:F=5C.53,0:F=5D.53,0:F=5E.53,0:"
                + "F=5F.53,0:F=60.53,0:F=31.53,0:F=63.53,0:F=65.53,0:"
                + "\u00FB"), Send(1000, plu));

            // An "O" reply acknowledges the PLU: result and state are both 1.
            Recv("C02A00011,01:O0001\n", out int result, out int state);
            Assert.Equal(new[] { 1, 1 }, new[] { result, state });

            // Sent again, answered with ":E" + 2 hex: the reply is complete (result 1) and the state is the scale's
            // code, 0x99 (memory full) as -89.
            Send(1000, plu);
            Recv("C02A00011,01:E99\n", out result, out state);
            Assert.Equal(new[] { 1, -89 }, new[] { result, state });
        }

        [Fact]
        public void PluUploadOneAsksForThePluAndParsesItsFields()
        {
            // Work type 2001 builds an R request for one PLU, named by department and PLU number.
            Assert.Equal(B("R13F01000011,00\n"), Send(2001, new Plu { nDepart = 1, nPLU = 17 }));

            // "N=0004" is followed by exactly four F fields (01, 04, 06, 0A), and the reply gives
            // field lengths with two digits ("02") where the download used one ("2").
            var plu = (Plu)Recv("W02A00011,01L003E:N=0004F=01.57,02:\u0001\0F=04.4D,01:\u0001"
                + "F=06.4C,04:\u00D2\u0004\0\0F=0A.53,05:APPLE\u009A", out int result, out int state);
            Assert.Equal(new[] { 1, 1 }, new[] { result, state });
            Assert.Equal(new object[] { (ushort)1, 17u, (byte)1, 1234u, "APPLE" },
                new object[] { plu.nDepart, plu.nPLU, plu.nPLUType, plu.nUnitPrice, plu.strName1 });
        }

        [Fact]
        public void DepartmentDownloadPacketAndUploadReply()
        {
            // Work type 1000 builds the W write packet; body "K=05.D=05.FRUIT" is 15 bytes, so the
            // length is L00F, and the final S is the BCC.
            Assert.Equal(B("W20F01,0003L00F:K=05.D=05.FRUITS"),
                Send(1000, new Depart { nNo = 3, nSpeedKey = 5, strName = "FRUIT" }));

            Assert.Equal(B("R21F01,0003\n"), Send(2000, new Depart { nNo = 3 }));
            // The reply lists D before K, the reverse of the download, and the number has three
            // digits, not four, yet all three fields are read.
            var depart = (Depart)Recv("W20F01,003L000F:D=05.FRUITK=05.S", out int result, out int state);
            Assert.Equal(new[] { 1, 1 }, new[] { result, state });
            Assert.Equal(new object[] { 3u, 5u, "FRUIT" }, new object[] { depart.nNo, depart.nSpeedKey, depart.strName });
        }

        [Fact]
        public void GroupDownloadDeletePacketsAndUploadReply()
        {
            Assert.Equal(B("W20F02,0002L00B:D=06.DRINKSX"), Send(1000, new Group { nNo = 2, strName = "DRINKS" }));
            // Work type 5000 deletes the one group named by its number, and 5001 with a default
            // Group deletes all groups.
            Assert.Equal(B("C41F21,020002\n"), Send(5000, new Group { nNo = 2 }));
            Assert.Equal(B("C41F20,002\n"), Send(5001, new Group()));

            Assert.Equal(B("R21F02,0002\n"), Send(2000, new Group { nNo = 2 }));
            var group = (Group)Recv("W20F02,002L000B:D=06.DRINKSX", out int result, out int state);
            Assert.Equal(new[] { 1, 1 }, new[] { result, state });
            Assert.Equal(new object[] { 2u, "DRINKS" }, new object[] { group.nNo, group.strName });
        }

        [Fact]
        public void TaxDownloadPacketAndUploadReplyInTwoChunks()
        {
            // Body "T=01.V=0A." is 10 bytes, hence L00A.
            Assert.Equal(B("W20F06,0005L00A:T=01.V=0A.r"), Send(1000, new Tax { nNo = 5, nType = 1, nValue = 10 }));

            Assert.Equal(B("R21F06,0005\n"), Send(2000, new Tax { nNo = 5 }));
            // The first 10 bytes do not yet hold the length digits (offset 11-14): result 8, wait for more.
            Recv("W20F06,005", out int result, out int state);
            Assert.Equal(8, result);
            // The second chunk completes the frame: body "T=01.V=00000A." is 14 bytes (L000E), and
            // the six hex digits 00000A give nValue 10.
            var tax = (Tax)Recv("L000E:T=01.V=00000A.r", out result, out state);
            Assert.Equal(new[] { 1, 1 }, new[] { result, state });
            Assert.Equal(new object[] { 5u, (ushort)1, 10u }, new object[] { tax.nNo, tax.nType, tax.nValue });
        }
    }
}
