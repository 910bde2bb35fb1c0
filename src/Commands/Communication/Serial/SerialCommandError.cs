/*
 * Serial-specific communication error with no members beyond its base.
 */
namespace NORRILIA.Commands.Communication.Serial
{
    public class SerialCommandError : AbstractCommunicationError
    {
    }
}
