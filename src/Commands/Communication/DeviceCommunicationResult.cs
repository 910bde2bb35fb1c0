/*
 * Concrete communication result, adding no members beyond its base class.
 */
namespace NORRILIA.Commands.Communication
{
    public class DeviceCommunicationResult : AbstractCommunicationResult { }
}
