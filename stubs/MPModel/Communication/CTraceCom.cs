// Stand-in for MPModel's CTraceCom (the outside MPModel library can't be had here).
using System.Diagnostics;

namespace MPModel.Communication
{
    /// <summary>
    /// Communication trace, written to the trace listeners.
    /// </summary>
    public static class CTraceCom
    {
        public static void WriteLine(string text)
        {
            Trace.WriteLine(text, "Com");
        }
    }
}
