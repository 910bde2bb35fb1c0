/*
 * Download tunnel modes; the emulator's TCP and WLAN connects both request BiTunnel.
 */
namespace NORRILIA.Enums
{
    public enum EDownloadMode
    {
        MonoTunnel = 0,
        BiTunnel = 1        
    }
}
