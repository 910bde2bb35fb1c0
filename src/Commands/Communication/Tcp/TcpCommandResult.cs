/*
 * TCP command result that can hold the TcpResponse it came from; GetResult returns that response's
 * Message text, or empty text when no response is attached.
 */
namespace NORRILIA.Commands.Communication.Tcp
{
    public class TcpCommandResult : AbstractCommunicationResult
    {
        #region accessors
        public TcpResponse TcpResponse { get; set; }

        #endregion //end region accessors

        public TcpCommandResult()
        {

        }

        public TcpCommandResult(TcpResponse response)
        {
            TcpResponse = response;
        }

        #region Getters
        public override string GetResult()
        {
            if (TcpResponse != null)
                return TcpResponse.Message;

            return string.Empty;
        }
        #endregion //end region Getters
    }
}
