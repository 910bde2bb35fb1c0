/*
 * Serial-specific communication result with no members beyond its base.
 */
namespace NORRILIA.Commands.Communication.Serial
{
    public class SerialCommandResult : AbstractCommunicationResult { }
}
