/*
 * A physical interface of a device: its kind plus a set of physical parameters.
 */
using System.Collections.Generic;
using NORRILIA.Enums;

namespace NORRILIA.Interfaces.Hardware
{
    public interface IPhysicalInterface : IDeviceInterface
    {
        EPhysicalInterfaceType InterfaceType { get; }
        IEnumerable<IPhysicalParameter> Parameters { get; set; }        
    }
}
