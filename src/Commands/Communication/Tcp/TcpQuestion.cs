/*
 * TCP question message whose callback and payload come from CommandQuestion.
 */
using NORRILIA.Commands.Communication.Messages;

namespace NORRILIA.Commands.Communication.Tcp
{
    public class TcpQuestion : CommandQuestion { }
}
