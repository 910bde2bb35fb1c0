// Stand-in for MPModel's TCP link (the outside MPModel library can't be had here): the same
// loopback link as CUsbComSynch, on the device stand-in's tunnel ports MP007_TUNNEL1_PORT
// (default 4001) and MP007_TUNNEL2_PORT (default 4002).
using MPModel.Communication.Usb;

namespace MPModel.Communication
{
    public class CTcpComSynch : CUsbComSynch
    {
        public CTcpComSynch()
            : base(Port("MP007_TUNNEL1_PORT", 4001), Port("MP007_TUNNEL2_PORT", 4002))
        {
        }

        public CTcpComSynch(bool newConnection)
            : this()
        {
        }
    }
}
