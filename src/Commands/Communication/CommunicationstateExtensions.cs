/*
 * Turns a CommunicationState into display text through a fixed table; a state missing from the
 * table makes the lookup throw KeyNotFoundException.
 */
using System.Collections.Generic;

namespace NORRILIA.Commands.Communication
{
    public static class CommunicationstateExtensions
    {
        public static string Name(this CommunicationState state)
        {
            return Mapper[state];
        }

        static readonly Dictionary<CommunicationState, string> Mapper =
            new Dictionary<CommunicationState, string>
                {
                    {CommunicationState.Connected, "Connected"},
                    {CommunicationState.Disconnected, "Disconnected"}
                };
    }
}
