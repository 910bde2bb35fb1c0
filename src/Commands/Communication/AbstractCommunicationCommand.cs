/*
 * Base for transport commands: it yields empty command text and a null result by default, so
 * derived commands override Execute to actually send.
 */
using System.Collections.Generic;
using NORRILIA.Interfaces.Commands;
using NORRILIA.Interfaces.Communication;

namespace NORRILIA.Commands.Communication
{
    public abstract class AbstractCommunicationCommand : ICommand
    {
        public virtual IEnumerable<ICommandParameter> Parameters { get; set; }

        public virtual string GetCommand()
        {
            return string.Empty;
        }

        public virtual ICommunicationResult Execute()
        {
            return null;
        }
    }
}
