/*
 * Message that adds an optional exception to the sender and text.
 */
using System;

namespace NORRILIA.Commands.Communication.Messages
{
    public class CommunicationMessage : AbstractMessage
    {
        public virtual Exception Exception { get; set; }
    }
}
