/*
 * Base for microcontroller physical interfaces that implements the device-interface members as
 * plain settable properties. AddBehavior rebuilds Behaviors as a new list with the behavior
 * appended, starting from an empty sequence when Behaviors is null. Duplicate behaviors are kept
 * in order. InterfaceType can be set only from inside the class.
 */
using System.Collections.Generic;
using System.Linq;
using NORRILIA.Enums;
using NORRILIA.Interfaces.Commands;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Interfaces.Hardware;
using NORRILIA.Interfaces.Hardware.Cpu;

namespace NORRILIA.Layers.Hardware.Cpu
{
    public abstract partial class AbstractUcCommon : IPhysicalInterface, IUc
    {
        public string Id { get; set; }
        public IEnumerable<ICommand> Commands { get; set; }

        public IEnumerable<ICommunicationBehavior> Behaviors { get; set; }

        /// <summary>
        /// Each call makes a new list, so code holding the previous Behaviors reference does not
        /// see the added behavior.
        /// </summary>
        public void AddBehavior(ICommunicationBehavior behavior)
        {
            Behaviors = (Behaviors ?? Enumerable.Empty<ICommunicationBehavior>()).Concat(new[] { behavior }).ToList();
        }

        public EPhysicalInterfaceType InterfaceType { get; private set; }
        public IEnumerable<IPhysicalParameter> Parameters { get; set; }
    }
}
