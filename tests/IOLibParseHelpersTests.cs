/*
 * Pins how VERSION, CHECKSUM and STATE read the values the interpreters pass to them.
 */
using System.Text;
using Xunit;
using Zaldetor;

namespace Tests
{
    public class IOLibParseHelpersTests
    {
        [Fact]
        public void VersionChecksumAndStateReadAsTheInterpretersUseThem()
        {
            const string version = "1.89.1,1.8,3";
            Assert.True(VERSION.IsCorrectVersion(version, 5200));
            // From 1.89.1,1.8,3: the main part 1.89 reads as 189, the trailing 1 as the sub
            // version, 1.8 as 108, and the last field, 3, as the nation.
            Assert.Equal(189, (int)VERSION.GetIntMainVer(version));
            Assert.Equal(1, VERSION.GetIntSubVer(version));
            Assert.Equal(108, (int)VERSION.GetIntDataVer(version));
            Assert.Equal("3", (string)VERSION.GetNation(version));

            byte[] frame = Encoding.ASCII.GetBytes("W20F07,");
            // GetBcc is the XOR of the bytes, 56 here, and GetBccSum is the sum cut to a byte: 402
            // wraps to 146.
            Assert.Equal((byte)('W' ^ '2' ^ '0' ^ 'F' ^ '0' ^ '7' ^ ','), CHECKSUM.GetBcc(frame, 0, frame.Length));
            Assert.Equal(unchecked((byte)('W' + '2' + '0' + 'F' + '0' + '7' + ',')), CHECKSUM.GetBccSum(frame, 0, frame.Length));

            Assert.Equal("SOCKET CAN NOT OPEN", STATE.StateText[STATE.LIB_ERR_SOCKET_CANT_OPEN]);
        }
    }
}
