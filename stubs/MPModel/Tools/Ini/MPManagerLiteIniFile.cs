// Stand-in for MPModel's MPManagerLiteIniFile (the outside MPModel library can't be had here).
using System;

namespace MPModel.Tools.Ini
{
    [Flags]
    public enum EMp007DebugMode
    {
        None = 0,
        BytesRead = 1,
        BinaryData = 2
    }

    /// <summary>
    /// The application's settings read by the spy listeners; the caller sets them.
    /// </summary>
    public sealed class MPManagerLiteIniFile
    {
        private static readonly MPManagerLiteIniFile TheInstance = new MPManagerLiteIniFile();

        public static MPManagerLiteIniFile Instance
        {
            get { return TheInstance; }
        }

        public EMp007DebugMode Mp007DebugMode { get; set; }

        public string MpsdkDebugPath { get; set; }
    }
}
