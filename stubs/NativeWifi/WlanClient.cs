// Stand-in for the Windows wireless service as NativeWifi's WlanClient reaches it; no radio is
// driven. The networks it sees are listed in the file named by the environment variable
// NATIVEWIFI_NETWORKS, one a line: SSID;signal quality;cipher (a Wlan.Dot11CipherAlgorithm name).
// Connecting by the name of a profile that SetProfile stored makes the interface Connected.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Xml.Linq;

namespace NativeWifi
{
    public class WlanClient
    {
        private readonly WlanInterface[] _interfaces = { new WlanInterface() };

        public WlanInterface[] Interfaces
        {
            get { return _interfaces; }
        }

        public delegate void WlanConnectionNotificationEventHandler(Wlan.WlanNotificationData notifyData, Wlan.WlanConnectionNotificationData connNotifyData);

        public class WlanInterface
        {
            private readonly Dictionary<string, string> _profiles = new Dictionary<string, string>();
            private Wlan.WlanConnectionAttributes _currentConnection;

            public WlanInterface()
            {
                InterfaceState = Wlan.WlanInterfaceState.Disconnected;
            }

            public event WlanConnectionNotificationEventHandler WlanConnectionNotification;

            public Wlan.WlanInterfaceState InterfaceState { get; private set; }

            public Wlan.WlanConnectionAttributes CurrentConnection
            {
                get { return _currentConnection; }
            }

            public string InterfaceDescription
            {
                get { return "Wireless stand-in"; }
            }

            public NetworkInterface NetworkInterface
            {
                get
                {
                    return NetworkInterface.GetAllNetworkInterfaces()
                        .FirstOrDefault(ifce => ifce.NetworkInterfaceType == NetworkInterfaceType.Loopback);
                }
            }

            /// <summary>
            /// Stores the profile under the name its XML gives.
            /// </summary>
            public void SetProfile(Wlan.WlanProfileFlags flags, string profileXml, bool overwrite)
            {
                var root = XDocument.Parse(profileXml).Root;
                var name = root.Element(root.Name.Namespace + "name").Value;
                if (!overwrite && _profiles.ContainsKey(name))
                    throw new InvalidOperationException("A profile named " + name + " exists already.");
                _profiles[name] = profileXml;
            }

            public void Connect(Wlan.WlanConnectionMode mode, Wlan.Dot11BssType bssType, string profile)
            {
                if (!_profiles.ContainsKey(profile))
                    throw new ArgumentException("No profile named " + profile + ".");
                _currentConnection.profileName = profile;
                InterfaceState = Wlan.WlanInterfaceState.Connected;
            }

            public void Disconnect()
            {
                var profile = _currentConnection.profileName;
                InterfaceState = Wlan.WlanInterfaceState.Disconnected;
                _currentConnection.profileName = null;

                var handler = WlanConnectionNotification;
                if (handler == null) return;
                handler(new Wlan.WlanNotificationData
                {
                    notificationSource = Wlan.WlanNotificationSource.MSM,
                    NotificationCode = (int)Wlan.WlanNotificationCodeMsm.Disconnected
                }, new Wlan.WlanConnectionNotificationData { profileName = profile });
            }

            /// <summary>
            /// The list is read anew at each call, so there is nothing to scan ahead of it.
            /// </summary>
            public void Scan()
            {
            }

            /// <summary>
            /// The networks the setting lists, with the name of their stored profile, if any.
            /// </summary>
            public Wlan.WlanAvailableNetwork[] GetAvailableNetworkList(Wlan.WlanGetAvailableNetworkFlags flags)
            {
                var path = Environment.GetEnvironmentVariable("NATIVEWIFI_NETWORKS");
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return new Wlan.WlanAvailableNetwork[0];

                return File.ReadAllLines(path)
                    .Where(line => !string.IsNullOrWhiteSpace(line))
                    .Select(line => line.Split(';'))
                    .Select(fields =>
                    {
                        var ssid = Encoding.UTF8.GetBytes(fields[0]);
                        return new Wlan.WlanAvailableNetwork
                        {
                            profileName = _profiles.ContainsKey(fields[0]) ? fields[0] : string.Empty,
                            dot11Ssid = new Wlan.Dot11Ssid { SSID = ssid, SSIDLength = (uint)ssid.Length },
                            wlanSignalQuality = uint.Parse(fields[1]),
                            dot11DefaultCipherAlgorithm = (Wlan.Dot11CipherAlgorithm)Enum.Parse(typeof(Wlan.Dot11CipherAlgorithm), fields[2])
                        };
                    })
                    .ToArray();
            }
        }
    }
}
