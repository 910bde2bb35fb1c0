/*
 * Sends orders through a connected Mp007 and checks the Unit's replies, and checks how order
 * result objects read replies built by hand with no link at all. Settings placed on Unit before
 * ConnectTcp, such as battery, flags, EEPROM file and FPGA version, shape those replies, and
 * GetDeviceStatus, DeviceInfo, GetBoardId and GenerateKey turn them into values. Unit.Received
 * shows which EECR orders a method sent, and that a Gold board gets nothing past HELO.
 */
using System.Diagnostics;
using System.Linq;
using System.Text;
using NORRILIA.Commands.Communication.Tcp;
using NORRILIA.Commands.Remote;
using NORRILIA.Enums;
using NORRILIA.Enums.RemoteOrders;
using NORRILIA.Interfaces.Communication;
using Xunit;

namespace NORRILIA.Tests
{
    public class OrderTests : DeviceTest
    {
        [Fact]
        public void Orders_SendTextAndReadTheirReplies()
        {
            var device = ConnectTcp();
            ICommunicationResult asyncResult = null;

            var status = device.SendCommand("GSTA");
            // asyncResult is read later without waiting, so its callback must have run by the time
            // the three orders below return.
            device.AsyncSendCommand("HELO", result => asyncResult = result);
            // The EECW with arguments 0x20 and 2 writes the hex data that the EECR with the same
            // two arguments then returns.
            var write = new EECWOrder(0x20, 2, "41424344").Send(device);
            var read = new EECROrder(0x20, 2).Send(device);
            // A plain RemoteOrder of CPOL turns spying on in the unit.
            var spy = new RemoteOrder(RemoteOrders.CPOL).Send(device);

            Assert.Equal("GSTA 0 6400", status.GetResult().Trim());
            Assert.StartsWith("HELO 0 MP 007", asyncResult.GetResult());
            Assert.Equal(0, write.ReturnResult);
            Assert.Equal("41424344", read.DataRead);
            Assert.False(spy.HasError);
            Assert.True(Unit.Spying);
            device.Disconnect();
        }

        [Fact]
        public void Results_AreErrorsForAForeignAnEmptyOrAFailedReply()
        {
            // A HELO result fed a GSTA reply is an error: the reply's order code must match the
            // order.
            var foreign = new HelloOrder().CreateResultObject();
            foreign.Initialize(new TcpCommandResult(new TcpResponse { Message = "GSTA 0 6400" }));
            var empty = new GSTAOrder().CreateResultObject();
            // A result with no response at all is also an error.
            empty.Initialize(new TcpCommandResult());
            var failed = new GSTAOrder().CreateResultObject();
            // A failed link result is an error and leaves Data empty, not null.
            failed.Initialize(new TcpCommandResult { HasError = true, State = ECommunicationResult.Fail });
            var refused = new EECROrder(0x10, 6).CreateResultObject();
            // A reply with return code 1 is not an error: the code goes to ReturnResult and
            // DataRead stays null.
            refused.Initialize(new TcpCommandResult(new TcpResponse { Message = "EECR 1 0000" }));

            Assert.True(foreign.HasError);
            Assert.True(empty.HasError);
            Assert.True(failed.HasError);
            Assert.Empty(failed.Data);
            Assert.False(refused.HasError);
            Assert.Equal(1, refused.ReturnResult);
            Assert.Null(refused.DataRead);
        }

        [Fact]
        public void SetTimeout_IsTheWaitOfAnOrderThatGetsNoReply()
        {
            var device = ConnectTcp();
            try
            {
                // BOOT gets no reply from the unit, so the send waits out the 1500 ms and fails
                // with TimeoutException; the range of 1400 to 4000 ms leaves room for scheduling.
                device.SetTimeout(1500);
                var watch = Stopwatch.StartNew();
                var result = device.SendCommand("BOOT");
                watch.Stop();

                Assert.Equal(1500, device.ComTimeout);
                Assert.True(result.HasError);
                Assert.IsType<System.TimeoutException>(result.Error.Exception);
                Assert.InRange(watch.ElapsedMilliseconds, 1400, 4000);
            }
            finally
            {
                device.SetTimeout(1000);
                device.Disconnect();
            }
        }

