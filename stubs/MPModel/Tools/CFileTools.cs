// Stand-in for MPModel's CFileTools (the outside MPModel library can't be had here).
using System;
using System.IO;

namespace MPModel.Tools
{
    /// <summary>
    /// Appends traces to log files.
    /// </summary>
    public static class CFileTools
    {
        /// <summary>
        /// The file TraceError appends to.
        /// </summary>
        public static string ErrorLogPath = "MPModelErrors.log";

        public static void TraceError(Exception ex)
        {
            TraceLog(string.Format("[{0:O}] {1}\r\n", DateTime.Now, ex), ErrorLogPath);
        }

        public static void TraceLog(string text, string path)
        {
            File.AppendAllText(path, text);
        }
    }
}
