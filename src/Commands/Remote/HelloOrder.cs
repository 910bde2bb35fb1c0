/*
 * Argument-free HELO order whose reply HelloResult parses into a device identifier and two version
 * strings.
 */
using NORRILIA.Commands.Remote.Results;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote
{
    public class HelloOrder : AbstractRemoteOrder<HelloResult>
    {
        public override RemoteOrders Order
        {
            get { return RemoteOrders.HELO; }
        }

        public override HelloResult CreateResultObject()
        {
            return new HelloResult();
        }
    }
}
