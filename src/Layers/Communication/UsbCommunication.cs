/*
 * USB form of the communication layer. Connect builds a synchronous communicator, registers the
 * device owner with UsbCommandFactory and opens the device with the settings from the connection
 * arguments. Disconnect closes through the same communicator. Download tunnels, command sends and
 * uploads are handed to the USB and communication command factories.
 */
using MPModel;
using MPModel.Interfaces;
using NORRILIA.Commands.Communication.Usb;
using NORRILIA.Enums;
using NORRILIA.Enums.Communication;
using NORRILIA.Factories;
using NORRILIA.Factories.Commands.Usb;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Tools;

namespace NORRILIA.Layers.Communication
{
    internal class UsbCommunication : AbstractCommunication
    {
        private const string           _id           = "UsbCommunicationId";
        /// <summary>
        /// A new communicator is created by each Connect and reused by the next Disconnect; it
        /// stays null until the first Connect.
        /// </summary>
        private       ISynchCommunicator _communicator = null;
        /// <summary>
        /// The default is always replaced by the constructor's argument.
        /// </summary>
        private readonly EmpDevice       _device       = EmpDevice.Mp007;

        public UsbCommunication(EmpDevice device)
        {
            _device = device;
        }

        public override EmpDevice InterfaceOwner
        {
            get { return _device;  }
        }

        public override string Id
        {
            get { return _id; }
        }

        public override ECommunicationType Type
        {
            get { return ECommunicationType.Usb; }
        }

        public override void InitializeDownloadMode(EDownloadMode downloadMode)
        {
            base.InitializeDownloadMode(downloadMode);

            // DownloadMode is read after the base call has stored the new mode.
            UsbCommandFactory.InitializeDownloadMode(DownloadMode);
        }

        public override ICommunicationResult AsyncSendCommand(string command, System.Action<ICommunicationResult> callbackAction)
        {
            return CommunicationCommandFactory.AsyncSendCommand(command, Type, callbackAction);
        }

        public override ICommunicationResult AsyncUpload(string file, int target, System.Action<ICommunicationResult> callbackAction)
        {
            return CommunicationCommandFactory.AsyncUploadBytes(file, target, Type, callbackAction);
        }

        public override ICommunicationResult OpenDownload()
        {
            var command = UsbCommandFactory.OpenDownloadTunnel();
            return command.Execute();
        }

        public override ICommunicationResult CloseDownload()
        {
            var command = UsbCommandFactory.CloseDownloadTunnel();
            return command.Execute();
        }

        public override ICommunicationResult Connect(IConnectionEventArgs args)
        {
            // Null args leads to the null return below, while args of any other type makes this
            // cast throw out of Connect.
            var eventArgs = (UsbConnectionEventArgs)args;
            if (eventArgs == null) return null;
            
            _communicator = SynchCommunicatorTools.CreateSynchCommunicator(this, false);
            // The owner is registered before Open runs, so the factory already has it when the
            // device is opened.
            UsbCommandFactory.SetInterfaceOwner(InterfaceOwner);

            var command = UsbCommandFactory.Open(_communicator, eventArgs.Setting);
            var result = command.Execute();

            // A null result or an error leaves State unchanged.
            if (result != null && !result.HasError)
                State = ECommunicationState.Connected;

            return result;
        }

        public override ICommunicationResult Disconnect()
        {
            // Closes the communicator from the last Connect, which is still null if Connect never
            // ran.
            var command = UsbCommandFactory.Close(_communicator);
            var commandResult = command.Execute();

            // State becomes Disconnected whatever the close returned.
            State = ECommunicationState.Disconnected;

            return commandResult;
            
        }


       
    }
}
