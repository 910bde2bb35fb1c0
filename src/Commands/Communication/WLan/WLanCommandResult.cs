/*
 * WLAN command result; GetResult keeps the base behaviour of returning empty text.
 */
namespace NORRILIA.Commands.Communication.WLan
{
    public class WLanCommandResult : AbstractCommunicationResult
    {

    }
}
