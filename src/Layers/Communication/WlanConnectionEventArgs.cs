/*
 * Connection arguments for a WLAN link, adding the access point SSID and key to the TCP arguments.
 */
namespace NORRILIA.Layers.Communication
{
    public class WlanConnectionEventArgs : TcpConnectionEventArgs
    {
        #region public properties
        public string Ssid { get; set; }
        public string Key { get; set; }
        #endregion public properties
    }
}
