/*
 * WLAN-specific communication error with no members beyond its base.
 */
namespace NORRILIA.Commands.Communication.WLan
{
    public class WLanCommandError : AbstractCommunicationError
    {
    }
}
