/*
 * Connection state whose default zero value is Disconnected; Connected is one.
 */
namespace NORRILIA.Enums.Communication
{
    public enum ECommunicationState
    {
        Disconnected = 0, 
        Connected = 1
    }
}
