/*
 * Wi-Fi form of the TCP communication layer. Connect first joins the requested network through
 * WLanCommandFactory and only then lets TcpCommunication open its connection; Disconnect closes
 * the TCP side before leaving the network. A subscription to CommunicationStateMessage, held from
 * construction until finalization, closes the TCP side whenever a WLAN Disconnected message is
 * published. Interface details come from the factory's shared interface, not from this object.
 */
using System;
using NORRILIA.Commands.Communication;
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Enums;
using NORRILIA.Enums.Communication;
using NORRILIA.Factories.Commands.WLan;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Tools;

namespace NORRILIA.Layers.Communication
{
    internal class WLanCommunication : TcpCommunication
    {
        private const string  Identifier = "WLanCommunicationId";
        /// <summary>
        /// Handle returned by MpEventAggregator.Subscribe; disposing it ends the subscription.
        /// </summary>
        private       IDisposable _stateMessageSubscriber;

        ~WLanCommunication()
        {
            _stateMessageSubscriber.Dispose();
            _stateMessageSubscriber = null;
        }

        public WLanCommunication(EmpDevice device) :  base(device)
        {
            _stateMessageSubscriber =
                MpEventAggregator.Subscribe(new Action<CommunicationStateMessage>(OnCommunicationStateMessageReceived));
        }

        private void OnCommunicationStateMessageReceived(CommunicationStateMessage message)
        {
            // Messages from other transports, and WLAN messages other than Disconnected, are
            // ignored.
            if (message.CommunicationType != ECommunicationType.WLan) return; 
            if (message.State != CommunicationState.Disconnected) return;

            OnCommunicationLost();
        }

        private void OnCommunicationLost()
        {
            // Only the TCP side is closed here; the Wi-Fi connection itself is left to the
            // factory.
            base.Disconnect();
        }

        public override string InterfaceDescription
        {
            // Empty when the adapter is not connected, as with the three properties below.
            get { return WLanCommandFactory.GetInterfaceDescription(); }
        }

        public override string InterfaceType
        {
            get { return WLanCommandFactory.GetNetWorkInterfaceType(); }
        }

        public override string InterfaceName
        {
            get { return WLanCommandFactory.GetProfileName(); }
        }

        public override string InterfaceSpeed
        {
            get { return WLanCommandFactory.GetNetWorkInterfaceSpeed(); }
        }

        public override string Id
        {
            get { return Identifier; }
        }

        public override ECommunicationType Type
        {
            get { return ECommunicationType.WLan; }
        }

        public override ICommunicationResult Connect(IConnectionEventArgs args)
        {
            WlanConnectionEventArgs eventArgs = null;

            if(args != null)
            {
                // A direct cast, so args of another type throws instead of returning null.
                eventArgs = (WlanConnectionEventArgs)args;
            }

            ICommunicationResult result = null;

            if (eventArgs == null) return null;
            
            var command = WLanCommandFactory.Open(eventArgs.Ssid, eventArgs.Key);
            var commandResult = command.Execute();

            if (commandResult != null)
            {
                // A Wi-Fi failure is returned unchanged without any TCP attempt; otherwise the TCP
                // connect, given the same args, decides the result.
                result = commandResult.HasError ? commandResult : base.Connect(args);
                if (!result.HasError)
                    State = ECommunicationState.Connected;
            }

            return result;
        }

        public override ICommunicationResult Disconnect()
        {
            // The TCP side is closed first, before the Wi-Fi connection is dropped.
            base.Disconnect();

            var command = WLanCommandFactory.Close();
            var result = command.Execute();

            // State becomes Disconnected whatever the Wi-Fi close returned.
            State = ECommunicationState.Disconnected;

            return result;
        }

        /// <summary>
        /// Found networks arrive as a published WlanScanMessage, not in the returned result, whose
        /// state follows the adapter's connection state.
        /// </summary>
        public override ICommunicationResult Scan()
        {
            var command = WLanCommandFactory.Scan();
            return command.Execute();
        }
    }
}
