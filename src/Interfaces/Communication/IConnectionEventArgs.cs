namespace NORRILIA.Interfaces.Communication
{
    /// <summary>
    /// Arguments of ICommunication.Connect; each transport reads its own subclass.
    /// </summary>
    public interface IConnectionEventArgs
    {
    }
}
