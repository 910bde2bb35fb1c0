/*
 * USB question message whose callback and payload come from CommandQuestion.
 */
using NORRILIA.Commands.Communication.Messages;

namespace NORRILIA.Commands.Communication.Usb
{
    public class UsbQuestion : CommandQuestion
    {

    }
}
