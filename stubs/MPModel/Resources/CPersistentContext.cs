// Stand-in for MPModel's CPersistentContext (the outside MPModel library can't be had here).
namespace MPModel.Resources
{
    public static class CPersistentContext
    {
        /// <summary>
        /// Milliseconds the USB spy listener keeps relaying data after a stop was asked.
        /// </summary>
        public static int StopSpyTimeout = 5000;
    }
}
