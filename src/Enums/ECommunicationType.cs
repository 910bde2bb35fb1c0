/*
 * Transport kinds for an interface; the default zero value is Unknown.
 */
namespace NORRILIA.Enums
{
    public enum ECommunicationType
    {
        Unknown = 0,
        Serial = 1,
        Tcp = 2,
        Usb = 3,
        WLan = 4,
        WlanEmulator = 5,
    }
}
