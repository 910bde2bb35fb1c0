using System.Collections.Generic;

namespace NORRILIA.Enums.Hardware.Flash
{
    /// <summary>
    /// Gives the flash offset in bytes for each target.
    /// </summary>
    public static class Mp007FlashTargetsExtensions
    {
        public static int Value(this Mp007FlashTargets target)
        {
            // Throws KeyNotFoundException for a target missing from Mapper.
            return Mapper[target];
        }

        static readonly Dictionary<Mp007FlashTargets, int> Mapper =
            new Dictionary<Mp007FlashTargets, int>
                {
                    { Mp007FlashTargets.TEXT, 0 },
                    { Mp007FlashTargets.EMP_USB, 4 * 1024 * 1024 },
                    { Mp007FlashTargets.EMP_DATA, 512 * 1024 },
                    { Mp007FlashTargets.EMP_FLASH, 12 * 1024 * 1024  }                 
                };
    }
}
