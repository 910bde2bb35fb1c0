/*
 * A command is a set of parameters plus the text that GetCommand produces from them.
 */
using System.Collections.Generic;

namespace NORRILIA.Interfaces.Commands
{
    public interface ICommand
    {
        IEnumerable<ICommandParameter> Parameters { get; set; }
        string GetCommand();
    }
}
