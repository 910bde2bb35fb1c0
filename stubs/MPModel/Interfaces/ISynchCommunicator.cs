// Stand-in for MPModel's ISynchCommunicator (the outside MPModel library can't be had here).
namespace MPModel.Interfaces
{
    /// <summary>
    /// A synchronous link to a unit: text orders with their reply line, raw data, and the unit's
    /// output read back in pieces.
    /// </summary>
    public interface ISynchCommunicator
    {
        string Settings { get; }
        int ReadTimeout { get; set; }
        int WriteTimeout { get; set; }
        void Open(string setting);
        void Close();
        void SendStringWithoutAnswer(string message);
        string SendStringWithNoLog(string message);
        void SendRawData(byte[] data);
        void CreateSocketUsb();
        byte[] GetDataRemote(int maxSize, ref int size);
        void FreeSocketUsb();
    }
}
