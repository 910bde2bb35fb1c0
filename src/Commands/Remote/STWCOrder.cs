/*
 * Order STWC with one date string appended, answered by a plain RemoteResult for STWC.
 */
using NORRILIA.Commands.Remote.Results;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote
{
    public class STWCOrder : AbstractRemoteOrder<RemoteResult>
    {
        protected const string Separator = " ";
        private string _date; 

        public STWCOrder(string date)
        {
            _date = date;
        }

        public override RemoteOrders Order
        {
            get { return RemoteOrders.STWC; }
        }

        public override RemoteResult CreateResultObject()
        {
            return new RemoteResult(RemoteOrders.STWC);
        }

        public override string Command
        {
            get
            {
                // The date text is appended unchanged after a single space, so a date containing
                // spaces yields several tokens.
                return base.Command + string.Format("{0}{1}", Separator, _date);
            }
        }
    }
}
