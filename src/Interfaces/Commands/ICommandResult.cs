/*
 * A command result that exposes an error flag and its result as text.
 */
namespace NORRILIA.Interfaces.Commands
{
    public interface ICommandResult
    {
        bool HasError { get; set; }
        string GetResult();
    }
}
