/*
 * Turns a line-based patch script into the ZPRC binary format inside a fixed 256 KB buffer.
 * Compile resets the buffer and writes the 16-byte header through InitHeader. It then passes each
 * script row to one handler per keyword. Each handler that emits output appends an opcode byte and
 * big-endian operands through WriteByte and WriteLongword, which share the cursor m_outPos;
 * Match_CRC32 instead patches the header in place. A handler reports a rejected row by clearing
 * Compiled and setting ErrorMessage, while malformed numbers or missing files surface as
 * exceptions. Afterwards getCompiledData, CompiledDataLength and SaveCompiled read the first
 * m_outPos bytes.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

using ZappRToolkit.Extensions;

namespace ZappRToolkit
{
    /// <summary>
    /// Holds one compilation at a time: the output buffer, write cursor and CRC are instance
    /// fields, and Compile reallocates the buffer and resets the cursor on each run.
    /// </summary>
    class Compiler
    {
        /// <summary>
        /// Set true at the start and at the end of Compile, and cleared by any handler that rejects
        /// its row; Compile checks it after every handler.
        /// </summary>
        public bool Compiled { get; set; }

        /// <summary>
        /// Joined to file names in LOGO, README and BLOB rows by plain string concatenation, so it
        /// must end with its own directory separator.
        /// </summary>
        public string SourcePath { get; set; }
        /// <summary>
        /// Only meaningful when Compiled is false; Compile never clears it, so a message from an
        /// earlier run can remain after a later successful one.
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// When true, TITLE, AUTHOR, VERSION, COMMENT, OUTPUTNAME and NOP rows produce no bytes;
        /// LOGO, README, BLOB and the patch instructions are still written.
        /// </summary>
        public bool Optimize { get; set; }

        /// <summary>
        /// Capacity of m_out; a write at index 262144 or beyond throws IndexOutOfRangeException
        /// from WriteByte.
        /// </summary>
        int m_MaxSize = 256 * 1024;
        string m_sourcePath = "";
        /// <summary>
        /// Next free index in m_out and therefore the number of bytes produced so far; Compile sets
        /// it to 0 before writing the header.
        /// </summary>
        int m_outPos = 0xF;

        byte[] m_out;
        string m_Source = "";
        bool m_compiled = false;

        /// <summary>
        /// Value from the last MATCH_CRC32 row; the same value is also written into header bytes 8
        /// to 11.
        /// </summary>
        uint m_CRC32 = 0;

        /// <summary>
        /// Returns the write cursor, which after a successful Compile covers the header, all
        /// instructions and the end marker.
        /// </summary>
        public int CompiledDataLength {
            get { return this.m_outPos; }
        }

        /// <summary>
        /// Returns a new array holding only the written prefix of the buffer; Compile must have run
        /// first, because it is what allocates m_out.
        /// </summary>
        public byte[] getCompiledData()
        {
            byte[] data = new byte[this.m_outPos];
            Array.Copy(this.m_out, data, this.m_outPos);
            return data;
        }

        /// <summary>
        /// Reads any index of the 256 KB buffer, including positions past CompiledDataLength, which
        /// still hold zero from allocation.
        /// </summary>
        public byte getCompiledData(int Index)
        {
            return this.m_out[Index];
        }

        /// <summary>
        /// Write-only; Compile reads this text, so it must be assigned before Compile is called.
        /// </summary>
        public string SourceCode {
            set {
                this.m_Source = value;

            }
        }

        /// <summary>
        /// Writes the 16-byte header at the current cursor: four ASCII magic bytes, format version
        /// 1, three zero bytes, a CRC32 slot at offsets 8 to 11 that Match_CRC32 fills later, and
        /// four more zero bytes. ZPCParser checks the magic and the version and begins reading
        /// instructions at 0x10.
        /// </summary>
        public void InitHeader()
        {
            this.WriteString("ZPRC");
            this.WriteByte(1); //version
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteLongword(0); //CRC32
            WriteLongword(0);
        }

        public void ParseInstruction(string input, string parseMask)
        {
            string[] rows = input.Split(',');
            byte tmp;
            string m = "";

            string s = "";

            for (int i = 0; i < parseMask.Length; i++)
            {
                m = parseMask.Substring(i, 1).ToUpper();

                if (m == "B")
                {
                    s = rows[i];

                    // check syntax
                    if (s.firstChar() != "#")
                    {
                        throw new Exception("Byte syntax exception");
                    }

                    s = s.stripFirstChar();

                    if (s.isByte())
                    {
                        Byte.TryParse(s, out tmp);
                        continue;
                    }
                    else
                    {
                        if (s.firstChar() != "$")
                        {
                            throw new Exception("Byte error!");
                        }
                        else
                        {
                            s = s.stripFirstChar();
                            tmp = Byte.Parse(s, System.Globalization.NumberStyles.HexNumber);
                        }
                        // try to convert
                    }
                    // it's byte
                }


            }
        }

        /// <summary>
        /// Row 1 is always skipped, whatever it contains, and blank rows or rows starting with # or
        /// ; are ignored. On success the output ends with the 0xFF end marker. An unknown keyword
        /// or a handler that clears Compiled makes it return early with Compiled false and no end
        /// marker. Exceptions from number parsing or file access are not caught here.
        /// </summary>
        public void Compile()
        {
            this.Compiled = true;
            // A fresh zero-filled buffer per run, so any byte not written stays zero.
            this.m_out = new byte[this.m_MaxSize];
            this.m_outPos = 0;

            this.InitHeader();

            string instruction = "";

            // The CRLF alternative comes first, so a Windows line ending yields one row rather
            // than an extra empty row.
            string[] rows = Regex.Split(this.m_Source, "\r\n|\r|\n");
            int row = 0;
            foreach (string r in rows)
            {
                row++;

                // Trimming first lets indented instructions and indented comments be recognised.
                string t = r.Trim();

                // first row must be comment!
                if (row == 1)
                {
                    // The first row is treated as a header comment and never compiled, even when
                    // it holds an instruction.
                    continue;
                }

                // comments
                if (t == "" || t.Substring(0, 1) == "#" || t.Substring(0, 1) == ";") { continue; };

                // Handlers receive the whole trimmed row and cut the keyword off by its length,
                // which is the same in any letter case. A keyword followed by a tab rather than a
                // space is not separated here and reaches the default branch.
                instruction = t.Split(' ')[0].ToUpper();

                switch (instruction) {
                    case "MATCH_CRC32":
                        this.Match_CRC32(t);
                        break;
                    case "INJECT":
                        this.Inject(t);
                        break;
                    case "COPY":
                        this.Copy(t);
                        break;
                    case "MOVE":
                        this.Move(t);
                        break;
                    case "FILL":
                        this.Fill(t);
                        break;
                    case "NOP":
                        this.Nop();
                        break;
                    case "AUTHOR":
                        this.Author(t);
                        break;
                    case "VERSION":
                        this.Version(t);
                        break;
                    case "COMMENT":
                        this.Comment(t);
                        break;
                    case "TITLE":
                        this.Title(t);
                        break;
                    case "POKE":
                        this.Poke(t);
                        break;
                    case "LOGO":
                        this.Logo(t);
                        break;
                    case "OUTPUTNAME":
                        this.Outputname(t);
                        break;
                    case "README":
                        this.ReadMe(t);
                        break;
                    case "BLOB":
                        this.Blob(t);
                        break;
                    default:
                        
                        // An unknown keyword ends compilation at once; rows after it are not
                        // examined.
                        this.Compiled = false;
                        this.ErrorMessage = "Unknown instruction '" + instruction + "'.";
                        return; // out of method
                }

                // stop further procesing if any erros
                if (this.Compiled == false)
                {
                    // Handlers such as TITLE or LOGO clear Compiled instead of throwing; returning
                    // here keeps later rows out of a failed output.
                    return;
                }
                
            } // next row

            // write eof
            this.WriteByte(0xFF);
            this.Compiled = true;

            return;
        }

        /// <summary>
        /// Writes only the used prefix of the buffer; FileMode.Create replaces an existing file of
        /// the same name.
        /// </summary>
        public void SaveCompiled(string fileName)
        {
            BinaryWriter bw = new BinaryWriter(new FileStream(fileName, FileMode.Create));

            bw.Write(this.m_out, 0, this.m_outPos);
            bw.Close();

        }

        /// <summary>
        /// Emits opcode 4, the fill byte, then length and start as two big-endian longwords: FILL
        /// #$00,$10,$2000 gives 04 00 00 00 00 10 00 00 20 00.
        /// </summary>
        public void Fill(string row)
        {
            // Drops the keyword, which Compile matches in any case. The remaining text is split on
            // commas into fill byte, length and start.
            row = row.Substring("FILL".Length);

            // Fewer than three comma-separated arguments makes items[1] or items[2] throw
            // IndexOutOfRangeException.
            string[] items = row.Split(',');
            string strFillbyte = items[0].Trim();
            string strFillLength = items[1].Trim();
            string strFillStart = items[2].Trim();
            

            // Byte arguments take an optional # and a $ for hex; word arguments take only a $ for
            // hex or plain decimal.
            byte fillbyte = Compiler.GetByteValue(strFillbyte);
            int fillLength = Compiler.GetWord(strFillLength);
            int fillStart = Compiler.GetWord(strFillStart);
            

            this.WriteByte(4); //FILL
            this.WriteByte(fillbyte);
            this.WriteLongword(fillLength);
            this.WriteLongword(fillStart);
        }

        /// <summary>
        /// Emits opcode 6 followed by source start, destination start and length, each a four-byte
        /// big-endian value, 13 bytes in all. The arguments go through GetWord, so a # prefix
        /// throws FormatException here.
        /// </summary>
        public void Copy(string row)
        {
            row = row.Substring("COPY".Length);

            string[] items = row.Split(',');
            string strSrcStart = items[0].Trim();
            string strDestStart = items[1].Trim();
            string strLength = items[2].Trim();

            int srcStart = Compiler.GetWord(strSrcStart);
            int destStart = Compiler.GetWord(strDestStart);
            int length = Compiler.GetWord(strLength);
            
            this.WriteByte(6); //copy
            this.WriteLongword(srcStart);
            this.WriteLongword(destStart);
            this.WriteLongword(length);


        }

        /// <summary>
        /// Like COPY but with a leading filler byte: opcode 7, the filler, then source, destination
        /// and length as longwords, 14 bytes in all.
        /// </summary>
        public void Move(string row)
        {
            row = row.Substring("MOVE".Length);

            string[] items = row.Split(',');
            string strFiller = items[0].Trim();
            string strSrcStart = items[1].Trim();
            string strDestStart = items[2].Trim();
            string strLength = items[3].Trim();
            
            byte filler = Compiler.GetByteValue(strFiller);
            int srcStart = Compiler.GetWord(strSrcStart);
            int destStart = Compiler.GetWord(strDestStart);
            int length = Compiler.GetWord(strLength);

            this.WriteByte(7); //move
            this.WriteByte(filler);
            this.WriteLongword(srcStart);
            this.WriteLongword(destStart);
            this.WriteLongword(length);
        }

        /// <summary>
        /// Same argument order as FILL (byte, length, start), emitted under opcode 3.
        /// </summary>
        public void Inject(string row)
        {
            row = row.Substring("INJECT".Length);

            string[] items = row.Split(',');
            string strInjectByte = items[0].Trim();
            string strLength = items[1].Trim();
            string strStart = items[2].Trim();

            byte injectByte = Compiler.GetByteValue(strInjectByte);
            int length = Compiler.GetWord(strLength);
            int start = Compiler.GetWord(strStart);
            

            this.WriteByte(3);
            this.WriteByte(injectByte);
            this.WriteLongword(length);
            this.WriteLongword(start);
        }

        /// <summary>
        /// Removes every double and single quote, not only the surrounding ones, then trims. The
        /// name goes out as opcode 0xFD, a one-byte length and the ASCII text, so it must be at
        /// most 254 characters; a longer name fails the row.
        /// </summary>
        public void Outputname(string row)
        {
            if (this.Optimize) { return; }

            row = row.Substring("OUTPUTNAME".Length);

            string f = row.Replace("\"", "");
            f = f.Replace("\'", "");
            f = f.Trim();

            if (f.Length < 255)
            {
                this.WriteByte(0xFD); // instruction
                this.WriteByte((byte)f.Length);
                this.WriteString(f);
            }
            else {
                this.Compiled = false;
                this.ErrorMessage = "Output-name must be <255 characters.";
            }
            
        }

        /// <summary>
        /// Reads the first argument as hexadecimal and stores it in the header's CRC slot at offset
        /// 8 without moving the cursor. It emits no instruction bytes, so the row may appear
        /// anywhere in the script, and the last such row wins.
        /// </summary>
        public void Match_CRC32(string row)
        {
            row = row.Substring("MATCH_CRC32".Length);

            string[] items = row.Split(',');
            string f = items[0].Replace("\"", "");
            f = f.Replace("\'", "");
            f = f.Trim();

            // Text that is not hex throws FormatException and values wider than 32 bits throw
            // OverflowException; both propagate out of Compile.
            uint crc32 = System.Convert.ToUInt32(f, 16);

            this.m_CRC32 = crc32;

            this.WriteLongword(this.m_CRC32, 8);


        }

        /// <summary>
        /// Chooses the encoding by length: up to 255 characters use opcode 0xB0 with a one-byte
        /// length, while longer text uses 0xAF with a four-byte length. A 300-character comment
        /// becomes AF 00 00 01 2C followed by 300 ASCII bytes.
        /// </summary>
        public void Comment(string row)
        {
            if (this.Optimize) { return; }

            row = row.Substring("COMMENT".Length);

            string f = row.Replace("\"", "");
            f = f.Replace("\'", "");
            f = f.Trim();

            if (f.Length > 255)
            {
                this.WriteByte(0xAF); // instruction
                // ZPCParser reads this four-byte-length form in its Comment handler.
                this.WriteLongword(f.Length);
                this.WriteString(f);
            }
            else
            {
                this.WriteByte(0xB0); // instruction
                this.WriteByte((byte)f.Length);
                this.WriteString(f);
            }

        }

        /// <summary>
        /// Opcode 0xA3, a one-byte length, then the ASCII text; the title must be at most 254
        /// characters.
        /// </summary>
        public void Title(string row)
        {
            if (this.Optimize) { return; }

            row = row.Substring("TITLE".Length);

            string f = row.Replace("\"", "");
            f = f.Replace("\'", "");
            f = f.Trim();

            if (f.Length < 255)
            {
                this.WriteByte(0xA3); // instruction
                this.WriteByte((byte)f.Length);
                this.WriteString(f);
            }
            else
            {
                this.Compiled = false;
                this.ErrorMessage = "Title-field must be <255 characters.";
            }

        }

        /// <summary>
        /// A single zero byte with no operands.
        /// </summary>
        public void Nop()
        {
            if (this.Optimize) { return; }

            this.WriteByte(0);
        }

        /// <summary>
        /// Opcode 0xA5, a one-byte length, then the ASCII text; limited to 254 characters like
        /// TITLE.
        /// </summary>
        public void Version(string row)
        {
            if (this.Optimize) { return; }

            row = row.Substring("VERSION".Length);

            string f = row.Replace("\"", "");
            f = f.Replace("\'", "");
            f = f.Trim();

            if (f.Length < 255)
            {
                this.WriteByte(0xA5); // instruction
                this.WriteByte((byte)f.Length);
                this.WriteString(f);
            }
            else
            {
                this.Compiled = false;
                this.ErrorMessage = "Version-field must be <255 characters.";
            }

        }

        /// <summary>
        /// Opcode 0xA4, a one-byte length, then the ASCII text, with the same 254-character limit.
        /// </summary>
        public void Author(string row)
        {
            if (this.Optimize) { return; }

            row = row.Substring("AUTHOR".Length);

            string f = row.Replace("\"", "");
            f = f.Replace("\'", "");
            f = f.Trim();

            if (f.Length < 255)
            {
                this.WriteByte(0xA4); // instruction
                this.WriteByte((byte)f.Length);
                this.WriteString(f);
            }
            else
            {
                this.Compiled = false;
                this.ErrorMessage = "Author-field must be <255 characters.";
            }

        }

        /// <summary>
        /// Embeds a whole file as opcode 0xB2, a four-byte length and the raw bytes. Only double
        /// quotes are stripped from the name here, and the file is read from SourcePath plus that
        /// name. A file over 64 KB clears Compiled but is still written out, and Compile stops
        /// after this row returns.
        /// </summary>
        public void ReadMe(string row)
        {
            string f = "";
            row = row.Substring(6); // dellete command
            row = row.Trim();

            f = row.Replace("\"", "");

            string file_path = this.SourcePath + f;

            FileInfo fi = new FileInfo(file_path);
            // The size is cast to int, and that one value drives both the length field and the
            // copy loop.
            int filesize = (int)fi.Length;

            FileStream fs = new FileStream(file_path, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            byte[] data = br.ReadBytes(filesize);
            br.Close(); br = null;
            fs.Close(); fs = null;


            if (data.Length > 64 * 1024)
            {
                this.Compiled = false;
                this.ErrorMessage = "Maximum readme-filesize is 64KB";
            }

            // write instruction again to the output
            this.WriteByte(0xB2);
            this.WriteLongword(filesize);

            for (int i = 0; i < filesize; i++)
            {
                this.WriteByte(data[i]);
            }
        }

        /// <summary>
        /// Loads the image file, decodes it through ImageConverter only to check its dimensions,
        /// then embeds the original bytes unchanged as opcode 0xB1, a four-byte length and the
        /// data. An image wider or taller than 128 pixels fails before anything is written. A file
        /// over 64 KB clears Compiled but is still written out, and Compile stops afterwards. Bytes
        /// that ImageConverter cannot decode throw.
        /// </summary>
        public void Logo(string row)
        {
            row = row.Substring("LOGO".Length);

            string[] items = row.Split(',');
            string f = items[0];
            f = f.Replace("\"", "");
            f = f.Trim();

            string file_path = this.SourcePath + f;

            FileInfo fi = new FileInfo(file_path);
            int filesize = (int)fi.Length;

            FileStream fs = new FileStream(file_path, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            byte[] data = br.ReadBytes(filesize);
            br.Close(); br = null;
            fs.Close(); fs = null;

            System.Drawing.ImageConverter im = new System.Drawing.ImageConverter();
            // The decoded bitmap is disposed right after the check; only the file bytes are
            // stored.
            using (System.Drawing.Image i = (System.Drawing.Bitmap)im.ConvertFrom(data))
            {
                if (i.Width > 128 || i.Height > 128)
                {
                    this.Compiled = false;
                    this.ErrorMessage = "Maximum image-dimensions are 128x128 pixels.";
                    return;
                }
            }

            // 64 * 1024 is 65536, so a file of exactly 65536 bytes passes.
            if (data.Length > 64 * 1024)
            {
                this.Compiled = false;
                this.ErrorMessage = "Maximum imagefilesize is 64KB";
            }

            // write instruction again to the output
            this.WriteByte(0xB1);
            this.WriteLongword(filesize);

            for (int imagebytecount = 0; imagebytecount < filesize; imagebytecount++)
            {
                this.WriteByte(data[imagebytecount]);
            }
        }

        /// <summary>
        /// Embeds a file that is to be placed at a given offset: BLOB "name",$8000 emits opcode
        /// 0xA2, the file size and 0x8000 as longwords, then the file bytes. No size limit is
        /// checked here, so a file larger than the remaining buffer space throws from WriteByte.
        /// </summary>
        public void Blob(string row)
        {
            row = row.Substring("BLOB".Length);

            string[] items = row.Split(',');
            string f = items[0];
            string l = items[1].Trim();
            f = f.Replace("\"", "");
            // The offset goes through GetWord, so it takes $ hex or decimal.
            int offset = Compiler.GetWord(l);
            f = f.Trim();



            string file_path = this.SourcePath + f;

            FileInfo fi = new FileInfo(file_path);
            int filesize = (int)fi.Length;

            FileStream fs = new FileStream(file_path, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            byte[] data = br.ReadBytes(filesize);
            br.Close(); br = null;
            fs.Close(); fs = null;


         


            // write instruction again to the output
            this.WriteByte(0xA2);
            this.WriteLongword(filesize);
            this.WriteLongword(offset);

            for (int imagebytecount = 0; imagebytecount < filesize; imagebytecount++)
            {
                this.WriteByte(data[imagebytecount]);
            }
        }

        /// <summary>
        /// Chooses between two encodings by offset. Above 0xFF it emits 0x01, the value and a
        /// four-byte offset, 6 bytes in all; otherwise it emits 0x11, the value and a one-byte
        /// offset, 3 bytes in all. POKE #$EA,$0100 gives 01 EA 00 00 01 00, while POKE #$EA,$10
        /// gives 11 EA 10.
        /// </summary>
        public void Poke(string row)
        {

            // Arguments are the text after the keyword, split on commas and trimmed, so a space
            // after the comma is allowed.
            string[] temp = row.Substring("POKE".Length).Split(',');
            int bytetemp = Compiler.GetByteValue(temp[0].Trim());
            int offsetemp = Compiler.GetWord(temp[1].Trim());

            if (offsetemp > 0xFF)
            {
                this.WriteByte(0x01); // POKE
                this.WriteByte((byte)bytetemp);
                this.WriteLongword(offsetemp);
            }
            else
            {
                this.WriteByte(0x11);
                this.WriteByte((byte)bytetemp);
                this.WriteByte((byte)offsetemp);

            }



        }

        /// <summary>
        /// ASCII encoding writes one byte per character and turns characters outside ASCII into
        /// '?'. That keeps the byte count equal to the string length that callers write as the
        /// length prefix.
        /// </summary>
        private void WriteString(string value)
        {
            byte[] b = System.Text.Encoding.ASCII.GetBytes(value);

            for (int i = 0; i < b.Length; i++)
            {
                this.WriteByte(b[i]);
            }
        }

        /// <summary>
        /// Appends at the cursor and advances it; only the array's own bounds check applies.
        /// </summary>
        public void WriteByte(byte value)
        {
            this.m_out[m_outPos] = value;
            m_outPos++;
        }

        /// <summary>
        /// Overwrites a fixed position without moving the cursor; it is reached only through the
        /// CRC patch in Match_CRC32.
        /// </summary>
        public void WriteByte(byte value, int offset)
        {
            this.m_out[offset] = value;
           
        }

        /// <summary>
        /// Big-endian: 0x00012345 is written as 00 01 23 45. Negative values keep their
        /// two's-complement bytes, because each shifted value is masked to 0xFF before conversion.
        /// </summary>
        public void WriteLongword(int value)
        {
            WriteByte(System.Convert.ToByte((value>>24) & 0xFF));
            WriteByte(System.Convert.ToByte((value >> 16) & 0xFF));
            WriteByte(System.Convert.ToByte((value >> 8) & 0xFF));
            WriteByte(System.Convert.ToByte(value & 0xFF));
        }

        /// <summary>
        /// Same big-endian order, written at a fixed position rather than appended.
        /// </summary>
        public void WriteLongword(uint value, int offset)
        {
            WriteByte(System.Convert.ToByte((value >> 24) & 0xFF), offset);
            WriteByte(System.Convert.ToByte((value >> 16) & 0xFF), offset+1);
            WriteByte(System.Convert.ToByte((value >> 8) & 0xFF), offset+2);
            WriteByte(System.Convert.ToByte(value & 0xFF), offset+3);
        }

        #region Byte, Word, Long helper functions

        // gets hex or normal input and returns it as Int32
        private static int GetWord (string Input)
        {
            int output = 0;

            // A leading $ selects hex and every $ is then removed, so "$1F" gives 31. Anything
            // else goes through Convert.ToInt32, so "31" also gives 31 and "#31" throws
            // FormatException. An empty string throws from Substring.
            if (Input.Substring(0,1) == "$")
            {
                Input = Input.Replace("$", "");
                output =  Int32.Parse(Input, System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                output =  System.Convert.ToInt32(Input);
            }

            return output;
        }
        
        /// <summary>
        /// Removes every #, then treats a leading $ as hex: "#$FF" and "#255" both give 255. The #
        /// is optional, so "$FF" and "255" work as well.
        /// </summary>
        private static byte GetByteValue(string input)
        {
            byte output = 0;
            string temp = input.Replace("#", "");

            if (temp.Substring(0,1) == "$")
            {
                temp = temp.Replace("$", "");
                // Hex input above $FF throws OverflowException, as decimal input above 255 does.
                output = Byte.Parse(temp, System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                output = System.Convert.ToByte(temp);
            }

            return output;

        }
        #endregion

    }
}
