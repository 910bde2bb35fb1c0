/*
 * Communication outcome; Mp007.Flash returns Unexecuted when busy or the file is missing.
 */
namespace NORRILIA.Enums
{
    public enum ECommunicationResult
    {
        Success = 0,
        Fail = 1,
        Unexecuted = 2,
    }
}
