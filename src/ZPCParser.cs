/*
 * Loads a compiled ZPRC file and rebuilds its instructions as objects in List, in file order.
 * Start checks the length, the four-byte magic and the version byte at offset 4, recording a code
 * in m_error before each throw, then ScanZPC reads instructions from offset 0x10, just after the
 * header. Each handler receives the index of its first operand byte and returns how far to move
 * the loop index. The loop's own increment adds one more, so a handler returns its operand length
 * minus one. m_BytesAffected keeps a running total for some instructions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace ZappRToolkit
{
    class ZPCParser
    {
        public string Filename { get; set; }

        byte[] m_zpc;
        int m_ZPCFileLength;

        /// <summary>
        /// 1 for a file under 16 bytes, 2 for a wrong magic, 3 for an unsupported version; it stays
        /// 0 otherwise.
        /// </summary>
        int m_error = 0;
        int m_BytesAffected = 0;

        List<object> m_list = new List<object>();

        public List<object> List {
            get { return this.m_list; }
        }

        /// <summary>
        /// Needs Filename set first; 16 bytes is the header size, so a shorter file cannot even
        /// hold the header.
        /// </summary>
        public void Start()
        {
            FileInfo fi = new FileInfo(this.Filename);
            this.m_ZPCFileLength = (int)fi.Length;
            fi = null;


            if (this.m_ZPCFileLength < 16)
            {
                this.m_error = 1;
                throw new Exception("File error");
            }

            FileStream fs = new FileStream(this.Filename, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            this.m_zpc = br.ReadBytes(this.m_ZPCFileLength);
            br.Close();
            fs.Close();
            br = null;

            if (Encoding.Default.GetString(this.m_zpc, 0, 4) != "ZPRC")
            {
                this.m_error = 2;
                throw new Exception("Not a valid ZPC-file");
            }

            if (this.m_zpc[4] != 1)
            {
                this.m_error = 3;
                throw new Exception("Error! ZPC-version " + (Convert.ToInt32(this.m_zpc[4])) + " isn't supported.");
            }

            this.ScanZPC();
        }

        /// <summary>
        /// Stops at the EOF opcode, or simply runs out when the index passes the end of the data.
        /// An unknown opcode throws with its hex value and the index, which at that point already
        /// points one byte past the opcode.
        /// </summary>
        void ScanZPC()
        {
            for (int i = 0x10; i < this.m_ZPCFileLength; i++)
            {
                // Reading with i++ leaves i on the first operand byte, which is the offset every
                // handler expects.
                OPCODES opcode = (OPCODES)this.m_zpc[i++];

                switch (opcode)
                {
                    case OPCODES.NOP:
                        i = i + this.Nop(i);
                        break;
                    case OPCODES.TITLE:
                        i = i + this.Title(i);
                        break;
                    case OPCODES.INJECT:
                        i = i + this.Inject(i);
                        break;
                    case OPCODES.FILL:
                        i = i + this.Fill(i);
                        break;
                    case OPCODES.MOVE:
                        i = i + this.Move(i);
                        break;
                    case OPCODES.COPY:
                        i = i + this.Copy(i);
                        break;
                    case OPCODES.OUTPUTNAME:
                        i = i + this.Outputname(i);
                        break;
                    case OPCODES.AUTHOR:
                        i = i + this.Author(i);
                        break;
                    case OPCODES.COMMENT:
                        i = i + this.Comment(i);
                        break;
                    case OPCODES.COMMENT_S:
                        i = i + this.CommentS(i);
                        break;
                    case OPCODES.VERSION:
                        i = i + this.Version(i);
                        break;
                    case OPCODES.LOGO:
                        i = i + this.Logo(i);
                        break;
                    case OPCODES.README:
                        i = i + this.ReadMe(i);
                        break;
                    case OPCODES.BLOB:
                        i = i + this.Blob(i);
                        break;
                    case OPCODES.POKE:
                        i = i + this.poke(i);
                        break;
                    case OPCODES.POKE_S:
                        i = i + this.pokeq(i);
                        break;
                    case OPCODES.EOF:
                        return;
                    default:
                        throw new Exception("Unknown instruction $" + System.Convert.ToInt32(opcode).ToString("X2") + " at position " + i);
                }
                
            }
        }

        #region Instructions

        /// <summary>
        /// No operands, so it returns -1: the loop's increment then lands exactly on the next
        /// opcode.
        /// </summary>
        private int Nop(int offset)
        {

            ZappRToolkit.Objects.Nop nop_command = new ZappRToolkit.Objects.Nop();
            m_list.Add(nop_command);
            return -1;
        }

        /// <summary>
        /// One byte and two longwords make 9 operand bytes, hence 8. The first longword is taken as
        /// the start and the second as the size.
        /// </summary>
        private int Fill(int offset)
        {
            byte fillbyte = this.ReadByte(offset); offset++;
            int fillstart = this.ReadLongword(offset); offset = offset + 4;
            int fillsize = this.ReadLongword(offset); offset = offset + 4;

            ZappRToolkit.Objects.Fill command = new ZappRToolkit.Objects.Fill();

            command.Value = fillbyte;
            command.Offset = fillstart;
            command.Length = fillsize;
            

            this.m_list.Add(command);
            

            return 8;
        }

        /// <summary>
        /// 13 operand bytes: a fill byte, then three longwords taken as source start, length and
        /// destination, in that order.
        /// </summary>
        private int Move(int offset)
        {
            byte fillbyte = this.ReadByte(offset); offset++;
            int copyStart = this.ReadLongword(offset); offset = offset + 4;
            int copyLength = this.ReadLongword(offset); offset = offset + 4;
            int pasteStart = this.ReadLongword(offset);

            ZappRToolkit.Objects.Move command = new ZappRToolkit.Objects.Move();
            command.Fill = fillbyte;
            command.Offset = copyStart;
            command.DestOffset = pasteStart;
            command.Length = copyLength;

            m_list.Add(command);

            return 12;
        }

        /// <summary>
        /// 12 operand bytes, three longwords read as source start, length and destination; returns
        /// 11.
        /// </summary>
        private int Copy(int offset)
        {
            int copyStart = this.ReadLongword(offset); offset = offset + 4;
            int copyLength = this.ReadLongword(offset); offset = offset + 4;
            int pasteStart = this.ReadLongword(offset);

            ZappRToolkit.Objects.Copy command = new ZappRToolkit.Objects.Copy();
            command.Offset = copyStart;
            command.DestOffset = pasteStart;
            command.Length = copyLength;

            m_list.Add(command);

            return 11;


        }

        /// <summary>
        /// 9 operand bytes: the value, then start and length. The length is added to
        /// m_BytesAffected.
        /// </summary>
        private int Inject(int offset)
        {
            byte injectbyte = this.ReadByte(offset); offset++;
            int injectstart = this.ReadLongword(offset); offset = offset + 4;
            int injectlen = this.ReadLongword(offset);
            ZappRToolkit.Objects.Inject command = new ZappRToolkit.Objects.Inject();


            command.Length = injectlen;
            command.Offset = injectstart;
            command.Value = injectbyte;
            m_list.Add(command);
            this.m_BytesAffected = this.m_BytesAffected + injectlen;

            return 8;
        }

        /// <summary>
        /// One length byte plus that many text bytes; returning 1 + len - 1 = len skips both. With
        /// the opcode at p and a 5-character name, i becomes p + 1 + 5 and the loop's increment
        /// reaches p + 7, the byte after the text.
        /// </summary>
        private int Outputname(int offset)
        {
            int instructionlen = 1;
            int nameLen = this.ReadByte(offset); offset++;
            byte[] s = this.ReadBytes(offset, nameLen);
            string name = Encoding.Default.GetString(s);

            ZappRToolkit.Objects.Outputname command = new ZappRToolkit.Objects.Outputname();
            command.Content = name;

            m_list.Add(command);

            return instructionlen + nameLen - 1;
        }

        /// <summary>
        /// Same layout as Outputname; the text is decoded with the system default encoding.
        /// </summary>
        private int Title(int offset)
        {
            int instructionlen = 1;
            int nameLen = this.ReadByte(offset); offset++;
            byte[] s = this.ReadBytes(offset, nameLen);
            string title = Encoding.Default.GetString(s);

            ZappRToolkit.Objects.Title command = new ZappRToolkit.Objects.Title();
            command.Content = title;

            m_list.Add(command);

            return instructionlen + nameLen - 1;
        }

        /// <summary>
        /// Returns verLen directly, which equals one length byte plus the text, minus one.
        /// </summary>
        private int Version(int offset)
        {
            int verLen = this.ReadByte(offset); offset++;

            byte[] s = this.ReadBytes(offset, verLen);
            string ver = Encoding.Default.GetString(s);

            ZappRToolkit.Objects.PatchVersion command = new ZappRToolkit.Objects.PatchVersion();
            command.Content = ver;

            m_list.Add(command);

            return verLen;
        }

        /// <summary>
        /// Long form (0xAF) with a 4-byte length.
        /// </summary>
        private int Comment(int offset)
        {
            int instructionlen = 4;
            int commentLen = this.ReadLongword(offset); offset = offset + 4;
            byte[] s = this.ReadBytes(offset, commentLen);
            string comment = Encoding.Default.GetString(s);

            ZappRToolkit.Objects.Comment command = new ZappRToolkit.Objects.Comment();
            command.Content = comment;

            m_list.Add(command);
            // Four length bytes plus the text, minus the one that the loop adds.
            return instructionlen + commentLen - 1;
        }

        /// <summary>
        /// Short form with a one-byte length; it yields the same Comment object as the long form.
        /// </summary>
        private int CommentS(int offset)
        {
            int instructionlen = 1;
            int commentLen = this.ReadByte(offset); offset++;
            byte[] s = this.ReadBytes(offset, commentLen);
            string comment = Encoding.Default.GetString(s);

            ZappRToolkit.Objects.Comment command = new ZappRToolkit.Objects.Comment();
            command.Content = comment;

            m_list.Add(command);
            return instructionlen + commentLen - 1;
        }

        /// <summary>
        /// Returns authLen, the one-byte length plus the text minus one, as Version does.
        /// </summary>
        private int Author(int offset)
        {
            int authLen = this.ReadByte(offset); offset++;
            byte[] s = this.ReadBytes(offset, authLen);
            string author = Encoding.Default.GetString(s);

            ZappRToolkit.Objects.Author command = new ZappRToolkit.Objects.Author();
            command.Content = author;

            m_list.Add(command);
            return authLen;
        }

        /// <summary>
        /// Keeps the image bytes raw; no decoding happens here.
        /// </summary>
        private int Logo(int offset)
        {
            int instructionlen = 4;
            int size = this.ReadLongword(offset); offset = offset + 4;
            byte[] s = this.ReadBytes(offset, size);

            ZappRToolkit.Objects.Logo command = new ZappRToolkit.Objects.Logo();
            command.Data = s;

            m_list.Add(command);
            return instructionlen + size - 1;
        }

        /// <summary>
        /// Decodes the embedded text as UTF-8, while the other text instructions use the system
        /// default encoding.
        /// </summary>
        private int ReadMe(int offset)
        {
            int instructionlen = 4;
            int size = this.ReadLongword(offset); offset = offset + 4;
            byte[] s = this.ReadBytes(offset, size);
            string content = Encoding.UTF8.GetString(s);

            ZappRToolkit.Objects.ReadMe command = new ZappRToolkit.Objects.ReadMe();
            command.Content = content;

            m_list.Add(command);
            return instructionlen + size - 1;
        }

        /// <summary>
        /// The size comes before the target offset, and the data follows both: eight bytes plus
        /// size, minus one. The size is added to m_BytesAffected.
        /// </summary>
        private int Blob(int offset)
        {
            int instructionlen = 8;
            int size = this.ReadLongword(offset); offset = offset + 4;
            int blobOffset = this.ReadLongword(offset); offset = offset + 4;
            byte[] s = this.ReadBytes(offset, size);

            ZappRToolkit.Objects.Blob command = new ZappRToolkit.Objects.Blob();
            command.Offset = blobOffset;
            command.Data = s;

            m_list.Add(command);

            this.m_BytesAffected = this.m_BytesAffected + size;

            return instructionlen + size - 1;
        }

        /// <summary>
        /// Short form: a value and a one-byte offset, so it can only address 0 to 255. Returns 1
        /// for its two operand bytes.
        /// </summary>
        private int pokeq(int offset)
        {
            int instructionlen = 2;

            byte val = this.ReadByte(offset); offset++;
            byte off = this.ReadByte(offset);

            ZappRToolkit.Objects.Poke command = new ZappRToolkit.Objects.Poke();
            command.Value = val;
            command.Offset = off;

            m_list.Add(command);

            return instructionlen - 1;

        }

        /// <summary>
        /// Long form with a four-byte offset; it counts one affected byte.
        /// </summary>
        private int poke(int offset)
        {
            int instructionlen = 5;

            byte val = this.ReadByte(offset); offset++;
            int off = this.ReadLongword(offset);

            ZappRToolkit.Objects.Poke command = new ZappRToolkit.Objects.Poke();
            command.Value = val;
            command.Offset = off;

            this.m_BytesAffected++;

            m_list.Add(command);

            return instructionlen - 1;
        }
        
        #endregion

        #region parser helper-functions
        private byte ReadByte(int offset)
        {
            return this.m_zpc[offset];
        }

        /// <summary>
        /// Checks the whole range before copying, so a length read from a damaged file throws with
        /// its position instead of copying past the end. Comparing against m_zpc.Length - offset
        /// avoids computing offset + length, which could overflow for a huge length.
        /// </summary>
        private byte[] ReadBytes(int offset, int length)
        {
            if (offset < 0 || length < 0 || offset > this.m_zpc.Length || length > this.m_zpc.Length - offset)
            {
                throw new Exception("Invalid data length " + length + " at position " + offset);
            }

            byte[] data = new byte[length];
            Array.Copy(this.m_zpc, offset, data, 0, length);
            return data;
        }

        /// <summary>
        /// Big-endian; a first byte of 0x80 or more gives a negative int, so 80 00 00 00 reads as
        /// -2147483648.
        /// </summary>
        private int ReadLongword(int offset)
        {
            return (this.ReadByte(offset++) << 24) + (this.ReadByte(offset++) << 16) + (this.ReadByte(offset++) << 8) + this.ReadByte(offset);
        }
        #endregion
    }
}
