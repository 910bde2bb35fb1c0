/*
 * Internal device contract: a name, a model, communication and physical interface sets, and
 * InitializeInterfaces. Mp007 fills both sets from DeviceFactory defaults for its model.
 */
using System.Collections.Generic;
using NORRILIA.Enums;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Interfaces.Hardware;

namespace NORRILIA.Interfaces
{
    internal interface IDevice
    {
        string Name { get; }
        EmpDevice DeviceType { get; }
        IEnumerable<ICommunication> ComInterfaces { get; set; }
        IEnumerable<IPhysicalInterface> PhysicalInterfaces { get; set; }

        void InitializeInterfaces();
    }
}
