/*
 * Parses a HELO reply of at least six tokens into a device identifier and two version strings;
 * shorter replies leave all three null.
 */
using NORRILIA.Commands.Communication;
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote.Results
{
    public class HelloResult : RemoteResult
    {
        readonly RemoteOrders _remoteOrder;

        public HelloResult()
        {
            _remoteOrder = RemoteOrders.HELO;
        }

        public HelloResult(RemoteOrders remoteOrder)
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


        public string MPDevice { get; set; }

        public string Version1 { get; set; }

        public string Version2 { get; set; }


        protected override void Initialize()
        {
            base.Initialize();

            if (Data.Count < 6)
            {
                return;
            }

            // Tokens 2 and 3 are joined with no separator, so 'HELO 0 AB 12 v1 v2' gives MPDevice
            // AB12, Version1 v1 and Version2 v2; the status token is not checked.
            if (Data[2] != null && Data[3] != null)
            {
                MPDevice = Data[2] + Data[3];
            }

            if (Data[4] != null)
            {
                Version1 = Data[4];
            }

            if (Data[5] != null)
            {
                Version2 = Data[5];
            }
        }
    }
}
