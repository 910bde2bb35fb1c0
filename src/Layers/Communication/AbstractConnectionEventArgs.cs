/*
 * Base connection arguments holding the connection type and download mode, both settable and
 * overridable; the TCP and USB subclasses add their own values.
 */
using NORRILIA.Enums;

namespace NORRILIA.Layers.Communication
{
    public class AbstractConnectionEventArgs : Interfaces.Communication.IConnectionEventArgs
    {
        public virtual ECommunicationType ConnectionType
        {
            get;
            set;
        }
        public virtual EDownloadMode DownloadMode
        {
            get;
            set;
        }
    }
}
