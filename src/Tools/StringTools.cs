/*
 * Hex text conversions. HEX2ASCII reads consecutive two-digit hex pairs and turns each one into a
 * char. ASCIITOHex encodes a string as UTF-8 and writes each byte as two uppercase hex digits. The
 * CharString overloads write each char or byte as two uppercase digits with no separators.
 */
using System;
using System.Globalization;
using System.Text;

namespace NORRILIA.Tools
{
    public class StringTools
    {
        public static string HEX2ASCII(string hexString)
        {
            var ascii = new StringBuilder();
            var i = hexString.Length;

            // The loop stops once fewer than two digits remain, so a trailing odd digit is
            // ignored: "4142F" gives "AB". An empty input gives an empty string, and a non-hex
            // pair makes int.Parse throw.
            for (var y = 0; y <= i - 2; y += 2)
            {
                ascii.Append(Convert.ToChar(int.Parse(hexString.Substring(y, 2), NumberStyles.HexNumber)));
            }

            return ascii.ToString();
        }

        public static string ASCIITOHex(string ascii)
        {
            var sb = new StringBuilder();
            // Characters outside ASCII become several bytes: "é" gives "C3A9", not a single pair.
            var sbytes = Encoding.UTF8.GetBytes(ascii);
            foreach (var b in sbytes)
                sb.AppendFormat("{0:X2}", b);

            return sb.ToString();
        }

        public static string CharString(char[] charArray)
        {
            var arrayToStr = new StringBuilder();
            foreach (var item in charArray)
            {
                arrayToStr.AppendFormat("{0:X2}", (byte)item);
            }

            return arrayToStr.ToString();
        }

        public static string CharString(byte[] charArray)
        {
            var arrayToStr = new StringBuilder();
            foreach (var item in charArray)
            {
                arrayToStr.AppendFormat("{0:X2}", item);
            }

            return arrayToStr.ToString();
        }
    }
}
