/*
 * Device models; Mp007 reports Mp007 and its emulator reports Mp007Simulator.
 */
namespace NORRILIA.Enums
{
    public enum EmpDevice
    {
        Mp500Tcl3 = 0,
        Mp007 = 1,
        Mp007Simulator = 2,
        VirtualDevice = 3        
    }
}
