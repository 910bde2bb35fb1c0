/*
 * Order EECW carrying a position, a count and a data string, answered by a plain RemoteResult for
 * EECW.
 */
using NORRILIA.Commands.Remote.Results;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote
{
    public class EECWOrder : AbstractRemoteOrder<RemoteResult>
    {
        protected const string Separator = " ";

        int _positionToRead;
        int _numberByteRead;
        string _dataInHexa;

        public EECWOrder(int positionToRead, int numberByteRead, string data)
        {
            _positionToRead = positionToRead;
            _numberByteRead = numberByteRead;
            _dataInHexa = data;
        }

        public override RemoteOrders Order
        {
            get { return RemoteOrders.EECW; }
        }

        public override RemoteResult CreateResultObject()
        {
            return new RemoteResult(RemoteOrders.EECW);
        }

        public override string Command
        {
            get
            {
                // Format item {0} is reused as the separator, so (16, 4, "0A0B") gives 'EECW 16 4
                // 0A0B'; the data string is inserted unchanged.
                return base.Command + string.Format("{0}{1}{0}{2}{0}{3}", Separator, _positionToRead, _numberByteRead, _dataInHexa);
            }
        }
    }
}
