/*
 * USB-specific communication error, visible only inside its own assembly.
 */
namespace NORRILIA.Commands.Communication.Usb
{
    internal class UsbCommandError : AbstractCommunicationError
    {
    }
}
