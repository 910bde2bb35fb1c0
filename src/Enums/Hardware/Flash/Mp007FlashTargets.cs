/*
 * Byte-backed flash targets for Mp007.Flash, converted by Mp007FlashTargetsExtensions.Value before
 * the upload on the FLSH path.
 */
namespace NORRILIA.Enums.Hardware.Flash
{
    public enum Mp007FlashTargets : byte
    {
        GoldBoot = 0,
        Mp007 = 1,
        Rfu1 = 2,
        Rfu2 = 3
    }
}
