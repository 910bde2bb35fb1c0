/*
 * USB command result that can hold the UsbResponse it came from; GetResult returns that response's
 * Message text, or empty text when no response is attached.
 */
namespace NORRILIA.Commands.Communication.Usb
{
    public class UsbCommandResult : AbstractCommunicationResult
    {
        #region accessors
        public UsbResponse UsbResponse { get; set; }
        #endregion //end region accessors

        public UsbCommandResult()
        {

        }

        public UsbCommandResult(UsbResponse response)
        {
            UsbResponse = response;
        }

        #region Getters
        public override string GetResult()
        {
            if (UsbResponse != null)
                return UsbResponse.Message;

            return string.Empty;
        }
        #endregion //end region Getters
    }
}
