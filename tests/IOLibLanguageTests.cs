/*
 * Checks Language's code-page conversions: code page name to number and back, Unicode to bytes and
 * back, and round trips for scripts that take an extra argument beside the code page.
 */
using GaltaVia;
using Xunit;

namespace Tests
{
    public class IOLibLanguageTests
    {
        [Fact]
        public void ConvertsTextInTheNamedCodePagesBothWays()
        {
            Assert.Equal(949, Language.GetISOCode("CP_KOR"));
            Assert.Equal("CP_KAZ", Language.GetISOName(16));
            // 0xC7 0xD1 is the standard code page 949 encoding of the single Hangul syllable.
            Assert.Equal(new byte[] { 0xC7, 0xD1 }, Language.GetBufferFromUniCode("한", 949));
            Assert.Equal("한", Language.GetUnicodStringOfBuffer(new byte[] { 0xC7, 0xD1 }, 949));
            // Mongolian letters ride on Cyrillic 1251 in place of letters Mongolian does not use.
            Assert.Equal(new byte[] { 0xAD, 0xAE, 0xC0 }, Language.GetBufferFromUniCode("ӨөА", 1251, 142));
            Assert.Equal("ӨөА", Language.GetUnicodStringOfBuffer(new byte[] { 0xAD, 0xAE, 0xC0 }, 1251, 142));
        }

        [Fact]
        public void RoundTripsThroughTheOwnTables()
        {
            // Round trips show only that the two directions agree; they do not pin the bytes.
            Assert.Equal("Tiếng Việt", Language.GetUnicodStringOfBuffer(Language.GetBufferFromUniCode("Tiếng Việt", 1258), 1258));
            Assert.Equal("Қазақ", Language.GetUnicodStringOfBuffer(Language.GetBufferFromUniCode("Қазақ", 1251, 109), 1251, 109));
            // The extra argument may be a named constant such as Language.TURKISH as well as a
            // plain number.
            Assert.Equal("Հայերեն", Language.GetUnicodStringOfBuffer(Language.GetBufferFromUniCode("Հայերեն", 1252, Language.TURKISH), 1252, Language.TURKISH));
        }
    }
}
