// Stand-in for MPModel's CThreadDataClient (the outside MPModel library can't be had here).
using MPModel.Interfaces;

namespace MPModel
{
    /// <summary>
    /// What a spy download thread works with.
    /// </summary>
    public class CThreadDataClient
    {
        public ISpyDownloader SpyDownloader { get; set; }
    }
}
