// Stand-in for the Windows wireless API's managed wrapper (NativeWifi), which can't be had here:
// the types of it that the library names.
namespace NativeWifi
{
    public static class Wlan
    {
        /// <summary>
        /// These enums have few members, numbered from 0; the real wrapper's enums have more
        /// members and keep the Windows WLAN API's values, so casts to int differ.
        /// </summary>
        public enum WlanInterfaceState
        {
            Connected,
            Disconnected
        }

        public enum WlanProfileFlags
        {
            AllUser
        }

        public enum WlanConnectionMode
        {
            Profile
        }

        public enum Dot11BssType
        {
            Any
        }

        public enum WlanGetAvailableNetworkFlags
        {
            IncludeAllAdhocProfiles
        }

        public enum Dot11CipherAlgorithm
        {
            None,
            WEP,
            TKIP,
            CCMP
        }

        public enum WlanNotificationSource
        {
            MSM
        }

        public enum WlanNotificationCodeMsm
        {
            Disconnected
        }

        public struct Dot11Ssid
        {
            public uint SSIDLength;
            public byte[] SSID;
        }

        public struct WlanAvailableNetwork
        {
            public string profileName;
            public Dot11Ssid dot11Ssid;
            public uint wlanSignalQuality;
            public Dot11CipherAlgorithm dot11DefaultCipherAlgorithm;
        }

        public struct WlanConnectionAttributes
        {
            public string profileName;
        }

        public struct WlanNotificationData
        {
            public WlanNotificationSource notificationSource;
            public int NotificationCode;
        }

        public struct WlanConnectionNotificationData
        {
            public string profileName;
        }
    }
}
