/*
 * TCP response message whose content comes entirely from CommandResponse.
 */
using NORRILIA.Commands.Communication.Messages;

namespace NORRILIA.Commands.Communication.Tcp
{
    public class TcpResponse : CommandResponse { }
}
