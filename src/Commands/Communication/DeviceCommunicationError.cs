/*
 * Concrete communication error, adding no members beyond its base class.
 */
namespace NORRILIA.Commands.Communication
{
    public class DeviceCommunicationError : AbstractCommunicationError { }
}
