/*
 * A settable snapshot of device status: battery level, temperature and battery alarms, and the
 * charging and start/stop-change flags.
 */
namespace NORRILIA.Layers.Models
{
    public class DeviceStatus
    {

        #region properties
        public int Battery { get; set; }
        public bool AlarmTemperature { get; set; }
        public bool AlarmBattery { get; set; }
        public bool IsCharging { get; set; }
        public bool IsChangeStartStop { get; set; }
        #endregion properties
        /// <summary>
        /// Sets the same values the field defaults would give, so a new status has zero battery and
        /// every flag false.
        /// </summary>
        public DeviceStatus()
        {
            Battery = 0;
            AlarmBattery = false;
            AlarmTemperature = false;
            IsCharging = false;
            IsChangeStartStop = false;
        }

    }
}
