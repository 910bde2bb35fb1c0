/*
 * Serial question message whose callback and payload come from CommandQuestion.
 */
using NORRILIA.Commands.Communication.Messages;

namespace NORRILIA.Commands.Communication.Serial
{
    public class SerialQuestion : CommandQuestion { }
}
