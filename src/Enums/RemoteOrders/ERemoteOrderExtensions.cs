/*
 * Converts remote order codes to and from their four-letter command text. Command looks the code
 * up in Mapper and throws KeyNotFoundException for a code not listed. GetOrder looks up
 * ReversedMapper, built by inverting Mapper, and returns RemoteOrders.NULL for unknown text.
 * AbstractRemoteOrder uses Command to build outgoing text, and AbstractRemoteResult uses GetOrder
 * on the first four characters of incoming messages.
 */
using System.Collections.Generic;
using System.Linq;

namespace NORRILIA.Enums.RemoteOrders
{
    public static class ERemoteOrderExtensions
    {
        public static string Command(this RemoteOrders remote)
        {
            // Returns the bare four-letter text, e.g. EECR gives 'EECR'; orders append their own
            // arguments after it.
            return Mapper[remote];
        }

        /// <summary>
        /// Lookup is exact and case-sensitive, so 'helo' or 'HEL' give NULL; the text 'NULL' also
        /// maps to NULL, which callers treat as no order. A null string makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public static RemoteOrders GetOrder(this string value)
        {
            RemoteOrders order;

            if (!ReversedMapper.TryGetValue(value, out order))
            {
                return RemoteOrders.NULL;
            }

            return order;
        }

        /// <summary>
        /// Each entry's text equals its enum name. Texts must stay unique, because ToDictionary in
        /// ReversedMapper throws on a duplicate key, and type initialization then fails.
        /// </summary>
        static readonly Dictionary<RemoteOrders, string> Mapper = new Dictionary<RemoteOrders, string>
                                                                      {
                                                                          {RemoteOrders.HELO, "HELO"},
                                                                          {RemoteOrders.MHSD, "MHSD"},
                                                                          {RemoteOrders.MHGD, "MHGD"},
                                                                          {RemoteOrders.VBAT, "VBAT"},
                                                                          {RemoteOrders.TMPM, "TMPM"},
                                                                          {RemoteOrders.TMPS, "TMPS"},
                                                                          {RemoteOrders.STAT, "STAT"},
                                                                          {RemoteOrders.VFLD, "VFLD"},
                                                                          {RemoteOrders.SSPY, "SSPY"},
                                                                          {RemoteOrders.CPCL, "CPCL"},
                                                                          {RemoteOrders.CPOL, "CPOL"},
                                                                          {RemoteOrders.CPFL, "CPFL"},
                                                                          {RemoteOrders.CPRP, "CPRP"},
                                                                          {RemoteOrders.CPWP, "CPWP"},
                                                                          {RemoteOrders.RSTH, "RSTH"},
                                                                          {RemoteOrders.FLSH, "FLSH"},
                                                                          {RemoteOrders.CKSM, "CKSM"},
                                                                          {RemoteOrders.FLER, "FLER"},
                                                                          {RemoteOrders.FLWR, "FLWR"},
                                                                          {RemoteOrders.FLVE, "FLVE"},
                                                                          {RemoteOrders.NULL, "NULL"}  ,
                                                                          {RemoteOrders.SHDN, "SHDN"},
                                                                          {RemoteOrders.BOOT, "BOOT"},
                                                                          {RemoteOrders.EECR, "EECR"},
                                                                          {RemoteOrders.EECW, "EECW"},
                                                                          {RemoteOrders.GSTA, "GSTA"},
                                                                          {RemoteOrders.FWUP, "FWUP"},
                                                                          {RemoteOrders.STWC, "STWC"},
                                                                          {RemoteOrders.STRC, "STRC"}
                                                                      };

        /// <summary>
        /// Static fields initialize in textual order, so this must stay below Mapper; moved above
        /// it, Mapper would still be null when ToDictionary runs.
        /// </summary>
        static readonly Dictionary<string, RemoteOrders> ReversedMapper = Mapper.ToDictionary(pair => pair.Value, pair => pair.Key);
        
    }
}
