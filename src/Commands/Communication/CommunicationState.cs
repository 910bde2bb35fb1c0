/*
 * Byte-backed connection state in which Connected is zero and Disconnected is one.
 */
namespace NORRILIA.Commands.Communication
{
    public enum CommunicationState : byte
    {
        Connected = 0,
        Disconnected = 1
    }
}
