/*
 * Reads a fixed-width, zero-padded text field from a byte buffer: zero bytes are skipped anywhere
 * in the field, each other byte becomes one char, and characters above 0x7F are removed.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace UniversalConnect.StdCommands
{
    internal class GsmStringParam
    {
        public static string Decode(Byte[] input, int start, int lenght)
        {
            StringBuilder sb = new StringBuilder();
            // Bytes map one-to-one to chars, so 0x41 0x00 0x42 gives "AB".
            for (int i = start; i < lenght + start; i++)
            {
                if (input[i] != 0)
                {
                    sb.Append((char)input[i]);
                }
            }
            return RemoveNonASCIIchars(sb.ToString());
        }

        private static string RemoveNonASCIIchars(string input)
        {
            string pattern = @"[^\x00-\x7F]";
            return Regex.Replace(input, pattern, string.Empty);
        }
    }
}
