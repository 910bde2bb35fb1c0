/*
 * Creates the result object for an order code; every code gets a plain RemoteResult with no extra
 * parsing.
 */
using NORRILIA.Commands.Remote.Results;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote
{
    public sealed class RemoteOrderFactory
    {
        public static AbstractRemoteResult GetRemoteResult(RemoteOrders remoteOrder)
        {
            return new RemoteResult(remoteOrder);
        }
    }
}
