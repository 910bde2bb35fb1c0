/*
 * Communication message that also records a communication type, which starts as Unknown until a
 * caller sets it.
 */
using NORRILIA.Enums;

namespace NORRILIA.Commands.Communication.Messages
{
    public class CommunicationErrorMessage : CommunicationMessage
    {
        public CommunicationErrorMessage()
        {
            CommunicationType = ECommunicationType.Unknown;
        }

        public ECommunicationType CommunicationType { get; set; }
    }
}
