/*
 * Message type for command traffic, adding nothing to the base message.
 */
namespace NORRILIA.Commands.Communication.Messages
{
    public class CommandMessage : AbstractMessage { }
}
