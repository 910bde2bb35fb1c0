/*
 * Common base for communication and physical interfaces: an identifier, the available commands,
 * and communication behaviors that AddBehavior extends one at a time.
 */
using System.Collections.Generic;
using NORRILIA.Interfaces.Commands;
using NORRILIA.Interfaces.Communication;

namespace NORRILIA.Interfaces
{
    public interface IDeviceInterface
    {
        string Id { get; }
        IEnumerable<ICommand> Commands { get; set; }
        IEnumerable<ICommunicationBehavior> Behaviors { get; set; }

        void AddBehavior(ICommunicationBehavior behavior);
    }
}
