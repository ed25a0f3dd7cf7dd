/*
 * Checks that ZPRParser, reading a script, and ZPCParser, reading the compiled file, yield
 * matching command lists. It also checks that both keep arguments whole across keyword case and
 * spacing, and that each rejects bad headers and unknown instructions with set messages. Describe
 * turns each parser's List into one string per command so that whole lists compare at once.
 */
using System;
using System.IO;
using Xunit;

namespace ZappRToolkit.Tests
{
    public class ParserTests : TestFiles
    {
        /// <summary>
        /// The commands of AllInstructions, with the one that ZPRParser and ZPCParser read apart in the middle.
        /// </summary>
        string[] Commands(string middle)
        {
            // The script's COPY $10,$20,$30 and MOVE's last three arguments read back as Offset
            // 16, Length 32, DestOffset 48, so the second of them is the length; README comes back
            // as the text of notes.txt.
            return new[]
            {
                "Title Content=My Hack", "Author Content=Me", "PatchVersion Content=1.0", "Comment Content=short",
                "Comment Content=" + LongComment, "Outputname Content=game.bin", middle,
                "Poke Value=234 Offset=4660", "Poke Value=234 Offset=18", "Fill Value=0 Offset=16 Length=512",
                "Inject Value=1 Offset=2 Length=3", "Copy Offset=16 DestOffset=48 Length=32",
                "Move Fill=255 Offset=16 DestOffset=48 Length=32",
                "Logo Data=" + BitConverter.ToString(File.ReadAllBytes(PathOf("pic.png"))),
                "ReadMe Content=hello", "Blob Offset=32768 Data=01-02-03"
            };
        }

        [Fact]
        public void ZprParserReadsEachInstructionInOrder()
        {
            ZPRParser parser = new ZPRParser(WriteScript("hack.zpr", AllInstructions));
            parser.StartZPR();
            // The parse has closed the files it read, so the logo can be written again.
            File.WriteAllBytes(PathOf("pic.png"), File.ReadAllBytes(PathOf("pic.png")));

            // The script's lower-case "aabbccdd" reads back upper-case, and its NOP yields no
            // entry here.
            Assert.Equal(Commands("MatchCRC32 Value=AABBCCDD"), Describe(parser.List));
        }

        [Fact]
        public void ArgumentsStayWholeWhateverTheKeywordsCaseOrSpacing()
        {
            // Keywords in mixed case, texts with commas, a space after a comma, and file names
            // and texts that hold their instruction's keyword.
            File.Copy(PathOf("pic.png"), PathOf("logo.png"));
            File.Copy(PathOf("data.bin"), PathOf("blob.bin"));
            string script = WriteScript("mixed.zpr", "Title \"My Hack, part 2\"", "Comment \"a comment, with a comma\"",
                "Poke #$EA, $1234", "Move #$FF,$10,$20,$30", "Logo \"logo.png\"", "Blob \"blob.bin\", $8000");
            // Neither list holds a MATCH_CRC32 or NOP entry, the two instructions the parsers read
            // apart, so one expected array serves both.
            string[] expected =
            {
                "Title Content=My Hack, part 2", "Comment Content=a comment, with a comma", "Poke Value=234 Offset=4660",
                "Move Fill=255 Offset=16 DestOffset=48 Length=32",
                "Logo Data=" + BitConverter.ToString(File.ReadAllBytes(PathOf("logo.png"))), "Blob Offset=32768 Data=01-02-03"
            };
            ZPRParser zpr = new ZPRParser(script);
            zpr.StartZPR();
            // The compiled file goes through Program.Main, so ZPCParser reads what the
            // command-line compile wrote.
            Run(script, PathOf("mixed.zpc"));
            ZPCParser zpc = new ZPCParser();
            zpc.Filename = PathOf("mixed.zpc");
            zpc.Start();

            Assert.Equal(expected, Describe(zpr.List));
            Assert.Equal(expected, Describe(zpc.List));
        }

        [Fact]
        public void ZprParserRejectsBadHeaderAndUnknownInstruction()
        {
            // The header is checked case-sensitively, unlike instruction keywords, so lower-case
            // zpr1 fails.
            File.WriteAllText(PathOf("lower.zpr"), "zpr1\nNOP\n");

            Assert.Equal("Not a valid ZPR file.", Assert.Throws<Exception>(() => new ZPRParser(PathOf("lower.zpr")).StartZPR()).Message);
            // This message has no closing period, unlike the compiler's for the same row.
            Assert.Equal("Unknown instruction 'FOO'", Assert.Throws<Exception>(() => new ZPRParser(WriteScript("foo.zpr", "NOP", "FOO 1")).StartZPR()).Message);
        }

        [Fact]
        public void ZpcParserReadsBackWhatTheCompilerWrote()
        {
            Run(WriteScript("hack.zpr", AllInstructions), PathOf("hack.zpc"));
            ZPCParser parser = new ZPCParser();
            parser.Filename = PathOf("hack.zpc");
            // Another reader holds the file, which refuses writers as a read-only file does.
            using (File.OpenRead(PathOf("hack.zpc")))
            {
                parser.Start();
            }

            // ZPCParser yields Nop for the NOP record and no MatchCRC32, since that value sits in
            // the header.
            Assert.Equal(Commands("Nop"), Describe(parser.List));
        }

        /// <summary>
        /// Fifteen bytes, one short of the header; a changed fourth signature byte; version 2; and
        /// $55 right after the header, at index 16, reported as position 17.
        /// </summary>
        [Theory]
        [InlineData("5A5052430100000000000000000000", "File error")]
        [InlineData("5A505244010000000000000000000000", "Not a valid ZPC-file")]
        [InlineData("5A505243020000000000000000000000", "Error! ZPC-version 2 isn't supported.")]
        [InlineData("5A50524301000000000000000000000055FF", "Unknown instruction $55 at position 17")]
        public void ZpcParserRejectsBadFiles(string hex, string message)
        {
            File.WriteAllBytes(PathOf("bad.zpc"), Hex(hex));
            ZPCParser parser = new ZPCParser();
            parser.Filename = PathOf("bad.zpc");

            Assert.Equal(message, Assert.Throws<Exception>(() => parser.Start()).Message);
        }
    }
}
