/*
 * Command outcome: success, failure or not run; the default zero value is Success.
 */
namespace NORRILIA.Enums
{
    public enum ECommandState
    {
        Success = 0,
        Fail = 1,
        Unexecuted = 2
    }
}
