/*
 * Covers the version query, the reboot command, and frames that the scale pushes to this side. The
 * client part builds each request with LibCl5k.GenerateSendData and feeds replies in one or two
 * chunks to InterpreteRecvData. The server part has LibCl5kServer parse a sale frame assembled
 * here, then checks the check-in reply it generates and that it refuses a frame with a bad BCC.
 * Frames are built with ASCII text headers and a BCC that XORs the bytes after the colon.
 */
using System.Linq;
using System.Net;
using System.Text;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Xunit;
using Zaldetor;
using Zaldetor.Ethernet;
using Zaldetor.Interpreter;

namespace Tests
{
    /// <summary>Version query, reboot and the pushed sale transaction of the 3000-7200 family.</summary>
    public class Cl5kVersionServerTests
    {
        static readonly Encoding Ascii = Encoding.ASCII;

        /// <summary>
        /// Each fact builds its own Client, so no partial reply or work state is shared between
        /// facts.
        /// </summary>
        static Client Link(int nWorkType, IData item) => IOLibSupport.Link(5200, "1.89.1,1.8,3", nWorkType, item);

        static IData Recv(Client conn, string chunk, ref int nResult, ref int nCommState)
        {
            IConnect c = conn;
            byte[] b = Ascii.GetBytes(chunk);
            // A new LibCl5k reads every chunk, yet the two-chunk reply is still joined, so the
            // partial reply must be kept on conn, not on the interpreter.
            return new LibCl5k(LibConfig.Instance).InterpreteRecvData(0, b, b.Length, ref c, ref nResult, ref nCommState);
        }

        /// <summary>
        /// The BCC: every byte XORed together, starting from 0.
        /// </summary>
        static byte Xor(byte[] b) => b.Aggregate((byte)0, (x, y) => (byte)(x ^ y));

        [Fact]
        public void VersionQueryIsR88AAndTheReplyInTwoChunksGivesModel5200Version189()
        {
            var vi = new VersionInfo { nNo = 1 };
            vi.SetSubData(5200);   // ScaleConfig.SendVersionDataToScale for "CL5200"
            var conn = Link(2000, vi);
            int nResult = 0, nCommState = 0;

            Assert.Equal("R88A\n", Ascii.GetString(new LibCl5k(LibConfig.Instance).GenerateSendData(0, conn, vi, ref nResult)));
            Assert.Equal(1, nResult);

            // 'L' + "0026" gives 38 bytes, so the first 14 bytes leave the reply open (8).
            Assert.Null(Recv(conn, "W8L0026:V=3138", ref nResult, ref nCommState));
            Assert.Equal(8, nResult);
            var got = (VersionInfo)Recv(conn, "39.S=31.W=3138.C=3.M=C4.", ref nResult, ref nCommState);
            Assert.Equal((1, 1), (nResult, nCommState));
            // "1.89.1,1.8,3": main 189 from the ASCII codes 31 38 39, sub 1, data 18, nation 3.
            Assert.Equal((5200u, 189u, 1u, 18u, 3u), (got.nScaleModel, got.nMainVer, got.nSubVer, got.nDataVer, got.nNation));
        }

        [Fact]
        public void RebootSendsW89AAndAnOkReplyGivesCommState12()
        {
            var rb = new Reboot_scale { nNo = 1 };
            rb.SetSubData(5200);
            var conn = Link(1000, rb);   // ScaleConfig.ResetScale: TypeProtocol._RESET
            int nResult = 0, nCommState = 0;

            Assert.Equal("W89A0001,09L0001:..", Ascii.GetString(new LibCl5k(LibConfig.Instance).GenerateSendData(0, conn, rb, ref nResult)));
            Assert.Equal(1, nResult);

            Assert.IsType<Reboot_scale>(Recv(conn, "C89A0001:O0001.", ref nResult, ref nCommState));
            Assert.Equal((1, 12), (nResult, nCommState));
        }

