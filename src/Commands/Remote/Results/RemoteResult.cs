/*
 * Plain result that only supplies the order code checked against a reply's first token; the
 * parameterless constructor uses NULL, so such a reply passes only if it begins with the text
 * NULL.
 */
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote.Results
{
    public class RemoteResult : AbstractRemoteResult
    {
        readonly RemoteOrders _remoteOrder;

        public RemoteResult()
        {
            _remoteOrder = RemoteOrders.NULL;
        }

        public RemoteResult(RemoteOrders remoteOrder)
        {
            _remoteOrder = remoteOrder;
        }

        public override RemoteOrders RemoteOrder
        {
            get
            {
                return _remoteOrder;
            }
        }
    }
}
