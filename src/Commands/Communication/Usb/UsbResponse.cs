/*
 * USB response message whose content comes entirely from CommandResponse.
 */
using NORRILIA.Commands.Communication.Messages;

namespace NORRILIA.Commands.Communication.Usb
{
    public class UsbResponse : CommandResponse
    {

    }
}
