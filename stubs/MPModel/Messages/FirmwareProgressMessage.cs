// Stand-in for MPModel's FirmwareProgressMessage (the outside MPModel library can't be had here).
namespace MPModel.Messages
{
    /// <summary>
    /// Firmware update progress: the step's label and the total percentage.
    /// </summary>
    public class FirmwareProgressMessage
    {
        public string[] ResultArgs { get; set; }

        public int ProgressValue { get; set; }
    }
}
