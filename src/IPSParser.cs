/*
 * Reads an IPS patch file into a list of Poke, Blob and Fill objects, one per record, in file
 * order. Start loads the whole file into memory, checks the five-byte PATCH signature and then
 * runs ParseIPS. ParseIPS walks the records with a single position counter and the big-endian read
 * helpers. The list is never cleared, so running Start twice on one instance appends the second
 * file's records after the first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace ZappRToolkit
{
    class IPSParser
    {

        public string Filename { get; set; }

        int m_filelen = 0;
        byte[] m_ips;

        List<object> m_list = new List<object>();

        public List<object> List
        {
            get { return this.m_list; }
        }

        /// <summary>
        /// Needs Filename set first. A file shorter than five bytes throws from GetString before
        /// the signature is compared, and a wrong signature throws.
        /// </summary>
        public void Start()
        {
            FileInfo fi = new FileInfo(this.Filename);
            m_filelen = (int)fi.Length;
            fi = null;


            FileStream fs = new FileStream(this.Filename, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);


            m_ips = br.ReadBytes(m_filelen);
            br.Close();
            fs.Close();
            br = null;

            if (Encoding.Default.GetString(m_ips, 0, 5) != "PATCH")
            {
                throw new Exception("Not a valid IPS-file");
            }

            this.ParseIPS();
        }

        /// <summary>
        /// Each record is a three-byte offset followed by a two-byte size. A size of 1 becomes a
        /// Poke, and a larger size becomes a Blob holding a copy of the data. A size of 0 marks a
        /// run-length record with its own two-byte count and one fill byte, which becomes a Fill.
        /// For example 00 01 00 00 01 AB puts 0xAB at 0x100 and advances six bytes.
        /// </summary>
        public void ParseIPS()
        {
            bool worknow = true;
            int pos = 5;

            int offset = 0;
            int length = 0;

            while (worknow == true)
            {
                offset = this.Read24bit(pos);
                pos = pos + 3;

                // if read offset == eof
                if (offset == 0x454F46)
                {
                    // The end marker must be the last three bytes; any bytes after it are rejected
                    // rather than read as extra data.
                    if (pos >= m_filelen)
                    {
                        break;
                    }
                    else
                    {
                        throw new Exception("Possible IPS-truncate-instruction found, not supported!");
                    }
                }

                // read length
                length = this.ReadWord(pos);
                pos = pos + 2;

                // length determines the instruction
                if (length != 0)
                {
                    if (length == 1)
                    {
                        ZappRToolkit.Objects.Poke command = new ZappRToolkit.Objects.Poke();
                        command.Offset = offset;
                        command.Value = this.ReadByte(pos);

                        m_list.Add(command);
                    }
                    else
                    {

                        byte[] data = new byte[length];
                        Array.Copy(m_ips, pos, data, 0, length);

                        ZappRToolkit.Objects.Blob command = new ZappRToolkit.Objects.Blob();
                        command.Data = data;
                        command.Offset = offset;

                        m_list.Add(command);
                    }

                    pos = pos + length;
                }
                else
                {
                    // fill bytes
                    int filllength = this.ReadWord(pos);
                    pos = pos + 2;
                    byte fillValue = this.ReadByte(pos);
                    pos++;

                    ZappRToolkit.Objects.Fill command = new ZappRToolkit.Objects.Fill();
                    command.Offset = offset;
                    command.Length = filllength;
                    command.Value = fillValue;
                    m_list.Add(command);
                }
                // A file that ends right after a record, with no end marker, also stops here.
                if (pos >= m_filelen) { worknow = false; }
            }
        }

        private byte ReadByte(int offset)
        {
            return this.m_ips[offset];
        }

        private int Read24bit(int offset)
        {
            // Big-endian, so the largest reachable offset is 0xFFFFFF.
            return (this.ReadByte(offset++) << 16) + (this.ReadByte(offset++) << 8) + this.ReadByte(offset);
        }

        private int ReadWord(int offset)
        {
            return (this.ReadByte(offset++) << 8) + this.ReadByte(offset);
        }

        private int ReadLongword(int offset)
        {
            return (this.ReadByte(offset++) << 24) + (this.ReadByte(offset++) << 16) + (this.ReadByte(offset++) << 8) + this.ReadByte(offset);
        }
    }
}
