namespace NORRILIA.Interfaces.Hardware.Spy
{
    /// <summary>
    /// The spy hardware of a device, one of its physical interfaces.
    /// </summary>
    public interface ISpy : IPhysicalInterface
    {
    }
}
