/*
 * Message reporting a connection state, starting as type Unknown and state Disconnected.
 */
using NORRILIA.Enums;

namespace NORRILIA.Commands.Communication.Messages
{
    public class CommunicationStateMessage : CommunicationMessage
    {
        public CommunicationStateMessage()
        {
            CommunicationType = ECommunicationType.Unknown;
            State = CommunicationState.Disconnected;
        }

        public CommunicationState State { get; set; }

        public ECommunicationType CommunicationType { get; set; }

        public override string ToString()
        {
            // Joins sender, type and state name with colons, e.g. port1:Unknown:Disconnected; a
            // null Sender becomes empty text.
            return string.Format("{0}:{1}:{2}", Sender, CommunicationType, State.Name());
        }
    }
}
