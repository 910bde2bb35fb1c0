/*
 * Builds WLanCommand objects whose Send delegates run on one shared, lazily created instance. That
 * instance joins a Wi-Fi network through the first native WLAN interface, scans for networks or
 * disconnects, and also offers an emulated connect and scan that never touch the adapter. The
 * WlanClient, the chosen interface and the last requested SSID live in fields of that single
 * instance, so Connect or ScanNetwork must run before Disconnect or the static Get queries can
 * find an interface. Each outcome is returned as a WLanCommandResult and also published on
 * MpEventAggregator as a CommunicationStateMessage or WlanScanMessage. While a connect
 * subscription is active, a native disconnect notification is published as a Disconnected state
 * too.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using NORRILIA.Commands.Communication;
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Commands.Communication.WLan;
using NORRILIA.Enums;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Resources.Communication;
using NORRILIA.Tools;
using NativeWifi;

namespace NORRILIA.Factories.Commands.WLan
{
    public sealed class WLanCommandFactory
    {
        /// <summary>
        /// Upper bound in milliseconds for the connect and disconnect polling loops; with the 100
        /// ms sleep each loop checks the adapter state about 300 times before giving up.
        /// </summary>
        private const int Timeout = 30000;
        /// <summary>
        /// Lazy with its default mode creates the instance once, on the first read of Instance,
        /// even if several threads read it at once.
        /// </summary>
        private readonly static Lazy<WLanCommandFactory> Lazy = new Lazy<WLanCommandFactory>();
        /// <summary>
        /// Created on the first Connect or ScanNetwork and reused afterwards.
        /// </summary>
        private WlanClient _client;
        /// <summary>
        /// The first interface the client reports, kept for every later call; it stays null until
        /// Connect or ScanNetwork has run.
        /// </summary>
        private WlanClient.WlanInterface _wlanInterface;
        /// <summary>
        /// Last SSID passed to Connect or EmulateConnect, used as the Sender of scan and disconnect
        /// messages.
        /// </summary>
        private string        _currentSsid;

        private static WLanCommandFactory Instance
        {
            get { return Lazy.Value; }
        }
        /// <summary>
        /// Only captures the arguments; the adapter is not touched until the command's Send
        /// delegate runs.
        /// </summary>
        public static WLanCommand Open(string requestedSsid, string requestedKey)
        {
            return new WLanCommand
            {
                Send = () => Instance.Connect(requestedSsid, requestedKey)
            };
        }

        /// <summary>
        /// Same shape as Open, but sending only records the SSID and publishes Connected, with no
        /// adapter involved.
        /// </summary>
        public static WLanCommand EmulateOpen(string requestedSsid, string requestedKey)
        {
            return new WLanCommand
            {
                Send = () => Instance.EmulateConnect(requestedSsid, requestedKey)
            };
        }
        public static WLanCommand Close()
        {
            return new WLanCommand
            {
                Send = () => Instance.Disconnect()
            };
        }

        public static WLanCommand Scan()
        {
            return new WLanCommand
            {
                Send = () => Instance.ScanNetwork()
            };
        }

        public static WLanCommand EmulateScan()
        {
            return new WLanCommand
            {
                Send = () => Instance.EmulateScanNetwork()
            };
        }

        /// <summary>
        /// The key is ignored, and only an exception thrown while publishing can turn the result
        /// into Fail.
        /// </summary>
        private WLanCommandResult EmulateConnect(string requestedSsid, string requestedKey)
        {
            var   commandResult    = new WLanCommandResult {State = ECommunicationResult.Unexecuted}; 
            try
            {
                _currentSsid = requestedSsid;

                SendCommunicationState(requestedSsid, CommunicationState.Connected);

                commandResult.State = ECommunicationResult.Success;
            }
            catch (Exception exception)
            {
                commandResult.HasError = true;
                commandResult.Error    = new WLanCommandError { Exception = exception };
                commandResult.State = ECommunicationResult.Fail;
            }

            return commandResult;
        }

        /// <summary>
        /// Reuses an existing connection to the same profile; otherwise writes a profile,
        /// subscribes to notifications, starts the connect and polls until connected or timed out.
        /// Any exception, for example no WLAN interface making First throw, becomes a Fail result
        /// with the exception attached.
        /// </summary>
        private WLanCommandResult Connect(string requestedSsid, string requestedKey)
        {
            var   commandResult    = new WLanCommandResult {State = ECommunicationResult.Unexecuted}; 
            try
            {
                _client = _client ?? new WlanClient();
                _wlanInterface = _wlanInterface ?? _client.Interfaces.First();
                _currentSsid = requestedSsid;

                // The profile name is compared with the SSID because the Connect call below also
                // uses the SSID as the profile name.
                if (_wlanInterface.InterfaceState == Wlan.WlanInterfaceState.Connected && _wlanInterface.CurrentConnection.profileName == requestedSsid)
                {
                    commandResult.State = ECommunicationResult.Success;
                    SendCommunicationState(requestedSsid, CommunicationState.Connected);
                    return commandResult;
                }

                // The profile template receives the SSID twice, once as XML-escaped text and once
                // hex-encoded, plus the XML-escaped key.
                var connectionString = string.Format (ComResources.ConnectionString, SecurityElement.Escape(requestedSsid), requestedSsid.ConvertStringToHex(), SecurityElement.Escape(requestedKey));
                
                // The true argument overwrites a stored profile of the same name, so a new key
                // replaces the old one.
                _wlanInterface.SetProfile(Wlan.WlanProfileFlags.AllUser, connectionString, true);
                // Removed first, so repeated connects keep a single subscription until Disconnect.
                _wlanInterface.WlanConnectionNotification -= WlanConnectionNotification;
                _wlanInterface.WlanConnectionNotification += WlanConnectionNotification;
                // Profile mode looks the network up by profile name, which here is the SSID.
                _wlanInterface.Connect(Wlan.WlanConnectionMode.Profile, Wlan.Dot11BssType.Any, requestedSsid);

                // State is checked before each 100 ms sleep: a link that comes up after 2.3 s ends
                // the loop at the check near 2.4 s, while a link that never comes up ends it one
                // sleep after 30 s have passed.
                var   startTime  = DateTime.Now;
                var elapsedTime = false;
                while (_wlanInterface.InterfaceState != Wlan.WlanInterfaceState.Connected && !elapsedTime)
                {
                    elapsedTime = DateTime.Now.Subtract(startTime).TotalMilliseconds > Timeout;
                    System.Threading.Thread.Sleep(100);
                }
                
                // The state is read again after the loop, so a connection that completes during
                // the last sleep still counts as Success.
                commandResult.State = _wlanInterface.InterfaceState == Wlan.WlanInterfaceState.Connected ? ECommunicationResult.Success : ECommunicationResult.Fail;

                // A failed attempt publishes Disconnected, the same message a native disconnect
                // notification produces.
                SendCommunicationState(requestedSsid, commandResult.State == ECommunicationResult.Success ? CommunicationState.Connected : CommunicationState.Disconnected);
            }
            catch (Exception exception)
            {
                commandResult.HasError = true;
                commandResult.Error    = new WLanCommandError { Exception = exception };
                commandResult.State = ECommunicationResult.Fail;
            }

            return commandResult;
        }

        /// <summary>
        /// The returned state reflects whether the adapter is connected, not whether the scan
        /// worked.
        /// </summary>
        private WLanCommandResult ScanNetwork()
        {
            var commandResult =  new WLanCommandResult { State = ECommunicationResult.Unexecuted }; 

            try
            {
                _client = _client ?? new WlanClient();
                _wlanInterface = _wlanInterface ?? _client.Interfaces.First();
                _wlanInterface.Scan();

                // The flag also includes ad hoc networks that have saved profiles.
                var availableNetworks = _wlanInterface.GetAvailableNetworkList(Wlan.WlanGetAvailableNetworkFlags.IncludeAllAdhocProfiles);
                // Only entries with a blank profile name are kept, so networks with a saved
                // profile, including one written by Connect, never appear. The query is lazy and
                // runs only when it is enumerated.
                var scannedNetworks = availableNetworks.Where(network => string.IsNullOrWhiteSpace(network.profileName)).Select(network => new WlanNetwork { SSID = network.GetSSID(), SignalQuality = network.wlanSignalQuality, Security = network.dot11DefaultCipherAlgorithm.ToString() });

                SendNetworksScanned(_currentSsid, "Networkscan", scannedNetworks);
            
                // A scan on an unconnected adapter reports Fail even though its networks were
                // already published.
                commandResult.State = _wlanInterface.InterfaceState == Wlan.WlanInterfaceState.Connected ? ECommunicationResult.Success : ECommunicationResult.Fail;
            }
            catch (Exception exception)
            {
                commandResult.HasError = true;
                commandResult.Error    = new WLanCommandError { Exception = exception };
                commandResult.State = ECommunicationResult.Fail;
            }

            return commandResult;
        }

        /// <summary>
        /// Publishes one fixed network without touching the adapter and always reports Success
        /// unless publishing throws.
        /// </summary>
        private WLanCommandResult EmulateScanNetwork()
        {
            var commandResult = new WLanCommandResult { State = ECommunicationResult.Unexecuted };
            try
            {
                var scannedNetworks =  new List<WlanNetwork> { new WlanNetwork { SSID =  "WIFI_EMULATOR", SignalQuality = 1200, Security = "WPA2"} };

                SendNetworksScanned(_currentSsid, "Networkscan", scannedNetworks);

                commandResult.State = ECommunicationResult.Success;
            }
            catch (Exception exception)
            {
                commandResult.HasError = true;
                commandResult.Error = new WLanCommandError { Exception = exception };
                commandResult.State = ECommunicationResult.Fail;
            }
            

            return commandResult;
        }

        private WLanCommandResult Disconnect()
        {
            var commandResult = new WLanCommandResult { State = ECommunicationResult.Unexecuted };

            try
            {
                // An adapter that is already disconnected returns the Unexecuted result with no
                // message, though the finally block still runs. If no interface was ever obtained,
                // this line throws and the result becomes Fail.
                if (_wlanInterface.InterfaceState == Wlan.WlanInterfaceState.Disconnected) return commandResult;

                _wlanInterface.Disconnect();

                var startTime   = DateTime.Now;
                var elapsedTime = false;
                // Same polling as in Connect, waiting for the Disconnected state with the same 30
                // s limit.
                while (_wlanInterface.InterfaceState != Wlan.WlanInterfaceState.Disconnected && !elapsedTime)
                {
                    elapsedTime = DateTime.Now.Subtract(startTime).TotalMilliseconds > Timeout;
                    System.Threading.Thread.Sleep(100);
                }

                commandResult.State = _wlanInterface.InterfaceState == Wlan.WlanInterfaceState.Disconnected ? ECommunicationResult.Success : ECommunicationResult.Fail;

                // A failed disconnect publishes Connected, because the adapter is still connected.
                SendCommunicationState(_currentSsid, commandResult.State == ECommunicationResult.Success ? CommunicationState.Disconnected : CommunicationState.Connected);
            }
            catch (Exception exception)
            {
                commandResult.HasError = true;
                commandResult.Error = new WLanCommandError { Exception = exception };
                commandResult.State = ECommunicationResult.Fail;
            }
            finally
            {
                // Runs on every path, so no notification handler stays attached after a disconnect
                // attempt; the null check covers the case where no interface was ever obtained.
                if (_wlanInterface != null) _wlanInterface.WlanConnectionNotification -= WlanConnectionNotification;
            }
            
            return commandResult;
        }

        private void SendNetworksScanned(string sender, string message, IEnumerable<WlanNetwork> scannedNetworks)
        {
            var resultMessage = new WlanScanMessage
            {
                Networks = new WlanNetworkGroup(scannedNetworks),
                Message  = message,
                Sender   = sender
            };

            MpEventAggregator.Publish(resultMessage);
        }

        private void SendCommunicationState(string sender, CommunicationState state)
        {
            var resultMessage = new CommunicationStateMessage
                                {
                                    CommunicationType = ECommunicationType.WLan,
                                    State = state,
                                    Sender = sender
                                };

            MpEventAggregator.Publish(resultMessage);
        }

        /// <summary>
        /// Reacts only to disconnects reported by the MSM notification source and publishes them
        /// under the notification's profile name; all other notifications are ignored.
        /// </summary>
        private void WlanConnectionNotification(Wlan.WlanNotificationData notifyData, Wlan.WlanConnectionNotificationData connotifyData)
        {
            if (notifyData.notificationSource != Wlan.WlanNotificationSource.MSM) return;
            if ((Wlan.WlanNotificationCodeMsm)notifyData.NotificationCode == Wlan.WlanNotificationCodeMsm.Disconnected) SendCommunicationState(connotifyData.profileName, CommunicationState.Disconnected);
        }

        /// <summary>
        /// This getter and the three below return an empty string unless an interface exists and is
        /// connected.
        /// </summary>
        public static string GetProfileName()
        {
            if (Instance._wlanInterface == null) return string.Empty;
            if (Instance._wlanInterface.InterfaceState != Wlan.WlanInterfaceState.Connected) return string.Empty;
            return Instance._wlanInterface.CurrentConnection.profileName;
        }

        public static string GetInterfaceDescription()
        {
            if (Instance._wlanInterface == null) return string.Empty;
            if (Instance._wlanInterface.InterfaceState != Wlan.WlanInterfaceState.Connected) return string.Empty;
            return Instance._wlanInterface.InterfaceDescription;
        }

        public static string GetNetWorkInterfaceType()
        {
            if (Instance._wlanInterface == null) return string.Empty;
            if (Instance._wlanInterface.InterfaceState != Wlan.WlanInterfaceState.Connected) return string.Empty;
            // The network interface object can be null even while the adapter is connected, so it
            // is checked before it is read.
            if (Instance._wlanInterface.NetworkInterface == null) return string.Empty;
            return Instance._wlanInterface.NetworkInterface.NetworkInterfaceType.ToString();
        }

        public static string GetNetWorkInterfaceSpeed()
        {
            if (Instance._wlanInterface == null) return string.Empty;
            if (Instance._wlanInterface.InterfaceState != Wlan.WlanInterfaceState.Connected) return string.Empty;
            if (Instance._wlanInterface.NetworkInterface == null) return string.Empty;
            // Invariant culture keeps the number's text independent of the user's locale.
            return Instance._wlanInterface.NetworkInterface.Speed.ToString(CultureInfo.InvariantCulture);
        }
    }

    public static class WlanExtensions
    {
        /// <summary>
        /// Decodes only the first SSIDLength bytes of the SSID buffer as UTF-8; bytes that are not
        /// valid UTF-8 become replacement characters.
        /// </summary>
        public static string GetSSID(this Wlan.WlanAvailableNetwork network)
        {
            return System.Text.Encoding.UTF8.GetString(network.dot11Ssid.SSID, 0, (int) network.dot11Ssid.SSIDLength);
        }
    }
}
