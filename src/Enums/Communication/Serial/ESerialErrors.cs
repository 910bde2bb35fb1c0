/*
 * Serial error codes; Unknown is zero and a null command is one.
 */
namespace NORRILIA.Enums.Communication.Serial
{
    public enum ESerialErrors
    {
        Unknown = 0,
        NullCommandError = 1
    }
}
