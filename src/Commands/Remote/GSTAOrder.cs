/*
 * Argument-free GSTA order whose reply GSTAResult decodes into a battery value and status flags.
 */
using NORRILIA.Commands.Remote.Results;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote
{
    public class GSTAOrder : AbstractRemoteOrder<GSTAResult>
    {
        public override RemoteOrders Order
        {
            get { return RemoteOrders.GSTA; }
        }

        public override GSTAResult CreateResultObject()
        {
            return new GSTAResult();
        }
    }
}
