/*
 * TCP-specific communication error with no members beyond its base.
 */
namespace NORRILIA.Commands.Communication.Tcp
{
    public class TcpCommandError : AbstractCommunicationError
    {
    }
}
