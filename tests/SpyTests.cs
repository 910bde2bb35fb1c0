/*
 * Checks that spying on a connected device relays the unit's bytes to `MpSpyData` subscribers and,
 * when debug modes are set, writes them to the debug log. `OnSpyData` appends every event's bytes
 * to `_spied`, which the tests poll through `SpiedCount`. The second test uses `Unit.OpenLinks` to
 * follow when the MonoTunnel download link opens and closes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MPModel.Tools.Ini;
using NORRILIA.DataObjects;
using NORRILIA.Enums;
using NORRILIA.Layers.Communication;
using NORRILIA.Tools;
using Xunit;

namespace NORRILIA.Tests
{
    public class SpyTests : DeviceTest
    {
        /// <summary>
        /// Bytes from all received events, in arrival order; each access locks it because the
        /// handler and the test both touch it.
        /// </summary>
        private readonly List<byte> _spied = new List<byte>();

        private void OnSpyData(MpSpyData data)
        {
            lock (_spied) _spied.AddRange(data.Data);
        }

        private int SpiedCount
        {
            get { lock (_spied) return _spied.Count; }
        }

        [Fact]
        public void Spy_RelaysTheUnitsBytes_AndLogsThemAsHexAndBits()
        {
            // The unit serves bytes 0 to 63, so the expected relayed sequence is exactly 0x00
            // through 0x3F.
            Unit.SpyFile = TempFile(Enumerable.Range(0, 64).Select(i => (byte)i).ToArray());
            var log = TempFile(new byte[0]);
            // Both flags are combined so the log holds each byte as hex and as eight-bit binary,
            // matching the two `Contains` checks below.
            MPManagerLiteIniFile.Instance.Mp007DebugMode = EMp007DebugMode.BytesRead | EMp007DebugMode.BinaryData;
            MPManagerLiteIniFile.Instance.MpsdkDebugPath = log;
            var device = ConnectTcp();
            try
            {
                using (MpEventAggregator.Subscribe<MpSpyData>(OnSpyData))
                {
                    device.StartSpy();
                    WaitFor(() => SpiedCount >= 64);
                    device.StopSpy();
                }
            }
            finally
            {
                // Reset inside `finally` so the debug mode stays off for later tests even if the
                // wait throws.
                MPManagerLiteIniFile.Instance.Mp007DebugMode = EMp007DebugMode.None;
                device.Disconnect();
            }

            Assert.False(device.IsSpying);
            // The wait accepts 64 or more bytes, so only the first 64 are compared.
            Assert.Equal(Enumerable.Range(0, 64).Select(i => (byte)i), _spied.Take(64));
            var logged = File.ReadAllText(log);
            Assert.Contains("000102030405060708090A0B0C0D0E0F", logged);
            Assert.Contains("00000000 00000001 00000010 00000011", logged);
        }

        [Fact]
        public void MonoTunnel_OpensTheDownloadTunnelOnlyWhenAsked()
        {
            Unit.SpyFile = TempFile(new byte[] { 0xC0, 0xFF, 0xEE });
            var device = ConnectTcp(EDownloadMode.MonoTunnel);
            using (MpEventAggregator.Subscribe<MpSpyData>(OnSpyData))
            {
                device.StartSpy();
                // The fixed pause gives any stray spy data time to arrive, showing that nothing
                // flows while only one link is open.
                Thread.Sleep(300);
                Assert.Equal(0, SpiedCount);
                Assert.Equal(1, Unit.OpenLinks);

                device.OpenDownload(ECommunicationType.Tcp);
                WaitFor(() => SpiedCount > 0);
                device.StopSpy();
                device.CloseDownload();
            }

            // Closing the download drops the count back to the single main link.
            WaitFor(() => Unit.OpenLinks == 1);

            // Disconnecting with the download open closes it, and it opens again after a reconnect.
            device.OpenDownload(ECommunicationType.Tcp);
            WaitFor(() => Unit.OpenLinks == 2);
            device.Disconnect();
            WaitFor(() => Unit.OpenLinks == 0);
            Assert.False(device.Connect(new TcpConnectionEventArgs { ConnectionType = ECommunicationType.Tcp, DownloadMode = EDownloadMode.MonoTunnel, IpAddress = "127.0.0.1" }).HasError);
            device.OpenDownload(ECommunicationType.Tcp);
            WaitFor(() => Unit.OpenLinks == 2);
            device.Disconnect();
        }
    }
}
