/*
 * Byte-backed remote order codes, numbered one after another from 0x0 to 0x1C with NULL last.
 * Mp007.Flash sends FLSH through a RemoteOrder before uploading on its older flashing path.
 */
namespace NORRILIA.Enums.RemoteOrders
{
    public enum RemoteOrders : byte
    {
        HELO = 0x0,
        MHSD = 0x1,
        MHGD = 0x2,
        VBAT = 0x3,
        TMPM = 0x4,
        TMPS = 0x5,
        STAT = 0x6,
        VFLD = 0x7,
        SSPY = 0x8,
        CPCL = 0x9,
        CPOL = 0xA,
        CPFL = 0xB,
        CPRP = 0xC,
        CPWP = 0xD,
        RSTH = 0xE,
        FLSH = 0xF,
        CKSM = 0x10,
        FLER = 0x11,
        FLWR = 0x12,
        FLVE = 0x13,
        SHDN = 0x14,
        BOOT = 0x15,
        EECR = 0x16,
        EECW = 0x17,
        GSTA = 0x18,
        FWUP = 0x19,
        STWC = 0x1A,
        STRC = 0x1B,
        NULL = 0x1C
    }
}
