/*
 * WLAN error codes; Unknown is zero and a null command is one.
 */
namespace NORRILIA.Enums.Communication.WLan
{
    public enum EWLanErrors
    {
        Unknown = 0,
        NullCommandError = 1
    }
}
