/*
 * Runs a serial command through the caller's Send delegate; with no delegate, Execute returns a
 * result flagged as an error, state Unexecuted, wrapping a NullReferenceException.
 */
using System;
using NORRILIA.Enums;
using NORRILIA.Interfaces.Communication;

namespace NORRILIA.Commands.Communication.Serial
{
    public class SerialCommand : AbstractCommunicationCommand
    {
        public Func<SerialCommandResult> Send { get; set; }

        public override ICommunicationResult Execute()
        {
            var commandResult = new SerialCommandResult();

            if (Send == null)
            {
                commandResult.HasError = true;
                commandResult.State = ECommunicationResult.Unexecuted;
                commandResult.Error = new SerialCommandError {Exception = new NullReferenceException()};
            }
            else
            {
                // The delegate's result replaces the pre-built one and is returned as is.
                commandResult = Send();
            }
            return commandResult;
        }
    }
}
