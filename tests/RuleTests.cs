/*
 * Checks rules that need no unit: a SerialCommunication with no port, the licence profile list
 * with its validity and message texts, and the ordering CVersionComparer gives two version
 * strings.
 */
using NORRILIA.Enums;
using NORRILIA.Enums.Communication;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Layers.Communication;
using NORRILIA.Tools;
using Xunit;

namespace NORRILIA.Tests
{
    public class RuleTests
    {
        [Fact]
        public void SerialLink_WithoutItsPort_FailsToConnect_AndLeavesOrdersUnexecuted()
        {
            var serial = new SerialCommunication(EmpDevice.Mp007);
            ICommunicationResult answered = null;

            // Connect with null fails, and the send and disconnect that follow are reported
            // Unexecuted rather than tried; the callback has already run when the asserts read it.
            var connect = serial.Connect(null);
            serial.AsyncSendCommand("HELO", result => answered = result);
            var disconnect = serial.Disconnect();

            Assert.True(connect.HasError);
            Assert.Equal(ECommunicationResult.Fail, connect.State);
            Assert.Equal(ECommunicationResult.Unexecuted, answered.State);
            Assert.Equal(ECommunicationResult.Unexecuted, disconnect.State);
            Assert.Equal(ECommunicationState.Disconnected, serial.State);
        }

        [Fact]
        public void LicenceProfiles_ListValidityAndMessages()
        {
            var emv = new CLicenseProfil("EMVCo", "Allow the use of profile EMVCo", 5) { LicenseRemainingHours = 120 };

            // The values run from 1 to 7, but 5, EMVCo, comes last in the list.
            Assert.Equal(new[] { 1, 2, 3, 4, 6, 7, 5 }, System.Array.ConvertAll(CLicenseProfil.LicensesList, l => l.Value));
            Assert.Equal("120", emv.LicenseValidityDuration);
            // emv is a new instance, yet equals LICENSE_EMVCo and not LICENSE_FELICA, so equality
            // is not by reference.
            Assert.Equal(CLicenseProfil.LICENSE_EMVCo, emv);
            Assert.NotEqual(CLicenseProfil.LICENSE_FELICA, emv);
            // PermanentLicenseValidity shows as Permanent instead of an hour count.
            emv.LicenseRemainingHours = CLicenseProfil.PermanentLicenseValidity;
            Assert.Equal("Permanent", emv.LicenseValidityDuration);
            Assert.Equal("No ISO 14443 license available in the MP007", CLicenseProfil.GetNoLicenceMessage(CLicenseProfil.LICENSE_ISO14443, "MP007"));
            Assert.Equal("No SWP license available in the MP007. Version 1.0 does not support this license.",
                CLicenseProfil.GetLicenceVersionMinMessage(CLicenseProfil.LICENSE_SWP, "MP007", "1.0"));
        }

        [Fact]
        public void VersionComparer_ComparesNumbersThenBugfixAndReleaseSuffixes()
        {
            // The result is 1 when the second version is newer and -1 when the first is; parts
            // compare as numbers, so 10 beats 2.
            Assert.Equal(1, CVersionComparer.CompareCouplerDriverVersion("1.2.0", "1.10.0"));
            Assert.Equal(-1, CVersionComparer.CompareCouplerDriverVersion("2.0", "1.9.9"));
            // A missing part counts as equal, so 1.2 matches 1.2.5.
            Assert.Equal(0, CVersionComparer.CompareCouplerDriverVersion("1.2", "1.2.5"));
            // Plain 1.0 ranks above 1.0B1 and below 1.0R1.
            Assert.Equal(-1, CVersionComparer.CompareCouplerDriverVersion("1.0", "1.0B1"));
            Assert.Equal(1, CVersionComparer.CompareCouplerDriverVersion("1.0", "1.0R1"));
            // A lower-case b is read like B, and B2.5 is newer than b1.5.
            Assert.Equal(1, CVersionComparer.CompareCouplerDriverVersion("1.0b1.5", "1.0B2.5"));
            // An R suffix outranks a B suffix whatever their numbers.
            Assert.Equal(-1, CVersionComparer.CompareCouplerDriverVersion("1.0R1", "1.0B5"));
        }
    }
}
