/*
 * Base command parameter whose text value defaults to an empty string.
 */
using NORRILIA.Interfaces.Commands;

namespace NORRILIA.Commands
{
    public abstract class AbstractCommandParameter : ICommandParameter
    {
        public virtual string GetParameter()
        {
            return string.Empty;
        }
    }
}
