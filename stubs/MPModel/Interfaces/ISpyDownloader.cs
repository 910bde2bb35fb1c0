// Stand-in for MPModel's ISpyDownloader (the outside MPModel library can't be had here).
namespace MPModel.Interfaces
{
    /// <summary>
    /// The spy stream of a unit.
    /// </summary>
    public interface ISpyDownloader
    {
        void CreateSpySocket(CThreadDataClient client);
        void FreeSpySocket();
        byte[] GetDataStreaming(int maxSize, ref bool isSocketClosed, ref int size);
        void FreeReceptionSocket();
    }
}
