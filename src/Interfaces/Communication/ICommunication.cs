/*
 * One communication interface of a device. It exposes descriptive strings, its owner model,
 * transport type, download mode and connection state. It also offers connect, disconnect, download
 * open and close, and scan operations. The asynchronous send and upload methods take a callback
 * that receives a result, and each also returns a result directly.
 */
using NORRILIA.Enums;
using NORRILIA.Enums.Communication;
using NORRILIA.Interfaces.Commands;

namespace NORRILIA.Interfaces.Communication
{
    public interface ICommunication : IDeviceInterface
    {
        EmpDevice InterfaceOwner { get; }
        string InterfaceDescription { get; }
        string InterfaceType { get; }
        string InterfaceName { get; }
        string InterfaceSpeed { get; }
        ICommunicationResult Connect(IConnectionEventArgs args);
        ICommunicationResult Disconnect();
        ICommunicationResult OpenDownload();
        ICommunicationResult CloseDownload();
        ECommunicationType Type { get; }
        EDownloadMode DownloadMode { get; }
        void InitializeDownloadMode(EDownloadMode downloadMode);
        ECommunicationState State { get; }
        ICommunicationResult AsyncSendCommand(string command, System.Action<ICommunicationResult> callbackAction);
        ICommunicationResult Scan();
        ICommunicationResult AsyncUpload(string file, int target, System.Action<ICommunicationResult> callbackAction);
    }
}
