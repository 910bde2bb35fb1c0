/*
 * Flashes one 70000-byte image through Mp007.Flash against the Unit and checks what the unit
 * stored, the orders it got and the device's state afterwards. The FPGA version the unit reports
 * picks the path: the default takes the staged FWUP upload with progress messages, while 1.1.9 and
 * Gold1.0 take the FLSH order followed by one frame. Progress and the moment to drop the link are
 * both seen through MpEventAggregator subscriptions. The other tests cover a checksum the unit
 * rejects and the refusals Flash returns before any link is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MPModel.Messages;
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Commands.Remote;
using NORRILIA.Enums;
using NORRILIA.Enums.Hardware.Flash;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Layers.Communication;
using NORRILIA.Layers.Devices;
using NORRILIA.Tools;
using Xunit;

namespace NORRILIA.Tests
{
    public class FlashTests : DeviceTest
    {
        /// <summary>
        /// Each byte is i*7 cut to a byte, so the image is not one repeated value; for example i =
        /// 37 gives 259, stored as 3.
        /// </summary>
        private static readonly byte[] Firmware = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();

        [Fact]
        public void StagedFlash_UploadsInChunks_PollsEachStage_AndRestoresTheTimeout()
        {
            var device = ConnectTcp();
            var progress = new List<FirmwareProgressMessage>();
            var firmware = TempFile(Firmware);

            ICommunicationResult result;
            // File.OpenRead keeps the file open for reading with read sharing while Flash runs, so
            // the flash's own open must be read-only and share reading.
            using (File.OpenRead(firmware))
            using (MpEventAggregator.Subscribe<FirmwareProgressMessage>(progress.Add))
                result = device.Flash(firmware, Mp007FlashTargets.Mp007);

            Assert.False(result.HasError, Describe(result));
            Assert.Equal(Firmware, Unit.Updated);
            // Only the first six FWUP orders are checked; the stage numbers repeat as the upload
            // goes on.
            Assert.Equal(new[] { "FWUP 0000", "FWUP 0001", "FWUP 0001", "FWUP 0002", "FWUP 0001", "FWUP 0002" },
                Unit.Received.Where(order => order.StartsWith("FWUP")).Take(6));
            // Progress starts at 0, jumps to 65 and then rises by 5 up to 100.
            Assert.Equal(new[] { 0, 65, 70, 75, 80, 85, 90, 95, 100 }, progress.Select(p => p.ProgressValue));
            Assert.Equal("Verifying FPGA integration.", progress.Last().ResultArgs[0]);
            Assert.Equal(1000, device.ComTimeout);
            Assert.False(device.IsFlashing);

            // A file that another program holds for itself fails the flash, which can be retried.
            using (new FileStream(firmware, FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.Throws<IOException>(() => device.Flash(firmware, Mp007FlashTargets.Mp007));
            Assert.False(device.IsFlashing);
            Assert.Equal(1000, device.ComTimeout);
            device.Disconnect();
        }

        [Fact]
        public void FwupChecksum_ThatTheUnitRejects_FailsTheOrderAndItsLinkResult()
        {
            var device = ConnectTcp();
            // The stage orders before the final one are sent by hand, so only the last order's
            // argument differs between the two sends below.
            new FWUPOrder("0000").Send(device);
            new FWUPOrder("0001", "2").Send(device);
            new FWUPOrder("0001", "0102").Send(device);

            // After the same orders, the unit rejects 4 and accepts 3, so a rejected order can be
            // sent again in the same stage.
            var rejected = new FWUPOrder("0002", "4").Send(device);
            var accepted = new FWUPOrder("0002", "3").Send(device);

            Assert.True(rejected.HasError);
            // A rejection fails both the order's result and the link-level CommandResult under it.
            Assert.Equal(ECommunicationResult.Fail, rejected.CommandResult.State);
            Assert.True(rejected.CommandResult.HasError);
            Assert.False(accepted.HasError);
            device.Disconnect();
        }

        [Fact]
        public void Flash_IsRefusedWhileFlashingOrWithoutTheFile()
        {
            // The device is neither initialized nor connected; both refusals come before any link
            // is used.
            var device = new Mp007();

            // A missing file gives an Unexecuted result carrying FileNotFoundException rather than
            // a throw, unlike the locked file in the first test.
            var missing = device.Flash(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin"), Mp007FlashTargets.Mp007);
            // IsFlashing is settable, so a running flash can be simulated; Flash then returns
            // Unexecuted with no error attached.
            device.IsFlashing = true;
            var busy = device.Flash(TempFile(Firmware), Mp007FlashTargets.Mp007);

            Assert.Equal(ECommunicationResult.Unexecuted, missing.State);
            Assert.IsType<FileNotFoundException>(missing.Error.Exception);
            Assert.Equal(ECommunicationResult.Unexecuted, busy.State);
            Assert.Null(busy.Error);
        }

        [Fact]
        public void OlderFlash_OverTcp_SendsFlshThenTheFrameToTheTargetsOffset()
        {
            // 1.1.9 sends this flash down the FLSH path, where the default 1.2.0 took the staged
            // one.
            Unit.FpgaVersion = "1.1.9";
            var device = ConnectTcp();
            var firmware = TempFile(Firmware);

            ICommunicationResult result;
            using (File.OpenRead(firmware))
                result = device.Flash(firmware, Mp007FlashTargets.Rfu1, 10000);

            Assert.False(result.HasError, Describe(result));
            // 0x00080000 is 524288, which is 512 × 1024, the offset the unit recorded for Rfu1
            // below.
            Assert.Equal("FLASH 70000 BYTES WRITTEN AT 00080000", result.GetResult());
            // FLSH is the last order the unit got, so the frame that follows it is not counted as
            // an order.
            Assert.Equal("FLSH", Unit.Received.Last());
            Assert.Equal(512 * 1024, Unit.FlashedTarget);
            Assert.Equal(Firmware, Unit.Flashed);
            // The link still carries orders after this kind of flash.
            Assert.False(device.SendCommand("GSTA").HasError);
            device.Disconnect();
        }

        [Fact]
        public void OlderFlash_OverUsb_SendsTheFrameWithoutTheLeadingZero()
        {
            // Gold1.0 also takes the FLSH path, here over USB, and GoldBoot lands at offset 0.
            Unit.FpgaVersion = "Gold1.0";
            Unit.Start();
            var device = new Mp007();
            device.InitializeInterfaces();
            Assert.False(device.UsbConnect("MP007-00042").HasError);
            var firmware = TempFile(Firmware);

            ICommunicationResult result;
            using (File.OpenRead(firmware))
                result = device.Flash(firmware, Mp007FlashTargets.GoldBoot, 10000);

            Assert.False(result.HasError, Describe(result));
            Assert.Equal("FLASH 70000 BYTES WRITTEN AT 00000000", result.GetResult());
            Assert.Equal(0, Unit.FlashedTarget);
            Assert.Equal(Firmware, Unit.Flashed);
            device.Disconnect();
        }

        [Fact]
        public void OlderFlash_FailsWhenTheLinkGoesBeforeTheLastLine()
        {
            Unit.FpgaVersion = "Gold1.0";
            // A FlashTime of 2000 keeps the unit busy long enough for each drop to land before the
            // flash's last reply.
            Unit.FlashTime = 2000;
            var firmware = TempFile(Firmware);
            var device = ConnectTcp();

            // The local Disconnect runs on its own task 200 ms after the upload message, so the
            // subscription handler returns at once.
            var closedHere = FlashDroppingTheLink(device, firmware, () => Task.Run(() =>
            {
                Thread.Sleep(200);
                device.Disconnect();
            }));
            // Reconnects the same device to the still-running Unit for the second case.
            Assert.False(device.Connect(new TcpConnectionEventArgs { ConnectionType = ECommunicationType.Tcp, IpAddress = "127.0.0.1" }).HasError);
            // Disposing Unit closes the link from the unit's side while the flash waits.
            var closedByTheUnit = FlashDroppingTheLink(device, firmware, Unit.Dispose);

            ICommunicationResult closedByTheUsbUnit;
            // Unit is disposed by now, so the USB case gets a unit of its own with the same slow
            // flash settings.
            using (var unit = new Mp007Device.Mp007Device { FpgaVersion = "Gold1.0", FlashTime = 2000 })
            {
                unit.Start();
                var usbDevice = new Mp007();
                usbDevice.InitializeInterfaces();
                Assert.False(usbDevice.UsbConnect("MP007-00042").HasError);
                closedByTheUsbUnit = FlashDroppingTheLink(usbDevice, firmware, unit.Dispose);
            }

            // Each of the three flashes must have ended within the wait and with an error; only
            // the unit-side TCP drop is checked for IOException.
            Assert.All(new[] { closedHere, closedByTheUnit, closedByTheUsbUnit }, result => Assert.True(result != null && result.HasError));
            Assert.IsType<IOException>(closedByTheUnit.Error.Exception);
        }

        /// <summary>
        /// Flashes on a task and runs drop once the upload frame is sent; null when the flash still
        /// waits 5 s later.
        /// </summary>
        private static ICommunicationResult FlashDroppingTheLink(Mp007 device, string firmware, Action drop)
        {
            // drop runs inside the handler, on the thread that publishes the upload message; the
            // subscription lasts until the wait below ends.
            using (MpEventAggregator.Subscribe<CommandQuestion>(question => { if (question.Message == "All bytes successfully uploaded") drop(); }))
            {
                var flash = Task.Run(() => device.Flash(firmware, Mp007FlashTargets.GoldBoot));
                // A flash that throws makes Wait throw AggregateException, which fails the test
                // instead of giving a result.
                return flash.Wait(5000) ? flash.Result : null;
            }
        }
    }
}
