/*
 * Decodes a GSTA status reply: the third token is a hex string whose first two characters give
 * Battery and whose second byte holds four flag bits.
 */
using MPModel.Conversions;
using NORRILIA.Commands.Communication;
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Commands.Remote.Results
{
    public class GSTAResult : RemoteResult
    {
        readonly RemoteOrders _remoteOrder;

        byte[] _dataByte;

        public int Battery;
        public bool BitAlarmTemp;
        public bool BitAlarmBat;
        public bool BitIsCharging;
        public bool BitStartStop;

        public GSTAResult()
        {
            _remoteOrder = RemoteOrders.GSTA;
        }

        public GSTAResult(RemoteOrders remoteOrder)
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


        protected override void Initialize()
        {
            base.Initialize();

            if (ReturnResult != 0)
            {
                return;
            }

            // Needs status 0 and a third token; otherwise Battery and every flag keep their
            // defaults of 0 and false.
            if (Data.Count < 3)
            {
                return;
            }

            if (!string.IsNullOrEmpty(Data[2]))
            {
                _dataByte = CHexTools.ConvertHexStringToBytes(Data[2]);

                // Battery is the first two characters read as hex, so a token starting with 32
                // gives 50.
                Battery = CHexTools.HexToInt(Data[2].Substring(0, 2));
                // Bits are tested from the low end: a second byte of 9 (binary 1001) sets
                // BitAlarmTemp and BitStartStop and clears the other two flags.
                BitAlarmTemp = ((_dataByte[1] & 1) != 0);
                BitAlarmBat = ((_dataByte[1] & 2) != 0);
                BitIsCharging = ((_dataByte[1] & 4) != 0);
                BitStartStop = ((_dataByte[1] & 8) != 0);
            }
        }
    }
}
