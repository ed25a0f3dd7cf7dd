using System;

namespace ZappRToolkit.Extensions
{
    /// <summary>
    /// String helpers used by the compiler's instruction parser.
    /// </summary>
    static class StringExtensions
    {
        /// <summary>
        /// Returns the first character as a string: "#$1F" gives "#".
        /// </summary>
        public static string firstChar(this string value)
        {
            return value.Substring(0, 1);
        }

        /// <summary>
        /// Returns the string without its first character: "#$1F" gives "$1F".
        /// </summary>
        public static string stripFirstChar(this string value)
        {
            return value.Substring(1);
        }

        /// <summary>
        /// True when the text parses as a decimal byte (0-255).
        /// </summary>
        public static bool isByte(this string value)
        {
            byte tmp;
            return Byte.TryParse(value, out tmp);
        }
    }
}
