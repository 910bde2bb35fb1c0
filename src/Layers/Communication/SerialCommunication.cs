/*
 * Serial-port form of the communication layer. The main connection opens and closes serial port 1
 * through SerialCommandFactory, the download channel uses port 2, and command sends and uploads go
 * through CommunicationCommandFactory tagged with the Serial type.
 */
using System;
using NORRILIA.Commands.Communication;
using NORRILIA.Enums;
using NORRILIA.Enums.Communication;
using NORRILIA.Factories;
using NORRILIA.Factories.Commands.Serial;
using NORRILIA.Interfaces.Communication;

namespace NORRILIA.Layers.Communication
{
    public class SerialCommunication : AbstractCommunication
    {
        private const string _id = "SerialCommunicationId";
        /// <summary>
        /// The default is always replaced, because the only constructor assigns the device it is
        /// given.
        /// </summary>
        private readonly EmpDevice _device = EmpDevice.VirtualDevice;

        public SerialCommunication(EmpDevice device)
        {
            _device = device;
        }

        public override EmpDevice InterfaceOwner
        {
            get { return _device; }
        }

        public override string Id
        {
            get { return _id; }
        }

        public override ECommunicationType Type
        {
            get { return ECommunicationType.Serial; }
        }

        /// <summary>
        /// The base call stores the mode first, so DownloadMode already holds the new value when it
        /// is passed on to the factory.
        /// </summary>
        public override void InitializeDownloadMode(EDownloadMode downloadMode)
        {
            base.InitializeDownloadMode(downloadMode);

            SerialCommandFactory.InitializeDownloadMode(DownloadMode);
        }
    
        public override ICommunicationResult Connect(IConnectionEventArgs args)
        {
            var command = SerialCommandFactory.OpenPort(1);
            var result = command.Execute();
            // A failed open leaves State unchanged.
            if (result.State == ECommunicationResult.Success) State = ECommunicationState.Connected;
            return result;
        }

        public override ICommunicationResult Disconnect()
        {
            var command = SerialCommandFactory.ClosePort(1);
            var result = command.Execute();
            // State becomes Disconnected whatever the close returned; a failed close is visible
            // only in the returned result.
            State = ECommunicationState.Disconnected;
            
            return result;
        }

        public override ICommunicationResult AsyncSendCommand(string command, Action<ICommunicationResult> callbackAction)
        {
            return CommunicationCommandFactory.AsyncSendCommand(command, Type, callbackAction);
        }

        public override ICommunicationResult AsyncUpload(string file, int target, Action<ICommunicationResult> callbackAction)
        {
            return CommunicationCommandFactory.AsyncUploadBytes(file, target, Type, callbackAction);
        }

        public override ICommunicationResult OpenDownload()
        {
            // Port 2 is the download channel, separate from port 1, which Connect uses.
            var command = SerialCommandFactory.OpenPort(2);
            return command.Execute();
        }

        public override ICommunicationResult CloseDownload()
        {
            var command = SerialCommandFactory.ClosePort(2);
            return command.Execute();
        }
    }
}
