/*
 * MP500 microcontroller interface with no members beyond those of AbstractUcCommon.
 */
using NORRILIA.Enums;

namespace NORRILIA.Layers.Hardware.Cpu
{
    public class Mp500Uc : AbstractUcCommon
    {

    }
}
