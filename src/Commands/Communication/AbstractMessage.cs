/*
 * Base message carrying a sender name and a text payload.
 */
namespace NORRILIA.Commands.Communication
{
    public abstract class AbstractMessage
    {
        public virtual string Sender { get; set; }

        public virtual string Message { get; set; }
    }
}
