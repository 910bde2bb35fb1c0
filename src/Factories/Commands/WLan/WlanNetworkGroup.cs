/*
 * A list of WlanNetwork entries that can be created empty or filled by copying the items of any
 * sequence.
 */
using System.Collections.Generic;

namespace NORRILIA.Factories.Commands.WLan
{
    public class WlanNetworkGroup : List<WlanNetwork>
    {
        public WlanNetworkGroup()
        {
        }
        public WlanNetworkGroup(IEnumerable<WlanNetwork> networks)
            : base(networks)
        {
        }
    }
}
