/*
 * Connection arguments that add an IP address string to the inherited type and download mode.
 */
namespace NORRILIA.Layers.Communication
{
    public class TcpConnectionEventArgs : AbstractConnectionEventArgs
    {
        public string IpAddress
        {
            get;
            set;
        }
    }
}
