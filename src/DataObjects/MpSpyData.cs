/*
 * Pairs a raw byte payload with the device it came from.
 */
using NORRILIA.Enums;

namespace NORRILIA.DataObjects
{
    public class MpSpyData
    {
        public EmpDevice Sender { get; set; }

        public byte[] Data { get; set; }
    }
}
