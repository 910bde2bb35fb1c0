/*
 * Reads the data returned by an EECR order: after the base parse, a reply with status 0 and at
 * least three tokens exposes its third token as DataRead.
 */
using NORRILIA.Commands.Communication;
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote.Results
{
    public class EECRResult : RemoteResult
    {
        readonly RemoteOrders _remoteOrder;

        public EECRResult()
        {
            _remoteOrder = RemoteOrders.EECR;
        }

        public EECRResult(RemoteOrders remoteOrder)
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

        public string DataRead { get; set; }


        protected override void Initialize()
        {
            base.Initialize();

            // A non-zero status leaves DataRead null; e.g. 'EECR 0 0A1B' sets DataRead to 0A1B,
            // while 'EECR 1 0A1B' sets nothing.
            if (ReturnResult != 0)
            {
                return;
            }

            if(Data.Count < 2)
            {
                return;
            }

            //read
            if (Data.Count > 2 && Data[2] != null)
            {
                DataRead = Data[2];
            }
            
        }
    }
}
