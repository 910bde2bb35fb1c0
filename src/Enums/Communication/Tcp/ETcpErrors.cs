/*
 * TCP error codes; Unknown is zero and a null command is one.
 */
namespace NORRILIA.Enums.Communication.Tcp
{
    public enum ETcpErrors
    {
        Unknown = 0,
        NullCommandError = 1
    }
}
