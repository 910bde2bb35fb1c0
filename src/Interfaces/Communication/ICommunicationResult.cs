/*
 * Outcome of a communication call: its state, an optional error, an error flag and a text result.
 */
using NORRILIA.Enums;

namespace NORRILIA.Interfaces.Communication
{
    public interface ICommunicationResult
    {
        ECommunicationResult State { get; set; }
        ICommunicationError Error { get; set; }
        bool HasError { get; set; }
        string GetResult();
    }
}
