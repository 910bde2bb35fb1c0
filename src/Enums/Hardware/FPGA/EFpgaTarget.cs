/*
 * Programming targets numbered zero to nine; the Wifi and Ecran entries come in 115200 and 230400
 * variants.
 */
namespace NORRILIA.Enums.Hardware.FPGA
{
    public enum EFpgaTarget
    {
        Fpga = 0,
        Wifi115200 = 1,
        Wifi230400 = 2,
        Ecran115200 = 3,
        Ecran230400 = 4,
        Ecran115200Prog = 5,
        Dddr3 = 6,
        Flash = 7,
        Sd = 8,
        Usb = 9
    }        
}
