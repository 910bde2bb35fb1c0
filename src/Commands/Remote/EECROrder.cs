/*
 * Order EECR with a position and a byte count appended to the code; EECRResult parses its reply.
 */
using NORRILIA.Commands.Remote.Results;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote
{
    public class EECROrder : AbstractRemoteOrder<EECRResult>
    {
        protected const string Separator = " ";

        int _positionToRead;
        int _numberByteRead;

        public EECROrder(int positionToRead, int numberByteRead)
        {
            _positionToRead = positionToRead;
            _numberByteRead = numberByteRead;
        }
        
        public override RemoteOrders Order
        {
            get { return RemoteOrders.EECR; }
        }

        public override EECRResult CreateResultObject()
        {
            return new EECRResult();
        }

        public override string Command
        {
            get
            {
                // E.g. position 16 and count 4 give 'EECR 16 4'.
                return base.Command + string.Format("{0}{1}{2}{3}", Separator, _positionToRead, Separator, _numberByteRead);
            }
        }
    }
}
