using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// Program.Main's log goes to the console, which the tests redirect one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZappRToolkit.Tests
{
    /// <summary>
    /// A temporary folder with a script that uses every instruction and the files it names
    /// (pic.png 2x2, notes.txt, data.bin, and big.png 129x1 for the size check), and helpers to
    /// run the program and compare what the parsers read.
    /// </summary>
    public abstract class TestFiles : IDisposable
    {
        protected static readonly string LongComment = new string('x', 300);

        protected static readonly string[] AllInstructions =
        {
            "# comment", "; comment", "",
            "TITLE \"My Hack\"", "AUTHOR \"Me\"", "VERSION \"1.0\"", "COMMENT \"short\"",
            "COMMENT \"" + LongComment + "\"", "OUTPUTNAME \"game.bin\"", "MATCH_CRC32 \"aabbccdd\"",
            "NOP", "POKE #$EA,$1234", "POKE #$EA,$12", "FILL #$00,$10,$200", "INJECT #$01,2,3",
            "COPY $10,$20,$30", "MOVE #$FF,$10,$20,$30", "LOGO \"pic.png\"", "README \"notes.txt\"",
            "BLOB \"data.bin\",$8000"
        };

        protected readonly string m_dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        protected TestFiles()
        {
            Directory.CreateDirectory(m_dir);
            SavePng("pic.png", 2, 2);
            SavePng("big.png", 129, 1);
            File.WriteAllText(PathOf("notes.txt"), "hello");
            File.WriteAllBytes(PathOf("data.bin"), new byte[] { 1, 2, 3 });
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        protected string PathOf(string name)
        {
            return Path.Combine(m_dir, name);
        }

        protected string WriteScript(string name, params string[] rows)
        {
            File.WriteAllText(PathOf(name), "ZPR1\n" + string.Join("\n", rows) + "\n");
            return PathOf(name);
        }

        /// <summary>
        /// Runs the program with these arguments and returns what it logged.
        /// </summary>
        protected static string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                Program.Main(args);
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }

        /// <summary>
        /// One line per command object: its type name and property values, byte arrays in hex.
        /// </summary>
        protected static string[] Describe(IEnumerable<object> list)
        {
            return list.Select(o => o.GetType().Name + string.Concat(o.GetType().GetProperties().Select(p =>
                " " + p.Name + "=" + (p.GetValue(o) is byte[] ? BitConverter.ToString((byte[])p.GetValue(o)) : p.GetValue(o))))).ToArray();
        }

        protected static byte[] Hex(string hex)
        {
            hex = hex.Replace(" ", "");
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        protected static byte[] Ascii(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        protected static byte[] Cat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        void SavePng(string name, int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                bitmap.Save(PathOf(name), ImageFormat.Png);
            }
        }
    }
}
