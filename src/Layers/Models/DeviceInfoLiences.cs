/*
 * Holds device identity details, namely the FPGA and software versions, serial number and IP,
 * along with a license list.
 */
using System.Collections.Generic;

namespace NORRILIA.Layers.Models
{
    public class DeviceInfoLiences
    {
        #region Properties
        public string VersionFPGA { get; set; }
        public string VersionSoftware { get; set; }
        public string SerialNumber { get; set; }
        public string IP { get; set; }
        public List<string> LicenseList { get; set; }
        #endregion properties

        /// <summary>
        /// Stores the list reference as given, so null stays null and later changes made by the
        /// caller are visible here.
        /// </summary>
        public DeviceInfoLiences(List<string> list)
        {
            LicenseList = list;
        }
    }
}
