/*
 * Base for communication errors, holding the exception that caused the failure.
 */
using NORRILIA.Interfaces.Communication;

namespace NORRILIA.Commands.Communication
{
    public abstract class AbstractCommunicationError : ICommunicationError
    {
        public virtual System.Exception Exception { get; set; }
    }
}
