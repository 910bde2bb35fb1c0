/*
 * Question message that carries a callback to receive the communication result.
 */
using System;
using NORRILIA.Interfaces.Communication;

namespace NORRILIA.Commands.Communication.Messages
{
    public class CommandQuestion : CommandMessage
    {
        public virtual Action<ICommunicationResult> CallbackAction { get; set; }
    }
}
