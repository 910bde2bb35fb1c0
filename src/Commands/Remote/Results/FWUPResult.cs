/*
 * Interprets FWUP replies. Status 1 marks both this result and the underlying transport result as
 * failed; any other status lets a third token become DataRead.
 */
using NORRILIA.Commands.Communication;
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote.Results
{
    public class FWUPResult : RemoteResult
    {
        readonly RemoteOrders _remoteOrder;

        public FWUPResult()
        {
            _remoteOrder = RemoteOrders.FWUP;
        }

        public FWUPResult(RemoteOrders remoteOrder)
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

            // Sets HasError, then switches CommandResult to state Fail with its error flag and a
            // DeviceCommunicationError, and stops. CommandResult must be set, as it is when the
            // reply came through Initialize(ICommunicationResult).
            if (ReturnResult == 1)
            {
                HasError = true;
                CommandResult.State = Enums.ECommunicationResult.Fail;
                CommandResult.HasError = true;
                CommandResult.Error = new DeviceCommunicationError { Exception = new System.Exception("FWUP result is 0001") };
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
