using Xunit;
[assembly: CollectionBehavior(DisableTestParallelization = true)]
public class SmokeTests
{
    [Fact]
    public void Runs()
    {
        using (var device = new Mp007Device.Mp007Device())
        {
            device.Start();
            var mp = new NORRILIA.Layers.Devices.Simulator.Mp007Emulator();
            mp.InitializeInterfaces();
            var r = mp.EmulateTcpConnect();
            Assert.False(r.HasError, r.Error == null ? "" : r.Error.Exception.ToString());
            System.Console.WriteLine(mp.DeviceInfo().VersionFPGA);
            mp.Disconnect();
        }
    }
}
