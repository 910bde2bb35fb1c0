/*
 * Order FWUP with one required argument and an optional second one, answered by FWUPResult.
 */
using NORRILIA.Commands.Remote.Results;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote
{
    public class FWUPOrder : AbstractRemoteOrder<FWUPResult>
    {
        protected const string Separator = " ";

        private string _parameter;
        private string _data;

        public FWUPOrder(string parameter, string data = null)
        {
            _parameter = parameter;
            _data = data;
        }

        public override RemoteOrders Order
        {
            get { return RemoteOrders.FWUP; }
        }

        public override FWUPResult CreateResultObject()
        {
            return new FWUPResult();
        }

        public override string Command
        {
            get
            {
                var value = base.Command + string.Format("{0}{1}", Separator, _parameter);

                // A null or empty data string is left out entirely, so ("X") gives 'FWUP X' while
                // ("X", "Y") gives 'FWUP X Y'.
                if(!string.IsNullOrEmpty(_data))
                {
                    value += Separator + _data;
                }

                return value;
            }
        }
    }
}
