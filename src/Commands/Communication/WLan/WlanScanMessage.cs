/*
 * Response message that also carries a group of scanned WLAN networks in Networks.
 */
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Factories.Commands.WLan;

namespace NORRILIA.Commands.Communication.WLan
{
    public class WlanScanMessage : CommandResponse
    {
        public WlanNetworkGroup Networks { get; set; }
    }
}
