/*
 * Drives an Mp007 through each way of connecting against the Unit that DeviceTest provides, and
 * checks both sides: the device's ActiveCommunication and what the unit recorded in Received,
 * Clock and OpenLinks. Most tests start the unit, build a device and call InitializeInterfaces
 * before connecting, and end with Disconnect. The Wi-Fi tests go through NativeWifi's WlanClient
 * as the stubs give it, which connects by a stored profile name and lists networks from the file
 * named by NATIVEWIFI_NETWORKS. A Wi-Fi loss is simulated by publishing a
 * CommunicationStateMessage on MpEventAggregator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NORRILIA.Commands.Communication;
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Commands.Communication.WLan;
using NORRILIA.Enums;
using NORRILIA.Enums.Communication;
using NORRILIA.Layers.Communication;
using NORRILIA.Layers.Devices;
using NORRILIA.Layers.Devices.Simulator;
using NORRILIA.Tools;
using Xunit;

namespace NORRILIA.Tests
{
    public class ConnectionTests : DeviceTest
    {
        [Fact]
        public void TcpConnect_RunsHeloStatusSpyStopAndClock_AndReturnsHelloReply()
        {
            var device = ConnectTcp();

            Assert.Equal(ECommunicationState.Connected, device.ActiveCommunication.State);
            // Only the four-letter code before the first space is compared, so the connect must
            // send exactly these four orders, in this order, and nothing else.
            Assert.Equal(new[] { "HELO", "GSTA", "CPCL", "STWC" }, Unit.Received.Select(order => order.Split(' ')[0]));
            Assert.Equal("HELO 0 MP 007 1.2.0 V2.0", device.SendCommand("HELO").GetResult().Trim());
            // After connect the unit holds a clock of six digits, a dash and six digits, so the
            // clock was sent in that form.
            Assert.Matches(@"^\d{6}-\d{6}$", Unit.Clock);
            device.Disconnect();
        }

        [Fact]
        public void EmulateTcpConnect_ReachesTheUnitAtTheConfiguredAddress()
        {
            Unit.Start();
            var device = new Mp007Emulator();
            device.InitializeInterfaces();

            // EmulateTcpConnect takes no address, yet reaches the Unit started above, and its
            // result carries the unit's HELO reply.
            var result = device.EmulateTcpConnect();

            Assert.False(result.HasError, Describe(result));
            Assert.StartsWith("HELO 0", result.GetResult());
            device.Disconnect();
        }

        [Fact]
        public void TcpConnect_WithNoUnitListening_FailsAndStaysDisconnected()
        {
            // There is no Unit.Start here, so nothing listens on the loopback address.
            var device = new Mp007();
            device.InitializeInterfaces();

            var result = device.Connect(new TcpConnectionEventArgs { ConnectionType = ECommunicationType.Tcp, IpAddress = "127.0.0.1" });

            Assert.True(result.HasError);
            Assert.Equal(ECommunicationResult.Fail, result.State);
            // After a failed connect ActiveCommunication is still set and reports Disconnected;
            // only Disconnect clears it, as the last test shows.
            Assert.Equal(ECommunicationState.Disconnected, device.ActiveCommunication.State);
        }

        [Fact]
        public void UsbConnect_RunsHeloOverTheUsbLink()
        {
            Unit.Start();
            var device = new Mp007();
            device.InitializeInterfaces();

            var result = device.UsbConnect("MP007-00042");

            Assert.False(result.HasError, Describe(result));
            Assert.Equal(ECommunicationType.Usb, device.ActiveCommunication.Type);
            // This reply is compared untrimmed, unlike the TCP reply in the first test.
            Assert.Equal("HELO 0 MP 007 1.2.0 V2.0", result.GetResult());
            // The last order the unit got mentions STWC, so the USB connect also ran the startup
            // sequence to its end.
            Assert.Contains("STWC", Unit.Received.Last());
            device.Disconnect();
        }

        [Fact]
        public void WifiConnect_AssociatesThenConnectsTcp_AndAWifiLossClosesTheTcpSide()
        {
            Unit.Start();
            var device = new Mp007();
            device.InitializeInterfaces();

            // WifiConnect takes the SSID, the key and the address of the TCP side; the SSID
            // becomes the interface name.
            var result = device.WifiConnect("LAB", "secret", "127.0.0.1");

            Assert.False(result.HasError, Describe(result));
            Assert.Equal(ECommunicationType.WLan, device.ActiveCommunication.Type);
            Assert.Equal("LAB", device.ActiveCommunication.InterfaceName);
            Assert.False(device.SendCommand("GSTA").HasError);

            // This message alone, with no change on the link itself, makes the device close its
            // TCP side, so the next order fails.
            MpEventAggregator.Publish(new CommunicationStateMessage { CommunicationType = ECommunicationType.WLan, State = CommunicationState.Disconnected });

            Assert.True(device.SendCommand("GSTA").HasError);
            device.Disconnect();

            // Markup in the SSID or the key stays text in the stored profile.
            result = device.WifiConnect("R&D <lab>", "a&b<c>\"d'", "127.0.0.1");
            // WlanClient's SetProfile parses the profile as XML and stores it under the text of
            // its name element, and Connect needs that exact name, so success shows the markup was
            // escaped and decodes back to the SSID.
            Assert.False(result.HasError, Describe(result));
            Assert.Equal("R&D <lab>", device.ActiveCommunication.InterfaceName);
            device.Disconnect();
        }

        [Fact]
        public void EmulatedWifi_ConnectsOverTcp_AndScanPublishesTheEmulatedNetwork()
        {
            Unit.Start();
            var device = new Mp007Emulator();
            device.InitializeInterfaces();
            var scans = new List<WlanScanMessage>();

            var result = device.WifiConnect("EMULATED", "key", "127.0.0.1");
            // The subscription is disposed right after WifiScan, so only messages published during
            // the scan are collected.
            using (MpEventAggregator.Subscribe<WlanScanMessage>(scans.Add))
                device.WifiScan();

            Assert.False(result.HasError, Describe(result));
            Assert.Equal(ECommunicationType.WlanEmulator, device.ActiveCommunication.Type);
            // Exactly one scan message, sent under the connected SSID, listing only the emulator's
            // own network.
            Assert.Equal("EMULATED", Assert.Single(scans).Sender);
            Assert.Equal("WIFI_EMULATOR", Assert.Single(scans[0].Networks).SSID);
            device.Disconnect();
        }

        [Fact]
        public void WifiScan_PublishesTheListedNetworksThatHaveNoProfile()
        {
            var list = TempFile(new byte[0]);
            // Three networks, one a line as SSID;signal quality;cipher; WlanClient reads this file
            // anew at each list request.
            File.WriteAllText(list, "KNOWN;90;CCMP\nCAFE;35;None\nOFFICE;70;TKIP\n");
            Environment.SetEnvironmentVariable("NATIVEWIFI_NETWORKS", list);
            var scans = new List<WlanScanMessage>();
            try
            {
                Unit.Start();
                var device = new Mp007();
                device.InitializeInterfaces();
                // Connecting to KNOWN stores a profile of that name, so WlanClient lists KNOWN
                // with its profile name while CAFE and OFFICE get an empty one.
                Assert.False(device.WifiConnect("KNOWN", "secret", "127.0.0.1").HasError);

                using (MpEventAggregator.Subscribe<WlanScanMessage>(scans.Add))
                    device.WifiScan();
                device.Disconnect();
            }
            finally
            {
                // Cleared in finally so that later tests see an empty network list even when this
                // one fails.
                Environment.SetEnvironmentVariable("NATIVEWIFI_NETWORKS", null);
            }

            var networks = Assert.Single(scans).Networks;
            // KNOWN, the network with a profile, is left out; the others keep file order, signal
            // quality and cipher name, so CAFE;35;None becomes CAFE:35:None.
            Assert.Equal(new[] { "CAFE:35:None", "OFFICE:70:TKIP" }, networks.Select(n => n.SSID + ":" + n.SignalQuality + ":" + n.Security));
        }

        [Fact]
        public void Disconnect_ClosesBothTunnels()
        {
            var device = ConnectTcp();
            // The BiTunnel mode that ConnectTcp uses by default opens two links to the unit.
            Assert.Equal(2, Unit.OpenLinks);

            device.Disconnect();

            Assert.Null(device.ActiveCommunication);
            // The unit may see the closes only later, so the count is polled for up to five
            // seconds.
            WaitFor(() => Unit.OpenLinks == 0);
            // An order after Disconnect returns an error result rather than throwing.
            Assert.True(device.SendCommand("HELO").HasError);
        }
    }
}
