namespace ZappRToolkit
{
    /// <summary>
    /// Record opcodes of a ZPC patch, as Compiler writes them and ZPCParser reads them.
    /// </summary>
    enum OPCODES : byte
    {
        NOP = 0x00,
        POKE = 0x01,        // value, 4-byte offset
        INJECT = 0x03,
        FILL = 0x04,
        COPY = 0x06,
        MOVE = 0x07,
        POKE_S = 0x11,      // value, 1-byte offset
        BLOB = 0xA2,
        TITLE = 0xA3,
        AUTHOR = 0xA4,
        VERSION = 0xA5,
        COMMENT = 0xAF,     // 4-byte length
        COMMENT_S = 0xB0,   // 1-byte length
        LOGO = 0xB1,
        README = 0xB2,
        OUTPUTNAME = 0xFD,
        EOF = 0xFF
    }
}
