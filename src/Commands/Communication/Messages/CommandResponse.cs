/*
 * Message type for command replies, adding nothing to CommandMessage itself.
 */
namespace NORRILIA.Commands.Communication.Messages
{
    public class CommandResponse : CommandMessage { }
}
