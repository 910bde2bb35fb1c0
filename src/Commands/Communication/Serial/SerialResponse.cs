/*
 * Serial response message whose content comes entirely from CommandResponse.
 */
using NORRILIA.Commands.Communication.Messages;

namespace NORRILIA.Commands.Communication.Serial
{
    public class SerialResponse : CommandResponse
    {

    }
}
