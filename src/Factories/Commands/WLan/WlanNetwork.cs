/*
 * Plain holder for one network entry: SSID, signal quality, security text and IP address, each
 * freely readable and settable.
 */
namespace NORRILIA.Factories.Commands.WLan
{
    public class WlanNetwork
    {
        public string SSID
        {
            get;
            set;
        }

        public long SignalQuality
        {
            get;
            set;
        }

        public string Security
        {
            get;
            set;
        }

        public string IpAddress
        {
            get;
            set;
        }
    }
}
