/*
 * Generic order for any code sent without arguments; the constructor's code sets both the command
 * text and the RemoteResult that checks the reply's first token.
 */
using NORRILIA.Commands.Remote.Results;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote
{
    public class RemoteOrder : AbstractRemoteOrder<RemoteResult>
    {
        readonly RemoteOrders _remoteOrders;

        public RemoteOrder(RemoteOrders remoteOrders)
        {
            _remoteOrders = remoteOrders;
        }

        public override RemoteOrders Order
        {
            get { return _remoteOrders; }
        }

        public override RemoteResult CreateResultObject()
        {
            return new RemoteResult(_remoteOrders);
        }
    }
}
