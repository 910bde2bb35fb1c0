/*
 * Adds an emulated WLAN association step before the inherited TCP connect. Connect runs the
 * emulated open for the given SSID and key, and runs the TCP connect only when that step reports
 * no error. Type reports WlanEmulator, so inherited sends and uploads still go through the TCP
 * factory. Interface properties and Scan come from the WLan command factory. A subscription made
 * in the constructor watches communication state messages and runs the TCP disconnect when a WLan
 * Disconnected message arrives; the finalizer disposes that subscription.
 */
using System;
using NORRILIA.Commands.Communication;
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Commands.Communication.Tcp;
using NORRILIA.Commands.Communication.WLan;
using NORRILIA.Enums;
using NORRILIA.Enums.Communication;
using NORRILIA.Factories.Commands.Tcp;
using NORRILIA.Factories.Commands.WLan;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Layers.Models;
using NORRILIA.Tools;

namespace NORRILIA.Layers.Communication
{
	internal class WLanCommunicationEmulator : TcpCommunication
	{
		#region fields
		/// <summary>
		/// Hides the base constant; the Id override below returns this value.
		/// </summary>
		private const string Identifier = "WLanCommunicationId";
		private IDisposable _stateMessageSubscriber;
		#endregion fields

		#region constructors
        public WLanCommunicationEmulator(EmpDevice device) : base(device)
		{
			// The returned token is kept so the finalizer can end the subscription.
			_stateMessageSubscriber = MpEventAggregator.Subscribe<CommunicationStateMessage>(OnCommunicationStateMessageReceived);
		}

		~WLanCommunicationEmulator()
		{
			_stateMessageSubscriber.Dispose(); 
			_stateMessageSubscriber = null;
		}
		#endregion constructors

		#region private methods
		private void OnCommunicationStateMessageReceived(CommunicationStateMessage message)
		{
			if (message.CommunicationType != ECommunicationType.WLan) { return; }
			// Both filters must pass: the message must report type WLan, not WlanEmulator, and
			// state Disconnected.
			if (message.State != CommunicationState.Disconnected) { return; }
			OnCommunicationLost();
		}

		private void OnCommunicationLost()
		{
			// Calls the TCP Disconnect directly, which closes the remote-order tunnel and sets
			// State to Disconnected.
			base.Disconnect();
		}
		#endregion private methods

		#region public properties
		public override string InterfaceDescription {
			get { return WLanCommandFactory.GetInterfaceDescription(); }
		}

		public override string InterfaceType {
			get { return WLanCommandFactory.GetNetWorkInterfaceType(); }
		}

		public override string InterfaceName {
			get { return WLanCommandFactory.GetProfileName(); }
		}

		public override string InterfaceSpeed {
			get { return WLanCommandFactory.GetNetWorkInterfaceSpeed(); }
		}
		 
		public override string Id
		{
			get { return Identifier; }
		}

		public override ECommunicationType Type
		{
			get { return ECommunicationType.WlanEmulator; }
		}
		#endregion public properties

		#region public methods
		/// <summary>
		/// Initialize <see cref="WLanCommunicationEmulator"/>
		///  SSID parameter allows you to choose the access point to connect to 
		///  Key is used to connect to the access point 
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public override ICommunicationResult Connect(IConnectionEventArgs args)
		{
		    WlanConnectionEventArgs wargs = null;
            ICommunicationResult result = null;
			// The cast throws InvalidCastException for other argument types; null arguments return
			// null.
			if (args != null) { wargs = (WlanConnectionEventArgs)args; }
		    if (wargs == null) { return null; }

            var wlanCommand = WLanCommandFactory.EmulateOpen(wargs.Ssid, wargs.Key);
		    var wlanResult = wlanCommand.Execute();

		    // A null WLAN result skips the TCP connect and returns null.
		    if (wlanResult != null)
		    {
                if (wlanResult.HasError) { result = wlanResult; }
                else
                { result = base.Connect(args); }

                // Sets Connected when there is no error, even if the TCP state is not Success.
                if (!result.HasError)
                { State = ECommunicationState.Connected; }
		    }

		    return result;
        }

        public override ICommunicationResult Scan()
		{
			AbstractCommunicationCommand command = WLanCommandFactory.EmulateScan();
		    return command.Execute();
		}
		#endregion public methods
	}
}
