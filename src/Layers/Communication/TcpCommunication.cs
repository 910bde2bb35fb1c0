/*
 * Implements a TCP channel for one device by running commands built by the static
 * TcpCommandFactory. Connect optionally changes the device IP address, sets the factory's
 * interface owner and opens the remote-order tunnel, and marks the channel Connected only on
 * Success. Disconnect closes that tunnel and marks the channel Disconnected whatever the result.
 * Sends and uploads go through CommunicationCommandFactory with this instance's Type, so a
 * subclass that overrides Type changes the routing. The interface description properties return
 * empty strings here, and Scan throws NotImplementedException.
 */
using System;
using NORRILIA.Enums;
using NORRILIA.Enums.Communication;
using NORRILIA.Factories;
using NORRILIA.Factories.Commands.Tcp;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Layers.Models;

namespace NORRILIA.Layers.Communication
{
    internal class TcpCommunication : AbstractCommunication
    {
        /// <summary>
        /// Id returns this value; subclasses override Id to report their own.
        /// </summary>
        private const string Identifier = "TcpCommunicationId";
		/// <summary>
		/// Protected so subclasses can read the owner; the constructor always replaces the
		/// VirtualDevice default.
		/// </summary>
		protected EmpDevice Device = EmpDevice.VirtualDevice;

		public TcpCommunication(EmpDevice device)
        {
            Device = device;
        }

		public override EmpDevice InterfaceOwner
		{
			get { return Device; }
		}

		public override string InterfaceDescription {
			get { return string.Empty; }
		}

		public override string InterfaceType {
			get { return string.Empty; }
		}

		public override string InterfaceName {
			get { return string.Empty; }
		}

		public override string InterfaceSpeed {
			get { return string.Empty; }
		}

		public override string Id
		{
			get { return Identifier; }
		}

		public override void InitializeDownloadMode(EDownloadMode downloadMode)
        {
            base.InitializeDownloadMode(downloadMode);
            // Runs after the base call and forwards the DownloadMode property, not the argument,
            // to the shared static factory.
            TcpCommandFactory.InitializeDownloadMode(DownloadMode);
        }

		public override ECommunicationType Type
        {
            get { return ECommunicationType.Tcp; }
        }

		public override ICommunicationResult Connect(IConnectionEventArgs args)
		{
		    TcpConnectionEventArgs cargs = null;
		    // The cast throws InvalidCastException for any other argument type; null arguments
		    // make Connect return null without running a command.
		    if (args != null) { cargs = (TcpConnectionEventArgs)args; }
		    if (cargs == null) { return null; }

		    // A null or blank address skips the change; the change command's result is ignored.
		    if (!string.IsNullOrWhiteSpace(cargs.IpAddress))
		    {
                var changeIpCommand = TcpCommandFactory.ChangeDeviceIpAddress(cargs.IpAddress);
                changeIpCommand.Execute();
		    }

			// The factory is static, so the owner is stored on it before the tunnel command is
			// built.
			TcpCommandFactory.SetInterfaceOwner(InterfaceOwner);
		    var command = TcpCommandFactory.OpenRemoteOrderTunnel();
            var result = command.Execute();

		    // Any state other than Success leaves State unchanged.
		    if(result.State == ECommunicationResult.Success)
		    { State = ECommunicationState.Connected; }

		    return result;
		}

		public override ICommunicationResult OpenDownload()
        {
            var download = TcpCommandFactory.OpenDownloadTunnel();
            return download.Execute();
	    }

		public override ICommunicationResult CloseDownload()
		{
            var download = TcpCommandFactory.CloseDownloadTunnel();
            return download.Execute();
		}

        public override ICommunicationResult Disconnect()
        {
            var disconnect = TcpCommandFactory.CloseRemoteOrderTunnel();
            var result = disconnect.Execute();
            // Set even when closing the tunnel fails.
            State = ECommunicationState.Disconnected;
            return (result);
        }

        public override ICommunicationResult AsyncSendCommand(string command, Action<ICommunicationResult> callbackAction)
        {
            // Type is virtual, so a subclass's override decides which factory
            // CommunicationCommandFactory uses.
            return (CommunicationCommandFactory.AsyncSendCommand(command, Type, callbackAction));
        }

        public override ICommunicationResult Scan()
        {
            throw new NotImplementedException();
        }

		public override ICommunicationResult AsyncUpload(string file, int target, Action<ICommunicationResult> callbackAction)
		{
			return (CommunicationCommandFactory.AsyncUploadBytes(file, target, Type, callbackAction));
		}
    }
}
