using System;
using System.IO;
using System.Collections.Generic;

namespace ZappRToolkit
{
    /// <summary>
    /// This class knows how to parse a zpr-file into a list of commands.
    /// Can be used by the compiler and ZPRViewer
    /// </summary>
    class ZPRParser
    {
        /// <summary>
        /// Path of the script; set once in the constructor and opened by StartZPR.
        /// </summary>
        string                         m_filename = "";
        List<object>                   m_list     = new List<object>();
        string                         m_basepath = "";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filename">Parses the sourcefile on creation</param>
        public ZPRParser(string filename)
        {
            m_filename = filename;
            m_list     = new List<object>();
            m_basepath = Path.GetDirectoryName(filename);
            // The backslash is added only when there is a directory part. For "C:\mods\hack.zpr"
            // the base is "C:\mods\". For a bare "hack.zpr" it stays empty, and files named by
            // LOGO, README and BLOB then resolve against the working directory.
            if (m_basepath.Length > 0)
            {
                m_basepath = m_basepath + "\\";
            }
        }

        /// <summary>
        /// Returns a list of objects in a zpr-file
        /// </summary>
        public List<object> List
        {
            get
            {
                // Entries are in script order, one per instruction except NOP; comment and blank
                // lines add nothing. Each entry is one of the Objects types, so consumers test the
                // type of every item.
                return m_list;
            }
        }

        /// <summary>
        /// Starts the parsing of the zpr-file
        /// </summary>
        public int StartZPR()
        {
            // Reads the whole script and fills List. Any malformed line throws and ends the parse,
            // so List then holds only the entries before that line.
            int          count = 0;
            string       chCommand = "";
            string       chInstruction = "";
            FileStream   fs = new FileStream(m_filename, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);

            // The reader is closed in finally, so a script that throws leaves no file open.
            try
            {
                // First line must be ZPR1
                // This is the identifier for a zpr-file
                if (sr.ReadLine() != "ZPR1")
                {
                    // The header must match exactly, including case and trailing spaces, so "zpr1" or
                    // "ZPR1 " is rejected.
                    throw new Exception("Not a valid ZPR file.");
                }

                while (!sr.EndOfStream)
                {
                    chCommand = sr.ReadLine();
                    // Empty lines are skipped, and so are lines of only spaces or tabs (the "" case
                    // below). Only a # or ; in the very first column makes a comment.
                    // This check runs before the trim below, so an indented comment line is handled as
                    // an instruction.
                    if (chCommand.Length > 0)
                    {
                        if (chCommand.Substring(0, 1) != "#" && chCommand.Substring(0, 1) != ";")
                        {
                            chCommand       = chCommand.Trim();
                            // The keyword is the text up to the first space and is matched
                            // case-insensitively. The handlers get the trimmed line with its original
                            // case.
                            chInstruction   = chCommand.Split(' ')[0].ToUpper();
                            switch (chInstruction)
                            {
                                case "NOP":
                                case "":
                                    break;
                                case "MOVE":
                                    Move(chCommand);
                                    break;
                                case "COPY":
                                    Copy(chCommand);
                                    break;
                                case "FILL":
                                    Fill(chCommand);
                                    break;
                                case "POKE":
                                    Poke(chCommand);
                                    break;
                                case "LOGO":
                                    Logo(chCommand);
                                    break;
                                case "README":
                                    ReadMe(chCommand); 
                                    break;
                                case "BLOB":
                                    Blob(chCommand);
                                    break;
                                case "INJECT":
                                    Inject(chCommand);
                                    break;
                                case "MATCH_CRC32":
                                    MatchCRC32(chCommand);
                                    break;
                                case "TITLE":
                                    Title(chCommand);
                                    break;
                                case "OUTPUTNAME":
                                    Outputname(chCommand);
                                    break;
                                case "AUTHOR":
                                    Author(chCommand);
                                    break;
                                case "VERSION":
                                    Version(chCommand);
                                    break;
                                case "COMMENT":
                                    Comment(chCommand);
                                    break;
                                default:
                                    // An unrecognised keyword aborts the whole parse rather than being
                                    // skipped.
                                    throw new Exception("Unknown instruction '" + chInstruction + "'");
                            }
                        }
                    }
                }
            }
            finally
            {
                sr.Close();
                fs.Close();
            }
            sr = null;
            fs = null;
            return count;
        }

