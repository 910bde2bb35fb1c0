/*
 * A single command parameter that renders itself as text through GetParameter.
 */
namespace NORRILIA.Interfaces.Commands
{
    public interface ICommandParameter
    {
        string GetParameter();
    }
}
