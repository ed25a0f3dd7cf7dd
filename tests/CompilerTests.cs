/*
 * Runs Program.Main through Run and checks its log and the file written: a script of every
 * instruction compiled with and without -optimize, rows that must stop the compile and leave no
 * file, ParseInstruction's byte checks, and a missing source file.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace ZappRToolkit.Tests
{
    public class CompilerTests : TestFiles
    {
        /// <summary>
        /// Each row pairs a script line with the message that stops the compile: 255 characters is
        /// the shortest title rejected, and big.png is 129 pixels wide, one more than allowed.
        /// </summary>
        public static IEnumerable<object[]> CompileErrors = new[]
        {
            new object[] { "FOO 1", "Unknown instruction 'FOO'." },
            new object[] { "TITLE " + new string('x', 255), "Title-field must be <255 characters." },
            new object[] { "LOGO \"big.png\"", "Maximum image-dimensions are 128x128 pixels." }
        };

        [Fact]
        public void CommandLineCompileWritesEveryRecordAndOptimizeDropsMetadata()
        {
            string source = WriteScript("hack.zpr", AllInstructions);
            byte[] png = File.ReadAllBytes(PathOf("pic.png"));
            byte[] header = Hex("5A505243 01 000000 AABBCCDD 00000000");
            // The 300-character comment takes the AF form with a four-byte length, $12C; the
            // trailing 00 is the NOP, which -optimize drops along with these records.
            byte[] metadata = Cat(Hex("A3 07"), Ascii("My Hack"), Hex("A4 02"), Ascii("Me"), Hex("A5 03"), Ascii("1.0"),
                Hex("B0 05"), Ascii("short"), Hex("AF 0000012C"), Ascii(LongComment), Hex("FD 08"), Ascii("game.bin"), Hex("00"));
            // POKE at $1234 takes the long form and at $12 the short one; README carries the text
            // of notes.txt.
            byte[] records = Cat(Hex("01 EA 00001234  11 EA 12  04 00 00000010 00000200  03 01 00000002 00000003"
                + "06 00000010 00000020 00000030  07 FF 00000010 00000020 00000030  B1"), Hex(png.Length.ToString("X8")), png,
                Hex("B2 00000005"), Ascii("hello"), Hex("A2 00000003 00008000 010203  FF"));

            string log = Run(source, PathOf("hack.zpc"));
            Run(source, PathOf("small.zpc"), "-optimize");

            Assert.Contains("Succesfully compiled!", log);
            Assert.Equal(Cat(header, metadata, records), File.ReadAllBytes(PathOf("hack.zpc")));
            Assert.Equal(Cat(header, records), File.ReadAllBytes(PathOf("small.zpc")));
        }

        [Theory]
        [MemberData(nameof(CompileErrors))]
        public void CompileErrorSavesNothing(string row, string message)
        {
            // The valid first row shows that the error comes from the second row.
            string log = Run(WriteScript("bad.zpr", "POKE #$EA,$12", row), PathOf("bad.zpc"));

            Assert.Contains("Compile failed. Errormessage=" + message, log);
            Assert.False(File.Exists(PathOf("bad.zpc")));
        }

        [Theory]
        [InlineData("#1,#zz", "BB", "Byte error!")]
        [InlineData("EA", "B", "Byte syntax exception")]
        [InlineData("#12,#$EA", "BB", null)]
        public void ParseInstructionChecksEveryByteField(string input, string mask, string message)
        {
            var compiler = new Compiler();
            // Record.Exception gives null when nothing is thrown, so the valid row expects a null
            // message.
            var error = Record.Exception(() => compiler.ParseInstruction(input, mask));

            Assert.Equal(message, error?.Message);
        }

        [Fact]
        public void MissingSourceFileIsLogged()
        {
            Assert.Contains("Can't find sourcefile", Run(PathOf("none.zpr"), PathOf("none.zpc")));
            Assert.False(File.Exists(PathOf("none.zpc")));
        }
    }
}
