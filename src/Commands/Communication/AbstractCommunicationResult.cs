/*
 * Base communication outcome holding a state, an optional error and an error flag; GetResult
 * returns empty text unless a derived result overrides it.
 */
using NORRILIA.Enums;
using NORRILIA.Interfaces.Communication;

namespace NORRILIA.Commands.Communication
{
    public abstract class AbstractCommunicationResult : ICommunicationResult
    {
        public virtual ECommunicationResult State { get; set; }

        public virtual ICommunicationError Error { get; set; }

        public virtual bool HasError { get; set; }

        public virtual string GetResult()
        {
            return string.Empty;
        }
    }
}