        // A V1 sale ('i', command 00, F070, sub 03): text header, then the 56-byte record, little-endian.
        static byte[] SaleFrameV1()
        {
            // This text header is 53 bytes; with the 56-byte record that makes 109 bytes, which is
            // 0x6D, the length written as L06D below.
            byte[] head = Ascii.GetBytes("^=05.*=02.$=1.&=C0A80164.@=1F40.?=3.C=00.#=01.T=0007.");
            // Bytes not set below stay 0, which is where the zero void status checked later comes
            // from.
            byte[] rec = new byte[56];
            rec[0] = 1;                          // transaction type
            rec[1] = 5;                          // scale id
            rec[3] = 0x12;                       // status: return (2) and label (0x10)
            rec[5] = 2;                          // department
            // Little-endian: 0x39, 0x30 is 0x3039, which is 12345.
            rec[6] = 0x39; rec[7] = 0x30;        // PLU 12345
            rec[16] = 0xE8; rec[17] = 0x03;      // weight 1000
            rec[24] = 0xC4; rec[25] = 0x09;      // unit price 2500
            rec[28] = 0x0F; rec[29] = 0x27;      // total 9999
            rec[48] = 0x2A;                      // ticket 42
            byte[] data = head.Concat(rec).ToArray();
            // The BCC covers only the header text and the record, not the "i00F070,03L06D:"
            // prefix.
            return Ascii.GetBytes("i00F070,03L06D:").Concat(data).Concat(new[] { Xor(data) }).ToArray();
        }

        [Fact]
        public void SaleFrameParsesIntoItsV1RecordAndTheCheckInReplyEchoesItsHeader()
        {
            var server = new LibCl5kServer();
            IData data = server.InterpreteRecvData(SaleFrameV1(), out int nReturn);

            Assert.Equal(1, nReturn);
            var t = Assert.IsType<TransactionRecordV01>(data);
            // Sub data 3 comes from ",03" in the frame's prefix.
            Assert.Equal(3, t.GetSubData());
            // Each value comes from one header field: ^=05 scale 5, *=02 department 2, $=1 lock,
            // @=1F40 port 0x1F40, ?=3 service type, T=0007 tail 7.
            Assert.Equal((5, 2, 1, 0x1F40, 3, 7), (t.ScaleID, t.DepartmentID, t.ScaleLock, t.Port, t.ServiceType, t.TailNumber));
            Assert.Equal((12345u, 1000u, 2500u, 9999u, 42u), (t.nPLU, t.nWeight, t.nUnitPrice, t.nVolume, t.nTicketNumber));
            // Status 0x12 sets the return bit (2) and the label bit (0x10); the void flag stays 0.
            Assert.Equal((1, 1, 0), (t.nStatusReturn, t.nStatusLabel, t.nStatusVoid));

            // The reply carries this PC's own address (first address of its host name) as 8 hex digits.
            string ip = string.Concat(Dns.Resolve(Dns.GetHostName()).AddressList[0].GetAddressBytes().Select(b => b.ToString("X2")));
            byte[] body = Ascii.GetBytes("^=05.*=02.$=1.&=" + ip + ".@=1F40.?=3.C=00.#=01.T=0007.");
            // The reply has sub 02, and its body is 53 bytes (L035), the same length as the
            // request header, because the address is again 8 hex digits.
            byte[] expected = Ascii.GetBytes("i00F070,02L035:").Concat(body).Concat(new[] { Xor(body) }).ToArray();
            Assert.Equal(expected, server.GenerateSendData(ref data, out nReturn));
            Assert.Equal(1, nReturn);
        }

        [Fact]
        public void SaleFrameWithAWrongBccIsRefused()
        {
            byte[] frame = SaleFrameV1();
            // Flipping all eight bits of the last byte makes sure the BCC no longer matches.
            frame[frame.Length - 1] ^= 0xFF;
            Assert.Null(new LibCl5kServer().InterpreteRecvData(frame, out int nReturn));
            // A refused frame gives null and a return of 0.
            Assert.Equal(0, nReturn);
        }
    }
}
