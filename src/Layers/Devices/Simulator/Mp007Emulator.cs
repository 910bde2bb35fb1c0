/*
 * Simulated MP007 that reports its own name and the Mp007Simulator model, so the inherited
 * InitializeInterfaces loads the simulator's default interfaces. Its TCP connect asks for BiTunnel
 * download mode. WiFi scan and connect run through the WlanEmulator communication type instead of
 * WLan, using the inherited Scan and Connect.
 */
using NORRILIA.Enums;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Layers.Communication;

namespace NORRILIA.Layers.Devices.Simulator
{
    public class Mp007Emulator : Mp007
    {
        private const string DeviceName = "MP007Simulator";

        public override EmpDevice DeviceType
        {
            get { return EmpDevice.Mp007Simulator; }
        }

        public override string Name
        {
            get { return DeviceName; }
        }

        /// <summary>
        /// Sets only the connection type and download mode; no address or port is given in the
        /// connection arguments.
        /// </summary>
        public virtual ICommunicationResult EmulateTcpConnect()
        {
            return Connect(new TcpConnectionEventArgs
            {
                ConnectionType = ECommunicationType.Tcp,
                DownloadMode = EDownloadMode.BiTunnel,
            });
        }

        /// <summary>
        /// Scans with the emulator transport, so no real WLAN interface is queried through this
        /// override.
        /// </summary>
        public override void WifiScan()
        {
            Scan(ECommunicationType.WlanEmulator);
        }

        /// <summary>
        /// The SSID, key and IP address are passed through unchanged, with WlanEmulator replacing
        /// the real WLan type.
        /// </summary>
        public override ICommunicationResult WifiConnect(string requestedSsid, string requestedKey, string ipAddress)
        {
            return Connect(new WlanConnectionEventArgs
            {
                ConnectionType = ECommunicationType.WlanEmulator,
                DownloadMode = EDownloadMode.BiTunnel,
                Ssid = requestedSsid,
                Key = requestedKey,
                IpAddress = ipAddress
            });
        }

    }
}
