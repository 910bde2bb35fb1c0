/*
 * Base for command errors that carries the exception describing the failure.
 */
using NORRILIA.Interfaces.Commands;

namespace NORRILIA.Commands
{
    public abstract class AbstractCommandError : ICommandError
    {
        public virtual System.Exception Exception { get; set; }
    }
}
