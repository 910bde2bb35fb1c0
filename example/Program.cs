/*
 * Runs one session against the Mp007Emulator: it sets up the interfaces, connects over TCP, prints
 * the unit's versions, serial number and battery state, then disconnects. The exit code is 1 when
 * the connect gives no result or an error, and 0 otherwise.
 */
using System;
using NORRILIA.Layers.Devices.Simulator;

namespace Example
{
    /// <summary>
    /// Connects over TCP to the unit at ComResources' DeviceIP, prints what it reports, and
    /// disconnects.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            var device = new Mp007Emulator();
            device.InitializeInterfaces();

            var result = device.EmulateTcpConnect();
            if (result == null || result.HasError)
            {
                // When the result is null or its Error is null, the message prints as "no result".
                Console.WriteLine("Connect failed: {0}", result == null || result.Error == null ? "no result" : result.Error.Exception.Message);
                return 1;
            }

            var info = device.DeviceInfo();
            Console.WriteLine("FPGA version: {0}", info.VersionFPGA);
            Console.WriteLine("Software version: {0}", info.VersionSoftware);
            Console.WriteLine("Serial number: {0}", info.SerialNumber);

            var status = device.GetDeviceStatus();
            Console.WriteLine("Battery: {0}, charging: {1}", status.Battery, status.IsCharging);

            // Only the success path disconnects; a failed connect returns before reaching this
            // line.
            device.Disconnect();
            return 0;
        }
    }
}
