/*
 * Global command error codes; Unknown is zero, so unset values read as Unknown.
 */
namespace NORRILIA.Enums.Communication
{
    public enum EGlobalCommandError
    {
        Unknown = 0,
        NoActiveDevice = 1
    }
}
