/*
 * One physical interface parameter, rendered as text by GetParameter.
 */
namespace NORRILIA.Interfaces.Hardware
{
    public interface IPhysicalParameter
    {
        string GetParameter();
    }
}
