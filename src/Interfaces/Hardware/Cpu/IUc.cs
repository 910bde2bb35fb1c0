namespace NORRILIA.Interfaces.Hardware.Cpu
{
    /// <summary>
    /// A microcontroller of a device.
    /// </summary>
    public interface IUc
    {
    }
}
