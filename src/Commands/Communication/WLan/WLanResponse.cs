/*
 * WLAN response message whose content comes entirely from CommandResponse.
 */
using NORRILIA.Commands.Communication.Messages;

namespace NORRILIA.Commands.Communication.WLan
{
    public class WLanResponse : CommandResponse { }
}
