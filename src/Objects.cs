namespace ZappRToolkit.Objects
{
    /// <summary>
    /// No operation.
    /// </summary>
    class Nop
    {
    }

    /// <summary>
    /// Writes one byte at Offset.
    /// </summary>
    class Poke
    {
        public byte Value { get; set; }
        public int Offset { get; set; }
    }

    /// <summary>
    /// Fills Length bytes from Offset with Value.
    /// </summary>
    class Fill
    {
        public byte Value { get; set; }
        public int Offset { get; set; }
        public int Length { get; set; }
    }

    /// <summary>
    /// Inserts Length bytes of Value at Offset.
    /// </summary>
    class Inject
    {
        public byte Value { get; set; }
        public int Offset { get; set; }
        public int Length { get; set; }
    }

    /// <summary>
    /// Copies Length bytes from Offset to DestOffset.
    /// </summary>
    class Copy
    {
        public int Offset { get; set; }
        public int DestOffset { get; set; }
        public int Length { get; set; }
    }

    /// <summary>
    /// Moves Length bytes from Offset to DestOffset, leaving Fill behind.
    /// </summary>
    class Move
    {
        public byte Fill { get; set; }
        public int Offset { get; set; }
        public int DestOffset { get; set; }
        public int Length { get; set; }
    }

    /// <summary>
    /// Writes Data at Offset.
    /// </summary>
    class Blob
    {
        public int Offset { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// The raw bytes of the patch's logo image.
    /// </summary>
    class Logo
    {
        public byte[] Data { get; set; }
    }

    class Title
    {
        public string Content { get; set; }
    }

    class Outputname
    {
        public string Content { get; set; }
    }

    class PatchVersion
    {
        public string Content { get; set; }
    }

    class Author
    {
        public string Content { get; set; }
    }

    class Comment
    {
        public string Content { get; set; }
    }

    class ReadMe
    {
        public string Content { get; set; }
    }

    /// <summary>
    /// The CRC32 that the file to patch must have, as upper-case hex text.
    /// </summary>
    class MatchCRC32
    {
        public string Value { get; set; }
    }
}
