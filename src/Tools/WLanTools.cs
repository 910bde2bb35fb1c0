/*
 * Extension helpers for WLAN data: hex encoding of a string and text decoding of a native SSID.
 */
using System.Text;
using NORRILIA.Enums.Communication.WLan;
using NativeWifi;

namespace NORRILIA.Tools
{
    internal static class WLanTools
    {
        public static string ConvertStringToHex(this string asciiString)
        {
            string hex = "";
            foreach (char c in asciiString)
            {
                // Uses lowercase digits with at least two per char: "AB" gives "4142", while 'ā'
                // (U+0101) gives "101".
                hex += string.Format("{0:x2}", (int)c);
            }
            return hex;
        }

        public static string GetStringForSsid(Wlan.Dot11Ssid ssid)
        {
            // Only the first SSIDLength bytes are decoded, and the ASCII decoder turns bytes above
            // 0x7F into '?'.
            return Encoding.ASCII.GetString(ssid.SSID, 0, (int)ssid.SSIDLength);
        }

    }
}
