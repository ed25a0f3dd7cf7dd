using System;
using System.IO;
using System.Text;

namespace ZappRToolkit.Data
{
    /// <summary>
    /// Converts an IPS patch into ZPC data, in the layout that Compiler writes and ZPCParser
    /// reads: the 16-byte header, TITLE, VERSION and AUTHOR records, one record per IPS record,
    /// then the 0xFF end marker. All multi-byte numbers are big-endian.
    /// </summary>
    class IPSConverter
    {
        MemoryStream m_out;

        public string Filename { get; set; }
        public string Title { get; set; }
        public string Version { get; set; }
        public string Author { get; set; }

        /// <summary>
        /// The complete ZPC data, set by Start.
        /// </summary>
        public byte[] result { get; set; }

        /// <summary>
        /// Reads the IPS file with IPSParser and builds result. IPSParser's errors reach the
        /// caller as they are.
        /// </summary>
        public void Start()
        {
            IPSParser parser = new IPSParser();
            parser.Filename = this.Filename;
            parser.Start();

            this.m_out = new MemoryStream();

            // Header as Compiler.InitHeader writes it: "ZPRC", version 1, zero bytes, CRC32 slot 0.
            this.WriteText("ZPRC");
            this.m_out.WriteByte(1); //version
            this.m_out.Write(new byte[11], 0, 11);

            this.WriteRecord(OPCODES.TITLE, this.Title);
            this.WriteRecord(OPCODES.VERSION, this.Version);
            this.WriteRecord(OPCODES.AUTHOR, this.Author);

            foreach (object command in parser.List)
            {
                if (command is Objects.Poke)
                {
                    // Long form above offset 0xFF, short form below, as Compiler.Poke writes it.
                    Objects.Poke poke = (Objects.Poke)command;
                    if (poke.Offset > 0xFF)
                    {
                        this.m_out.WriteByte((byte)OPCODES.POKE);
                        this.m_out.WriteByte(poke.Value);
                        this.WriteLongword(poke.Offset);
                    }
                    else
                    {
                        this.m_out.WriteByte((byte)OPCODES.POKE_S);
                        this.m_out.WriteByte(poke.Value);
                        this.m_out.WriteByte((byte)poke.Offset);
                    }
                }
                else if (command is Objects.Blob)
                {
                    Objects.Blob blob = (Objects.Blob)command;
                    this.m_out.WriteByte((byte)OPCODES.BLOB);
                    this.WriteLongword(blob.Data.Length);
                    this.WriteLongword(blob.Offset);
                    this.m_out.Write(blob.Data, 0, blob.Data.Length);
                }
                else if (command is Objects.Fill)
                {
                    Objects.Fill fill = (Objects.Fill)command;
                    this.m_out.WriteByte((byte)OPCODES.FILL);
                    this.m_out.WriteByte(fill.Value);
                    this.WriteLongword(fill.Offset);
                    this.WriteLongword(fill.Length);
                }
            }

            this.m_out.WriteByte((byte)OPCODES.EOF);
            this.result = this.m_out.ToArray();
        }

        /// <summary>
        /// Opcode, one length byte, then the ASCII text.
        /// </summary>
        private void WriteRecord(OPCODES opcode, string text)
        {
            this.m_out.WriteByte((byte)opcode);
            this.m_out.WriteByte((byte)text.Length);
            this.WriteText(text);
        }

        private void WriteText(string text)
        {
            byte[] b = Encoding.ASCII.GetBytes(text);
            this.m_out.Write(b, 0, b.Length);
        }

        private void WriteLongword(int value)
        {
            this.m_out.WriteByte((byte)(value >> 24));
            this.m_out.WriteByte((byte)(value >> 16));
            this.m_out.WriteByte((byte)(value >> 8));
            this.m_out.WriteByte((byte)value);
        }
    }
}
