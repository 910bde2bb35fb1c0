/*
 * Maps each Mp007 flash target to a fixed integer, e.g. Mp007 is 4 * 1024 * 1024 = 4194304 and
 * Rfu2 is 12582912; an unmapped target makes the lookup throw KeyNotFoundException.
 */
using System.Collections.Generic;

namespace NORRILIA.Enums.Hardware.Flash
{
    public static class Mp007FlashTargetsExtensions
    {
        public static int Value(this Mp007FlashTargets target)
        {
            return Mapper[target];
        }

        static readonly Dictionary<Mp007FlashTargets, int> Mapper =
            new Dictionary<Mp007FlashTargets, int>
                {
                    { Mp007FlashTargets.GoldBoot, 0 },
                    { Mp007FlashTargets.Mp007, 4 * 1024 * 1024 },
                    { Mp007FlashTargets.Rfu1, 512 * 1024 },
                    { Mp007FlashTargets.Rfu2, 12 * 1024 * 1024  }                 
                };
    }
}