        /// <summary>
        /// Converts the MATCH_CRC32 instruction into an object and adds it to the list
        /// </summary>
        /// <param name="chCommand">A MATCH_CRC32 instruction</param>
        private void MatchCRC32(string chCommand)
        {
            // Match_Crc32 "AABBCCDD"
            chCommand = chCommand.Substring("MATCH_CRC32".Length);

            // Removing the keyword leaves a leading space, so after the split the quoted value is
            // at index 1, not 0.
            string chKey = chCommand.Split(' ')[1].Trim();

            // Drops the first and last character, the surrounding quotes, and uppercases the rest:
            // a quoted aabbccdd becomes "AABBCCDD". The value stays a string and is not parsed as
            // hex here.
            chKey = chKey.Substring(1, chKey.Length - 2).ToUpper();

            Objects.MatchCRC32 mc = new Objects.MatchCRC32();

            mc.Value = chKey;

            m_list.Add(mc);
        }

        /// <summary>
        /// Converts the move instruction into an object and adds it to the list
        /// </summary>
        /// <param name="chCommand">A move istruction</param>
        private void Move(string chCommand)
        {
            string chFill;
            string chOffset;
            string chLength;
            string chDestOffset;
            int    iOffset;
            int    iLength;
            int    iDestOffset;

            chCommand = chCommand.Substring("MOVE".Length);

            // Four comma-separated fields: fill, source offset, length, destination offset. "MOVE
            // #$00,$100,$20,$400" gives Fill 0, Offset 256, Length 32, DestOffset 1024. Fields are
            // trimmed, so spaces around commas are allowed; a missing field throws
            // IndexOutOfRangeException.
            string[] chParm = chCommand.Split(',');
            chFill        = chParm[0].Trim();
            chOffset      = chParm[1].Trim();
            chLength      = chParm[2].Trim();
            chDestOffset  = chParm[3].Trim();

            byte fill = GetByteValue(chFill);

            iOffset       = GetWord(chOffset);
            iLength       = GetWord(chLength);
            iDestOffset   = GetWord(chDestOffset);

            Objects.Move RTMove = new Objects.Move();

            RTMove.Fill         = fill;
            RTMove.Offset       = iOffset;
            RTMove.DestOffset   = iDestOffset;
            RTMove.Length       = iLength;

            m_list.Add(RTMove);
        }

        /// <summary>
        /// Converts a copy instruction into an object that is added to the list
        /// </summary>
        /// <param name="chCommand">A copy instruction</param>
        private void Copy(string chCommand)
        {
            string chOffset;
            string chLength;
            string chDestOffset;

            chCommand = chCommand.Substring("COPY".Length);

            // Three fields: source offset, length, destination offset. All go through GetWord, so
            // each may be decimal or $-hex.
            string[] chParm = chCommand.Split(',');
            chOffset = chParm[0].Trim();
            chLength = chParm[1].Trim();
            chDestOffset = chParm[2].Trim();

            int offset = GetWord(chOffset);
            int Length = GetWord(chLength);
            int destOffset = GetWord(chDestOffset);

            Objects.Copy rtcopy = new Objects.Copy();
            rtcopy.Length = Length;
            rtcopy.Offset = offset;
            rtcopy.DestOffset = destOffset;

            m_list.Add(rtcopy);
        }

        /// <summary>
        /// Converts a fill instruction into an object and adds it to the list
        /// </summary>
        /// <param name="chCommand">A fill instruction</param>
        private void Fill(string chCommand)
        {
            string chValue;
            string chOffset;
            string chLength;
            int    iOffset;
            int    iLength;

            chCommand = chCommand.Substring("FILL".Length);

            // Fields are value, offset, length: "FILL #$FF,$0,16" gives Value 255, Offset 0,
            // Length 16.
            string[] chParm = chCommand.Split(',');
            chValue         = chParm[0].Trim();
            chOffset        = chParm[1].Trim();
            chLength        = chParm[2].Trim();

            byte fill = GetByteValue(chValue);

            iOffset = GetWord(chOffset);
            iLength = GetWord(chLength);

            Objects.Fill RTfill = new Objects.Fill();

            RTfill.Value  = fill;
            RTfill.Offset = iOffset;
            RTfill.Length = iLength;

            m_list.Add(RTfill);
        }

