/*
 * Base for remote text orders. Command turns the order code into text, and derived orders append
 * their arguments to it. Send passes that text to the device, then hands the reply to a fresh
 * result object to parse.
 */
using NORRILIA.Enums.RemoteOrders;
using NORRILIA.Layers.Devices;

namespace NORRILIA.Commands.Remote
{
    public abstract class AbstractRemoteOrder<T> where T : AbstractRemoteResult
    {
        public abstract RemoteOrders Order { get; }

        public virtual string Command
        {
            get 
            { 
                return Order.Command();
            }
        }

        public abstract T CreateResultObject();

        public virtual T Send(AbstractDevice device, bool forceToSend = false)
        {
            T result = CreateResultObject();
            result.Initialize(device.SendCommand(Command));
            return result;
        }
    }
}