        [Fact]
        public void GetDeviceStatus_DecodesBatteryAndFlags()
        {
            Unit.Battery = 90;
            // 0x0C sets the bits 0x04 and 0x08; the device then reports charging and start-stop
            // change true and both alarms false.
            Unit.Flags = 0x0C;
            var device = ConnectTcp();

            var status = device.GetDeviceStatus();

            Assert.Equal(90, status.Battery);
            Assert.False(status.AlarmTemperature);
            Assert.False(status.AlarmBattery);
            Assert.True(status.IsCharging);
            Assert.True(status.IsChangeStartStop);
            device.Disconnect();
        }

        [Fact]
        public void DeviceInfo_ReadsSerialAndBoardId_AndSkipsEmptyLicenceSlots()
        {
            var eeprom = new byte[256];
            // The serial goes at 0x20 and six board bytes at 0x30; the rest of the 256 bytes stays
            // zero, so every licence slot reads empty.
            Encoding.ASCII.GetBytes("MP007-00042").CopyTo(eeprom, 0x20);
            new byte[] { 0x12, 0x34, 0x56, 0x78, 0x9A, 0xBC }.CopyTo(eeprom, 0x30);
            Unit.EepromFile = TempFile(eeprom);
            var device = ConnectTcp();

            var info = device.DeviceInfo();

            Assert.Equal("1.2.0", info.VersionFPGA);
            Assert.Equal("V2.0", info.VersionSoftware);
            Assert.Equal("MP007-00042", info.SerialNumber);
            Assert.Empty(info.LicenseList);
            // DeviceInfo sends two EECR reads, then six more 8 apart from 64 to 104, and no other.
            Assert.Equal(new[] { "EECR 16", "EECR 24", "EECR 64", "EECR 72", "EECR 80", "EECR 88", "EECR 96", "EECR 104" },
                Unit.Received.Where(order => order.StartsWith("EECR")));
            // The six board bytes in hex, followed by 0000 from the two zero bytes after them.
            Assert.Equal("123456789ABC0000", device.GetBoardId());
            // The key reads as 00, the first four board bytes, 00, the next two, then the last
            // four hex digits of the argument.
            Assert.Equal("0012345678009ABC3037", device.GenerateKey("4D50303037"));
            device.Disconnect();
        }

        [Fact]
        public void DeviceInfo_IsNullWhenTheUnitRefusesTheSerialRead()
        {
            // A 16-byte EEPROM ends before 0x20, where the serial sits, so the unit refuses the
            // read and DeviceInfo gives null.
            Unit.EepromFile = TempFile(new byte[16]);
            var device = ConnectTcp();

            Assert.Null(device.DeviceInfo());
            device.Disconnect();
        }

        [Fact]
        public void GoldBoard_SkipsStatusClockEepromAndBoardId()
        {
            Unit.FpgaVersion = "Gold1.0";
            var device = ConnectTcp();

            var info = device.DeviceInfo();

            // With a Gold FPGA version neither the connect nor DeviceInfo sends anything past
            // HELO.
            Assert.Equal(new[] { "HELO" }, Unit.Received.Select(order => order.Split(' ')[0]));
            // Status and board id come back null instead of being read, and the version comes from
            // the HELO reply alone.
            Assert.Null(device.GetDeviceStatus());
            Assert.Null(device.GetBoardId());
            Assert.Equal("Gold1.0", info.VersionFPGA);
            Assert.Null(info.SerialNumber);
            device.Disconnect();
        }

        [Fact]
        public void ParseMessage_KnowsOrderCodesOnly()
        {
            // The reply splits on spaces into Data, and its first word must name a RemoteOrders
            // member.
            var status = AbstractRemoteResult.ParseMessage(new TcpResponse { Message = "GSTA 0 5A0C" });

            Assert.Equal(RemoteOrders.GSTA, status.RemoteOrder);
            Assert.Equal(new[] { "GSTA", "0", "5A0C" }, status.Data);
            Assert.False(status.HasError);
            // An unknown code, a short message and null all give null rather than throwing.
            Assert.Null(AbstractRemoteResult.ParseMessage(new TcpResponse { Message = "ABCD 0" }));
            Assert.Null(AbstractRemoteResult.ParseMessage(new TcpResponse { Message = "GST" }));
            Assert.Null(AbstractRemoteResult.ParseMessage(null));
        }
    }
}
