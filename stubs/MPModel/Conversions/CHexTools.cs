// Stand-in for MPModel's CHexTools (the outside MPModel library can't be had here).
using System;
using System.Globalization;
using System.Text;

namespace MPModel.Conversions
{
    /// <summary>
    /// Hex and bit text conversions: two uppercase digits a byte.
    /// </summary>
    public static class CHexTools
    {
        public static byte[] ConvertHexStringToBytes(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
            }
            return bytes;
        }

        public static string ConvertBytesToHexString(this byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The eight bits of each byte, most significant first, bytes separated by a space.
        /// </summary>
        public static string ConvertBytesToBitString(this byte[] bytes)
        {
            var parts = new string[bytes.Length];
            for (var i = 0; i < bytes.Length; i++)
            {
                parts[i] = Convert.ToString(bytes[i], 2).PadLeft(8, '0');
            }
            return string.Join(" ", parts);
        }

        public static int HexToInt(string hex)
        {
            return int.Parse(hex, NumberStyles.HexNumber);
        }

        public static string IntToHex(int value)
        {
            return value.ToString("X");
        }

        public static string LongToHex(long value)
        {
            return value.ToString("X");
        }
    }
}
