namespace NORRILIA.Interfaces.Communication
{
    /// <summary>
    /// A behaviour attached to a device interface; it reacts to the messages of its transport.
    /// </summary>
    public interface ICommunicationBehavior
    {
    }
}
