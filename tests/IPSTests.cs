/*
 * Converts a three-record IPS patch with IPSConverter and reads the ZPC result back with
 * ZPCParser, then checks IPSParser's messages for two broken files.
 */
using System;
using System.IO;
using Xunit;
using ZappRToolkit.Data;

namespace ZappRToolkit.Tests
{
    public class IPSTests : TestFiles
    {
        [Fact]
        public void IpsConvertsToZpcThatReadsBackAsTheSameCommands()
        {
            // A one-byte record at $001234, a three-byte record at $000010, an RLE record of 512 x $FF at $000020.
            File.WriteAllBytes(PathOf("hack.ips"), Cat(Ascii("PATCH"), Hex("001234 0001 EA  000010 0003 010203  000020 0000 0200 FF"), Ascii("EOF")));
            IPSConverter converter = new IPSConverter();
            converter.Filename = PathOf("hack.ips");
            converter.Title = "My Hack";
            converter.Version = "1.0";
            converter.Author = "Me";
            // Another reader holds the file, which refuses writers as a read-only file does.
            using (File.OpenRead(PathOf("hack.ips")))
            {
                // Start has to finish while that reader holds the file, so it passes only if
                // IPSParser opens the file for reading alone.
                converter.Start();
            }
            File.WriteAllBytes(PathOf("hack.zpc"), converter.result);
            ZPCParser parser = new ZPCParser();
            parser.Filename = PathOf("hack.zpc");
            parser.Start();

            // Title, version and author follow IPSConverter's write order; $EA at $1234 becomes a
            // Poke, the three-byte record a Blob at 16, and the RLE record a Fill of 512 bytes of
            // 255.
            Assert.Equal(new[]
            {
                "Title Content=My Hack", "PatchVersion Content=1.0", "Author Content=Me", "Poke Value=234 Offset=4660",
                "Blob Offset=16 Data=01-02-03", "Fill Value=255 Offset=32 Length=512"
            }, Describe(parser.List));
        }

        [Theory]
        [InlineData("PATCX", "Not a valid IPS-file")]
        [InlineData("PATCHEOF!", "Possible IPS-truncate-instruction found, not supported!")]
        public void IpsParserRejectsBadFiles(string content, string message)
        {
            // "PATCHEOF!" has one byte after the EOF marker.
            File.WriteAllText(PathOf("bad.ips"), content);
            IPSParser parser = new IPSParser();
            parser.Filename = PathOf("bad.ips");

            // Assert.Throws matches the exact type, so an exception of a derived type fails the
            // test.
            Assert.Equal(message, Assert.Throws<Exception>(() => parser.Start()).Message);
        }
    }
}
