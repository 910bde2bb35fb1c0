/*
 * Empty abstract base that gives every concrete behavior the ICommunicationBehavior type and a
 * protected constructor.
 */
using NORRILIA.Interfaces.Communication;

namespace NORRILIA.Layers.Communication.Behaviors
{
    public abstract class AbstractCommunicationBehavior : ICommunicationBehavior
    {
        protected AbstractCommunicationBehavior()
        {
        }
    }
}
