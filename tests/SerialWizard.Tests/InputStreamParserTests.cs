/*
 * Feeds command strings to InputStreamParser and checks what comes back. A good command must give
 * its bytes and leave Results empty. A bad one must give null and exactly one result, whose first
 * hot spot marks the offending text.
 */
using SerialWizard.InputStream;
using Xunit;

namespace SerialWizard.Tests
{
    public class InputStreamParserTests
    {
        /// <summary>
        /// Cases in order: hex pairs. Quoted text is sent as ASCII, with ';', '&lt;' and '&gt;'
        /// taken literally. A lone final digit is padded, so C gives 0xC0. Bytes inside &lt;...&gt;
        /// are followed by one check byte over just those bytes: 01 and 02 give 03, and 02 and 04
        /// give 06, not a value that would include the 01 outside. Spaces, tabs and line breaks are
        /// ignored. A ';' outside quotes drops the rest, even the bad "4G". An empty &lt;&gt; gives
        /// 0x00.
        /// </summary>
        [Theory]
        [InlineData("4142", new byte[] { 0x41, 0x42 })]
        [InlineData("\"A;<B>\"0D", new byte[] { 0x41, 0x3B, 0x3C, 0x42, 0x3E, 0x0D })]
        [InlineData("ABC", new byte[] { 0xAB, 0xC0 })]
        [InlineData("\"AB\"<0102>", new byte[] { 0x41, 0x42, 0x01, 0x02, 0x03 })]
        [InlineData("01 <02 04>", new byte[] { 0x01, 0x02, 0x04, 0x06 })]
        [InlineData("01\r\n<02\t04>", new byte[] { 0x01, 0x02, 0x04, 0x06 })]
        [InlineData("41 ; 4G \"<", new byte[] { 0x41 })]
        [InlineData("<>", new byte[] { 0x00 })]
        public void ParsesHexAsciiAndLrc(string command, byte[] expected)
        {
            InputStreamParser parser = new InputStreamParser();
            Assert.Equal(expected, parser.Parse(command));
            Assert.Empty(parser.Results);
        }

        /// <summary>
        /// The hot spots mark the bad pair "4G" at offset 3, the first '&lt;' rather than the
        /// second, the stray '&gt;', and, for unclosed delimiters, the opening symbol at offset 0.
        /// </summary>
        [Theory]
        [InlineData("41 4G", "Invalid hexadecimal value.", 3, 2)]
        [InlineData("<01<02>", "Second open LRC delimiter '<'.", 0, 1)]
        [InlineData("01>", "Missing open LRC delimiter", 2, 1)]
        [InlineData("\"AB", "Missing close symbols for the folowing delimiters:\r\nEndString", 0, 1)]
        [InlineData("<01", "Missing close symbols for the folowing delimiters:\r\nEndLRC", 0, 1)]
        public void ReportsErrorsWithHotSpotsAndSendsNothing(string command, string message, int start, int length)
        {
            InputStreamParser parser = new InputStreamParser();
            Assert.Null(parser.Parse(command));
            InputStreamParser.ParserResult result = Assert.Single(parser.Results);
            Assert.StartsWith(message, result.Description);
            Assert.Equal(start, result.HotSpots[0].Start);
            Assert.Equal(length, result.HotSpots[0].Length);
        }
    }
}