        /// <summary>
        /// Converts a poke instruction into an object that is added to the list
        /// </summary>
        /// <param name="chCommand">A poke instruction</param>
        private void Poke(string chCommand)
        {
            // Fields are value and offset, trimmed like the other handlers' fields: "POKE
            // #$EA,$1234" gives Value 234, Offset 4660.
            string[] chResult = chCommand.Substring("POKE".Length).Split(',');
            string chValue = chResult[0].Trim();
            string chOffset = chResult[1].Trim();
            byte pokeValue = GetByteValue(chValue);
            int pokeOffset = GetWord(chOffset);

            Objects.Poke RTPoke = new Objects.Poke();
            RTPoke.Offset = pokeOffset;
            RTPoke.Value = pokeValue;

            m_list.Add(RTPoke);
        }

        /// <summary>
        /// Converts a logo instruction to a Logo-object and adds this to the list-object
        /// The instruction reads in a logofile, convert it to raw binary data and adds
        /// it to the object.
        /// </summary>
        /// <param name="chCommand">A logo instruction</param>
        private void Logo(string chCommand)
        {
            chCommand = chCommand.Substring("LOGO".Length);

            // Only the first comma field is used. Quotes are removed, the name is resolved against
            // the script's directory, and the whole file is read into Data.
            string chFile = chCommand.Split(',')[0];
            chFile = chFile.Replace("\"", "");
            chFile = chFile.Trim();

            chFile = m_basepath + chFile;

            FileInfo fi     = new FileInfo(chFile);
            int iSize       = (int)fi.Length;

            BinaryReader br = new BinaryReader(new FileStream(chFile, FileMode.Open, FileAccess.Read));
            byte[] data     = br.ReadBytes(iSize);
            br.Close();

            Objects.Logo logo = new Objects.Logo();
            logo.Data = data;

            m_list.Add(logo);
        }

        /// <summary>
        /// Converts a title-instruction into a title object and adds this object to the list
        /// The title is read from the instruction
        /// </summary>
        /// <param name="chCommand">The "title" instruction</param>
        private void Title(string chCommand)
        {
            chCommand = chCommand.Substring("TITLE".Length);

            // Every double quote is removed; commas stay part of the title.
            string chTitle = chCommand;
            chTitle = chTitle.Replace("\"", "").Trim();

            Objects.Title title = new Objects.Title();
            title.Content = chTitle;

            m_list.Add(title);
        }

        /// <summary>
        /// Converts a (recommended) output name-instruction into a outputname object and adds
        /// this object to the list
        /// </summary>
        /// <param name="chCommand">The "outputname" instruction</param>
        private void Outputname(string chCommand)
        {
            chCommand = chCommand.Substring("OUTPUTNAME".Length);

            // Same rule as TITLE: quotes are removed.
            string chOutputName = chCommand;
            chOutputName = chOutputName.Replace("\"", "").Trim();

            Objects.Outputname outputName = new Objects.Outputname();
            outputName.Content = chOutputName;

            m_list.Add(outputName);
        }
        
        /// <summary>
        /// Converts a author-instruction into a author object and adds
        /// this object to the list
        /// </summary>
        /// <param name="chCommand">The "author" instruction</param>
        private void Author(string chCommand)
        {
            chCommand = chCommand.Substring("AUTHOR".Length);

            // Same rule as TITLE: quotes are removed.
            string chAuthor = chCommand;
            chAuthor = chAuthor.Replace("\"", "").Trim();

            Objects.Author author = new Objects.Author();
            author.Content = chAuthor;

            m_list.Add(author);
        }
        
        /// <summary>
        /// Converts a version-instruction into a version object and adds
        /// this object to the list
        /// </summary>
        /// <param name="chCommand">The "version" instruction</param>
        private void Version(string chCommand)
        {
            chCommand = chCommand.Substring("VERSION".Length);

            // Same rule as TITLE. The version stays free text and is not parsed as a number.
            string chVersion = chCommand;
            chVersion = chVersion.Replace("\"", "").Trim();

            Objects.PatchVersion version = new Objects.PatchVersion();
            version.Content = chVersion;

            m_list.Add(version);
        }
        
        /// <summary>
        /// Converts a comment-instruction into a comment object and adds 
        /// this object to the list.
        /// </summary>
        /// <param name="chCommand">The "comment" instruction</param>
        private void Comment(string chCommand)
        {
            chCommand = chCommand.Substring("COMMENT".Length);

            // Same rule as TITLE: quotes are removed.
            string chComment = chCommand;
            chComment = chComment.Replace("\"", "").Trim();

            Objects.Comment comment = new Objects.Comment();
            comment.Content = chComment;

            m_list.Add(comment);
        }

