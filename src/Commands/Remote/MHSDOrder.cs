/*
 * Order MHSD carrying a data string and a type string, answered by a plain RemoteResult for MHSD.
 */
using NORRILIA.Commands.Remote.Results;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote
{
    public class MHSDOrder : AbstractRemoteOrder<RemoteResult>
    {
        protected const string Separator = " ";
        readonly string _data;
        readonly string _type;

        public MHSDOrder(string data, string type)
        {
            _data = data;
            _type = type;
        }

        public override RemoteOrders Order
        {
            get { return RemoteOrders.MHSD; }
        }

        public override RemoteResult CreateResultObject()
        {
            return new RemoteResult(RemoteOrders.MHSD);
        }

        public override string Command
        {
            get
            {                
                // Data comes before type, so ("a", "b") gives 'MHSD a b'.
                return base.Command + string.Format("{0}{1}{0}{2}", Separator, _data, _type);
            }
        }
    }
}