        /// <summary>
        /// Converts a readme-instruction into a ReadMe object and adds
        /// this object to the list
        /// </summary>
        /// <param name="chCommand">The "readme" instruction</param>
        private void ReadMe (string chCommand)
        {
            chCommand = chCommand.Substring("README".Length);

            string chFile = chCommand.Split(',')[0];
            chFile = chFile.Replace("\"", "");
            chFile = chFile.Trim();

            // Resolved against the script's directory. The file is stored as text, not as bytes
            // like LOGO and BLOB.
            chFile = m_basepath + chFile;

            FileInfo fi     = new FileInfo(chFile);
            int iSize       = (int)fi.Length;

            Objects.ReadMe readme = new Objects.ReadMe();
            readme.Content = System.IO.File.ReadAllText(chFile);

            m_list.Add(readme);
        }

        /// <summary>
        /// Converts a blob instruction into a blob object and adds this object to the list
        /// </summary>
        /// <param name="chCommand">The "blob" instruction</param>
        private void Blob(string chCommand)
        {
            chCommand = chCommand.Substring("BLOB".Length);
            // Fields are the quoted file name and the offset. "BLOB "gfx.bin",$8000" gives Offset
            // 32768 and Data holding all of gfx.bin, read from the script's directory. The file
            // name cannot contain a comma.
            string[] chParm = chCommand.Split(',');
            string   chFile = chParm[0];
            string   chOffset = chParm[1].Trim();
            chFile = chFile.Replace("\"", "");
            int offset = GetWord(chOffset);
            chFile = chFile.Trim();

            chFile = m_basepath+chFile;

            FileInfo fi     = new FileInfo(chFile);
            int      iSize  = (int) fi.Length;

            FileStream    fs  = new FileStream(chFile, FileMode.Open, FileAccess.Read);
            BinaryReader  br  = new BinaryReader(fs);
            byte[] data       = br.ReadBytes(iSize);

            Objects.Blob rt_blob = new Objects.Blob();
            rt_blob.Offset = offset;
            rt_blob.Data = data;
            m_list.Add(rt_blob);
            br.Close();
            fs.Close();
        }

        /// <summary>
        /// Converts a inject instruction into a inject object and adds this object to the list
        /// </summary>
        /// <param name="chCommand">The "inject" instruction</param>
        private void Inject(string chCommand)
        {
            chCommand = chCommand.Substring("INJECT".Length);

            // Fields are value, offset, length, in the same order as FILL.
            string[] chParm = chCommand.Split(',');
            string chValue = chParm[0].Trim();
            string chOffset = chParm[1].Trim();
            string chLength = chParm[2].Trim();

            byte inject = GetByteValue(chValue);
            int  offset = GetWord(chOffset);
            int  length = GetWord(chLength);

            Objects.Inject rt_inject = new Objects.Inject();
            rt_inject.Offset = offset;
            rt_inject.Value = inject;
            rt_inject.Length = length;

            m_list.Add(rt_inject);
        }

        /// <summary>
        /// Converts a value (0-FFFF or $0000-$FFFF) into a word
        /// Negative values are not supported
        /// </summary>
        /// <param name="Input">Input can be in the form of 0-FFFF or $0000-$FFFF</param>
        /// <returns>A word with the value</returns>
        private int GetWord(string Input)
        {
            // A leading $ selects hex; anything else is parsed as decimal, so "$1F" and "31" both
            // give 31. Empty input throws from Substring, so every numeric field must have text.
            int iValue = 0;
            // Hex value
            if (Input.Substring(0, 1) == "$")
            {
                Input = Input.Replace("$", "");
                iValue = int.Parse(Input, System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                iValue = Convert.ToInt32(Input);
            }
            return iValue;
        }

        /// <summary>
        /// Converts a value (decimal or $-prefixed hex, with an optional starting #) into a byte
        /// Negative values are not supported
        /// </summary>
        /// <param name="input">input can be in the form of #0-#255 or #$00-#$FF</param>
        /// <returns>A byte with the value</returns>
        private byte GetByteValue(string input)
        {
            byte value = 0;
            // Every # is removed, not just a leading one, so "#$1F", "$1F" and "#31" all give 31.
            string chValue = input.Replace("#", "");
            // hex value
            if (chValue.Substring(0, 1) == "$")
            {
                chValue = chValue.Replace("$", "");
                value = byte.Parse(chValue, System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                // Both paths throw OverflowException for values above 255.
                value = Convert.ToByte(chValue);
            }
            return value;
        }

    }
}
