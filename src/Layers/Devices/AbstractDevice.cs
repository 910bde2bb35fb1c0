/*
 * Implements the shared behaviour of a device that reaches hardware through one of several
 * communication interfaces, chosen on connect and kept in ActiveCommunication. Connect selects the
 * interface, optionally opens a download tunnel, then sends hello, status and other orders, and
 * stores the two version strings that the status, board-id and licence reads check later.
 * Synchronous SendCommand and Upload wrap their asynchronous counterparts with an AutoResetEvent
 * and a timeout. DeviceInfo reads a serial number and licence slots from EEPROM, decrypts each
 * slot with a key built from board id and serial, and keeps only licences that pass VerifLicense.
 * UploadSpy streams a file in 64 KiB chunks with retries, checksums and progress messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MPModel.Conversions;
using MPModel.Messages;
using NORRILIA.Commands.Communication;
using NORRILIA.Commands.Remote;
using NORRILIA.Commands.Remote.Results;
using NORRILIA.Enums;
using NORRILIA.Enums.Communication;
using NORRILIA.Enums.RemoteOrders;
using NORRILIA.Factories.Commands.Usb;
using NORRILIA.Interfaces;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Interfaces.Hardware;
using NORRILIA.Layers.Communication;
using NORRILIA.Layers.Models;
using NORRILIA.Tools;
using System.Threading;
using MPModel.Tools;
using System.Windows;
using System.Text;

namespace NORRILIA.Layers.Devices
{
    /// <summary>
    /// AbstractDevice
    /// </summary>
    public abstract class AbstractDevice : IDevice
    {
        private const string DEVICE_NAME = @"MPDevice";
        /// <summary>
        /// Licence codes: VerifLicense compares each with the four characters at offset 16 of the
        /// decrypted licence read from its own EEPROM slot.
        /// </summary>
        private const string CODE_LICENCE_TELECOM = "4390";
        private const string CODE_LICENCE_NFC = "4391";
        private const string CODE_LICENCE_EMVCO = "4392";
        private const string CODE_LICENCE_WIRELESS_CHARGING = "4404";
        private const string CODE_LICENCE_CONTACT = "4416";
        private const string CODE_LICENCE_EXPERT_MODE = "4395";
        /// <summary>
        /// A slot whose raw read equals this value is skipped without decrypting.
        /// </summary>
        private const string NO_LICENCE_PRESENT = "00000000000000000000000000000000";

        #region State variables

        /// <summary>
        /// True between OpenDownload and CloseDownload when the download was opened outside
        /// BiTunnel mode.
        /// </summary>
        private bool _downloading = false;

        #endregion

        #region Underlying fields

        /// <summary>
        /// Upload progress of the file alone, 0 to 100, set per chunk in UploadSpy before being
        /// scaled by UPLOAD_STEP_PERCENT.
        /// </summary>
        protected int _updatePercent;

        /// <summary>
        /// Filled from the hello reply in Connect and null until then; GetDeviceStatus and
        /// GetBoardId call Contains on it, so Connect must have run first.
        /// </summary>
        protected string _versionFPGA;

        /// <summary>
        /// Second version string from the hello reply; DeviceInfo skips serial and licence reads
        /// when it is "V1.0" or null.
        /// </summary>
        protected string _versionSoft;

        /// <summary>
        /// UploadSpy maps its own 0 to 100 progress onto 0 to this value of the total progression.
        /// </summary>
        protected const int UPLOAD_STEP_PERCENT = 70;

        protected const int ERASE_STEP_PERCENT = 10;

        protected const int WRITE_STEP_PERCENT = 10;

        protected const int VERIFY_STEP_PERCENT = 10;

        protected const int MAXIMUM_PERCENT = 100;

        protected const int MINIMUM_PERCENT = 100;

        protected const string UPLOAD_STEP_LABEL = "Uploading firmware.";

        protected const string ERASE_STEP_LABEL = "Removing previous firmware.";

        protected const string WRITE_STEP_LABEL = "Installing uploaded firmware.";

        protected const string CHECK_STEP_LABEL = "Verifying FPGA integration.";

        protected const string INSTALLATION_PROGRESS = "Total progression";

        protected const string FINISH_MESSAGE = "FPGA correctly updated.";

        protected const string ERROR_MESSAGE = "An error has occurred during the firmware update.";

        protected const string ERROR_TIMEOUT_MESSAGE = "A timeout has occurred during the firmware update.";
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The device type.
        /// </value>
        public abstract EmpDevice DeviceType { get; }

        /// <summary>
        /// The device name
        /// </summary>
        public virtual string Name
        {
            get { return DEVICE_NAME; }
        }

        /// <summary>
        /// Sets the timeout.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        public void SetTimeout(int timeout)
        {
            ComTimeout = timeout;
        }

        /// <summary>
        /// Gets or sets the communication timeout.
        /// </summary>
        /// <value>
        /// The communication timeout.
        /// </value>
        public int ComTimeout
        {
            get
            {
                // Backed by a static on UsbCommandFactory, so the value is shared by every device
                // and command built by that factory, not stored per instance.
                return UsbCommandFactory.ComTimeout;
            }
            set
            {
                UsbCommandFactory.ComTimeout = value;
            }
        }
        /// <summary>
        /// Send a command to Remote diag
        /// </summary>
        public ICommunicationResult SendCommand(string command)
        {
            // The timeout is read once, so a change during the wait does not affect this call.
            int timeout = ComTimeout;            
            var autoResetEvent = new AutoResetEvent(false);
            ICommunicationResult result = null;
            Action<ICommunicationResult> ar = (commandResult) =>
            {
                result = commandResult;
                autoResetEvent.Set();
            };

            // When there is no active communication the callback runs synchronously before
            // WaitOne; the AutoResetEvent stays signaled, so the wait returns at once with the
            // failure result.
            this.AsyncSendCommand(command, ar);

            // On timeout the callback's result is discarded and a Fail result carrying a
            // TimeoutException is returned instead.
            if (!autoResetEvent.WaitOne(timeout))
            {
                result = new DeviceCommunicationResult
                {
                    HasError = true,
                    State = ECommunicationResult.Fail,
                    Error = new DeviceCommunicationError
                    {
                        Exception = new TimeoutException(@"Command Timeout")
                    }
                };
            }

            return result;
        }

        /// <summary>
        /// Asyncsend ic mp command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="callbackAction">The callback action.</param>
        public ICommunicationResult AsyncSendCommand(string command, Action<ICommunicationResult> callbackAction)
        {
            var icCommunicationResult = new DeviceCommunicationResult
            {
                State = ECommunicationResult.Unexecuted
            };
            // With a connection the interface's own result is returned and the local Unexecuted
            // result is dropped.
            if (ActiveCommunication != null)
            {
                return ActiveCommunication.AsyncSendCommand(command, callbackAction);
            }
            // Without a connection the failure is both passed to the callback and returned, so
            // callers see it either way.
            icCommunicationResult.State = ECommunicationResult.Fail;
            icCommunicationResult.HasError = true;
            icCommunicationResult.Error = new DeviceCommunicationError
            {
                Exception = new NullReferenceException()
            };
            callbackAction.Invoke(icCommunicationResult);

            return icCommunicationResult;
        }

        #region Interfaces

        public virtual IEnumerable<ICommunication> ComInterfaces { get; set; }

        public virtual IEnumerable<IPhysicalInterface> PhysicalInterfaces { get; set; }

        public virtual void InitializeInterfaces()
        {
        }

        public virtual ICommunication GetCommunicationInterface(ECommunicationType type)
        {
            // First throws InvalidOperationException when no interface of the requested type is
            // present, so Connect and Scan fail for a type the device does not offer.
            return ComInterfaces.First(ifce => ifce.Type == type);
        }

        public virtual IPhysicalInterface GetPhysicalInterface(EPhysicalInterfaceType type)
        {
            return PhysicalInterfaces.First(ifce => ifce.InterfaceType == type);
        }

        /// <summary>
        /// Every send, upload and download goes through this interface; null means not connected
        /// and makes AsyncSendCommand and AsyncUpload fail with a NullReferenceException result.
        /// </summary>
        public ICommunication ActiveCommunication { get; set; }

        #endregion

        public virtual ICommunicationResult Connect(AbstractConnectionEventArgs args)
        {
            // Check if already connected
            if (ActiveCommunication != null && ActiveCommunication.State == ECommunicationState.Connected)
            {
                return new DeviceCommunicationResult
                {
                    State = ECommunicationResult.Success
                };
            }

            // The interface is chosen and its download mode set before connecting, because the
            // mode decides whether OpenDownload runs right after.
            ActiveCommunication = GetCommunicationInterface(args.ConnectionType);
            ActiveCommunication.InitializeDownloadMode(args.DownloadMode);

            var result = ActiveCommunication.Connect(args);

            // In BiTunnel mode a successful connect is followed by OpenDownload and its result
            // replaces the connect result; any other mode keeps the connect result.
            result = (null != result && !result.HasError && ActiveCommunication.DownloadMode == EDownloadMode.BiTunnel)
                         ? ActiveCommunication.OpenDownload()
                         : result;
            if (result == null || result.HasError) return result;

            HelloOrder hello = new HelloOrder();
            var res = hello.Send(this, false);
            // From here the hello order's command result is what Connect returns, not the connect
            // result.
            result = res.CommandResult;
            // Versions are only overwritten when present, so a reply missing one keeps the value
            // from a previous Connect.
            if (res.Version1 != null)
                _versionFPGA = res.Version1;

            if (res.Version2 != null)
                _versionSoft = res.Version2;

            // Don't checkup the status if it's the Gold version of the board
            if (res.Version1 != null && !res.Version1.Contains("Gold"))
            {
                GSTAOrder status = new GSTAOrder();
                status.Send(this, false);
                this.StopSpy();
            }

            // The timestamp order is sent when CompareCouplerDriverVersion of "1.2.0" against
            // Version1 returns zero or more and the version is not a Gold one.
            if (CVersionComparer.CompareCouplerDriverVersion("1.2.0", res.Version1) >= 0 && !res.Version1.Contains("Gold"))
            {
                // The order carries the local time as day, month, two-digit year, a dash, then
                // hours, minutes and seconds.
                STWCOrder orderSTWC = new STWCOrder(DateTime.Now.ToString("ddMMyy-HHmmss"));
                orderSTWC.Send(this, false);
            }
            return result;
        }
        public DeviceStatus GetDeviceStatus()
        {
            // Don't checkup the status if it's the Gold version of the board
            if (_versionFPGA.Contains("Gold")) return null;

            GSTAOrder status = new GSTAOrder();
            GSTAResult result = status.Send(this, false);

            var newStatus = new DeviceStatus()
            {
                Battery = result.Battery,
                AlarmBattery = result.BitAlarmBat,
                AlarmTemperature = result.BitAlarmTemp,
                IsCharging = result.BitIsCharging,
                IsChangeStartStop = result.BitStartStop
            };

            return newStatus;
        }

        public DeviceInfoLiences DeviceInfo()
        {
            // Starts with an empty licence list; when the checks below fail, only the two version
            // strings are returned.
            DeviceInfoLiences deviceInfo = new DeviceInfoLiences(new List<string>());

            // Bypass the serial number check if it's the Gold version of the board
            deviceInfo.VersionFPGA = _versionFPGA;
            deviceInfo.VersionSoftware = _versionSoft;

            if (deviceInfo.VersionFPGA != null
               && deviceInfo.VersionSoftware != null
               && !deviceInfo.VersionFPGA.Contains("Gold")
               && !deviceInfo.VersionSoftware.Equals("V1.0"))
            {
                String serialNumberHex = string.Empty;
                int address = 0x10; //Address EEPROM for serial number
                int length = 0x06;  //Length serial number                
                EECROrder eecrOrder = new EECROrder(address, length);
                EECRResult eecrResult = eecrOrder.Send(this, false);

                if (eecrResult.ReturnResult == 0 && eecrResult.DataRead != null)
                {
                    // The last two hex characters (one byte) are dropped before conversion; a
                    // 14-character read gives 12 characters, so 6 bytes decoded as UTF-8 text.
                    serialNumberHex = eecrResult.DataRead.Substring(0, eecrResult.DataRead.Length - 2);
                    var serialNumberBytes = CHexTools.ConvertHexStringToBytes(serialNumberHex);
                    var serialNumberChars = Encoding.UTF8.GetChars(serialNumberBytes);

                    deviceInfo.SerialNumber = new string(serialNumberChars);
                }
                else
                {
                    // A failed serial read returns null, which differs from a result that simply
                    // has no licences.
                    return null;
                }

                // A read of exactly two characters leaves an empty hex serial, and the result is
                // returned with the serial set but no licences.
                if (String.IsNullOrEmpty(serialNumberHex)) return deviceInfo;
                // The key is built from the hex serial, while VerifLicense later compares against
                // the decoded SerialNumber text.
                var key = GenerateKey(serialNumberHex);

                // Six licence slots follow, 8 bytes each, from 0x40 to 0x68 in steps of 0x08; each
                // is decrypted with the same key and checked against its own licence code.
                address = 0x40;
                length = 0x08;
                eecrOrder = new EECROrder(address, length);
                eecrResult = eecrOrder.Send(this, false);

                // A failed read, a null read or an unset slot is left out silently; only a
                // decrypted licence that passes VerifLicense is added.
                if (eecrResult.ReturnResult == 0 && eecrResult.DataRead != null && !eecrResult.DataRead.Equals(NO_LICENCE_PRESENT))
                {
                    string decrypted_license_telecom = MPModel.Tools.MpAes.Decrypt(eecrResult.DataRead, key);
                    var verifLicense = VerifLicense(decrypted_license_telecom, deviceInfo.SerialNumber, CODE_LICENCE_TELECOM);
                    if (verifLicense)
                        deviceInfo.LicenseList.Add(decrypted_license_telecom);
                }

                address = 0x48;
                eecrOrder = new EECROrder(address, length);
                eecrResult = eecrOrder.Send(this, false);

                if (eecrResult.ReturnResult == 0 && eecrResult.DataRead != null && !eecrResult.DataRead.Equals(NO_LICENCE_PRESENT))
                {
                    string decrypted_license_nfc = MPModel.Tools.MpAes.Decrypt(eecrResult.DataRead, key);
                    var verifLicense = VerifLicense(decrypted_license_nfc, deviceInfo.SerialNumber, CODE_LICENCE_NFC);
                    if (verifLicense)
                        deviceInfo.LicenseList.Add(decrypted_license_nfc);
                }

                address = 0x50;
                eecrOrder = new EECROrder(address, length);
                eecrResult = eecrOrder.Send(this, false);

                if (eecrResult.ReturnResult == 0 && eecrResult.DataRead != null && !eecrResult.DataRead.Equals(NO_LICENCE_PRESENT))
                {
                    string decrypted_license_emv = MPModel.Tools.MpAes.Decrypt(eecrResult.DataRead, key);
                    var verifLicense = VerifLicense(decrypted_license_emv, deviceInfo.SerialNumber, CODE_LICENCE_EMVCO);
                    if (verifLicense)
                        deviceInfo.LicenseList.Add(decrypted_license_emv);                    
                }

                address = 0x58;
                eecrOrder = new EECROrder(address, length);
                eecrResult = eecrOrder.Send(this, false);

                if (eecrResult.ReturnResult == 0 && eecrResult.DataRead != null && !eecrResult.DataRead.Equals(NO_LICENCE_PRESENT))
                {
                    string decrypted_license_charging = MPModel.Tools.MpAes.Decrypt(eecrResult.DataRead, key);
                    var verifLicense = VerifLicense(decrypted_license_charging, deviceInfo.SerialNumber, CODE_LICENCE_WIRELESS_CHARGING);
                    if (verifLicense)
                        deviceInfo.LicenseList.Add(decrypted_license_charging);
                }

                address = 0x60;
                eecrOrder = new EECROrder(address, length);
                eecrResult = eecrOrder.Send(this, false);

                if (eecrResult.ReturnResult == 0 && eecrResult.DataRead != null && !eecrResult.DataRead.Equals(NO_LICENCE_PRESENT))
                {
                    string decrypted_license_contact = MPModel.Tools.MpAes.Decrypt(eecrResult.DataRead, key);
                    var verifLicense = VerifLicense(decrypted_license_contact, deviceInfo.SerialNumber, CODE_LICENCE_CONTACT);
                    if (verifLicense)
                        deviceInfo.LicenseList.Add(decrypted_license_contact);
                }

                address = 0x68;
                eecrOrder = new EECROrder(address, length);
                eecrResult = eecrOrder.Send(this, false);

                if (eecrResult.ReturnResult == 0 && eecrResult.DataRead != null && !eecrResult.DataRead.Equals(NO_LICENCE_PRESENT))
                {
                    string decrypted_license_expert = MPModel.Tools.MpAes.Decrypt(eecrResult.DataRead, key);
                    var verifLicense = VerifLicense(decrypted_license_expert, deviceInfo.SerialNumber, CODE_LICENCE_EXPERT_MODE);
                    if (verifLicense)
                        deviceInfo.LicenseList.Add(decrypted_license_expert);
                }
            }

            return deviceInfo;
        }

        public string GetBoardId()
        {
            // Don't read the board ID if it's the Gold version of the board
            if (_versionFPGA.Contains("Gold")) return null;

            // The same address is read in GenerateKey with one byte fewer.
            int boardIdAddress = 0x18; //Address EEPROM for Board ID
            int boardIdLength = 0x04;  //Length Board ID

            var boardIdOrder = new EECROrder(boardIdAddress, boardIdLength);
            EECRResult boardIdResult = boardIdOrder.Send(this, false);
            string idHexString = string.Empty;
            // A failed read returns an empty string, while a Gold board returns null.
            if (boardIdResult.ReturnResult == 0)
            {
                idHexString = boardIdResult.DataRead;
            }

            return idHexString;
        }

        /// <summary>
        /// Checks a decrypted licence against the serial and the slot's code, showing a modal
        /// message box that blocks the calling thread on either mismatch.
        /// </summary>
        private bool VerifLicense(string licenseDecrypt, string serialNumber, string codeLicense)
        {
            try
            {
                // The first eight characters must equal the serial from index 3 on; serial
                // "ABC12345678" requires the licence to start with "12345678".
                if (licenseDecrypt.Substring(0, 8) != serialNumber.Substring(3))
                {
                    MessageBox.Show("Corrupted license, wrong serial number", "Decrypt License");
                    return false;
                }
                // Characters 16 to 19 must equal the slot's code, for example "4392" for the slot
                // at 0x50.
                if (licenseDecrypt.Substring(16, 4) != codeLicense)
                {
                    MessageBox.Show("Corrupted license, wrong license code", "Decrypt License");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // A null or too short string makes Substring or the comparison throw; the
                // exception is logged and the licence rejected without a message box.
                CFileTools.TraceError(ex);
                return false;
            }
            return true;
        }
        
        public string GenerateKey(string serialNumber)
        {
            int boardIdAddress = 0x18; //Address EEPROM for Board ID
            int boardIdLength = 0x03;  //Length Board ID

            var boardIdOrder = new EECROrder(boardIdAddress, boardIdLength);
            // If this read fails, the board id stays empty and createKey returns an empty key.
            var boardIdResult = boardIdOrder.Send(this, false);
            string idHexString = string.Empty;
            if (boardIdResult.ReturnResult == 0)
            {
                idHexString = boardIdResult.DataRead;
            }

            // The first six hex characters of the serial are dropped; a hex serial shorter than
            // six characters makes Substring throw.
            return createKey(idHexString, serialNumber.Substring(6));
        }

        private string createKey(string boardId, string serialNumberAscii)
        {
            // An empty board id or serial part yields an empty key instead of a partial one.
            if (String.IsNullOrEmpty(boardId) || String.IsNullOrEmpty(serialNumberAscii))
            {
                return string.Empty;
            }

            // The board id must hold at least 12 characters; board id "0123456789AB" with serial
            // part "D4E5F6" gives "00" + "01234567" + "00" + "89AB" + "D4E5F6".
            return "00" + boardId.Substring(0, 8) + "00" + boardId.Substring(8, 4) + serialNumberAscii;

        }

        public virtual ICommunicationResult WifiConnect(string requestedSsid, string requestedKey)
        {
            // Both Wi-Fi variants use BiTunnel mode, so Connect also opens the download on
            // success.
            return this.Connect(new WlanConnectionEventArgs
            {
                ConnectionType = ECommunicationType.WLan,
                DownloadMode = EDownloadMode.BiTunnel,
                Ssid = requestedSsid,
                Key = requestedKey
            });
        }

        public virtual ICommunicationResult WifiConnect(string requestedSsid, string requestedKey,string ipAddress)
        {
            return this.Connect(new WlanConnectionEventArgs
            {
                ConnectionType = ECommunicationType.WLan,
                DownloadMode = EDownloadMode.BiTunnel,
                Ssid = requestedSsid,
                Key = requestedKey,
                IpAddress = ipAddress
            });
        }

        public virtual ICommunicationResult UsbConnect(string serialNumber)
        {
            // The serial number is passed to the USB interface inside the Setting string, as
            // "USB:" followed by the serial.
            return this.Connect(new UsbConnectionEventArgs
            {
                ConnectionType = ECommunicationType.Usb,
                DownloadMode = EDownloadMode.BiTunnel,
                Setting = String.Format(@"USB:{0}", serialNumber)
            });
        }

        /// <summary>
        /// Starts the spy.
        /// </summary>
        public virtual void StartSpy()
        {
            // Repeated calls while spying send nothing; the flag is set before the order goes out.
            if (IsSpying) { return; }

            IsSpying = true;

            UsbCommandFactory.AskStopSpy = false;

            // AskStopSpy is cleared before the start order is sent.
            var remoteOrder = new RemoteOrder(RemoteOrders.CPOL);
            remoteOrder.Send(this, false);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is spying.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is spying; otherwise, <c>false</c>.
        /// </value>
        public bool IsSpying { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is flashing.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is flashing; otherwise, <c>false</c>.
        /// </value>
        public bool IsFlashing { get; set; }

        /// <summary>
        /// Stops the spy.
        /// </summary>
        public virtual void StopSpy()
        {
            // The stop order is sent even when IsSpying is already false; the flags change only
            // after sending.
            var remoteOrder = new RemoteOrder(RemoteOrders.CPCL);
            remoteOrder.Send(this, false);

            IsSpying = false;
            UsbCommandFactory.AskStopSpy = true;
        }

        /// <summary>
        /// Wifis the scan.
        /// </summary>
        public virtual void WifiScan()
        {
            Scan(ECommunicationType.WLan);
        }

        protected virtual void Scan(ECommunicationType type)
        {
            // Throws through GetCommunicationInterface when no interface of that type exists.
            ICommunication communication = GetCommunicationInterface(type);
            communication.Scan();
        }

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        public virtual void Disconnect()
        {
            if (ActiveCommunication == null) return;
            // A download opened in another mode is closed too, which clears _downloading, so
            // OpenDownload works again after a reconnect.
            if (_downloading) CloseDownload();
            // A BiTunnel download opened in Connect is closed before the link itself.
            if (ActiveCommunication.DownloadMode == EDownloadMode.BiTunnel)
                ActiveCommunication.CloseDownload();
            this.ActiveCommunication.Disconnect();
            // Clearing the reference makes the next Connect take the full path instead of the
            // already-connected shortcut.
            this.ActiveCommunication = null;
        }


        /// <summary>
        /// Opens the download.
        /// </summary>
        public virtual void OpenDownload(ECommunicationType type)
        {
            if (ActiveCommunication == null) return;
            // _downloading blocks a second open until CloseDownload or Disconnect clears it.
            if(_downloading) return;
            // In BiTunnel mode Connect has already opened the download, so nothing is done and
            // _downloading stays false.
            if (ActiveCommunication.DownloadMode == EDownloadMode.BiTunnel) return;
            _downloading = true;
            // The active interface is replaced by the one of the given type, so later sends,
            // CloseDownload and Disconnect act on that interface.
            ActiveCommunication = GetCommunicationInterface(type);
            ActiveCommunication.OpenDownload();
        }

        /// <summary>
        /// Closes the download.
        /// </summary>
        public virtual void CloseDownload()
        {
            if (ActiveCommunication == null) return;
            // In BiTunnel mode the download is left open for Disconnect and _downloading is not
            // cleared.
            if (ActiveCommunication.DownloadMode == EDownloadMode.BiTunnel)
                return;
            ActiveCommunication.CloseDownload();
            _downloading = false;
        }

        /// <summary>
        /// Connects the specified port type.
        /// </summary>
        /// <param name="type">Type of the port.</param>
        public virtual void Connect(EPhysicalInterfaceType type)
        {
        }

        /// <summary>
        /// Disconnects the specified port type.
        /// </summary>
        /// <param name="type">Type of the port.</param>
        public virtual void Disconnect(EPhysicalInterfaceType type)
        {
        }

        /// <summary>
        /// Asynchronously uploads the binary file of Spy onto the terminal.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="target">Target</param>
        /// <param name="callbackAction">Action to do after execution</param>
        /// <returns>
        /// DeviceCommunicationResult
        /// </returns>
        protected virtual ICommunicationResult AsyncUpload(string file, int target, Action<ICommunicationResult> callbackAction)
        {                                    
            var result = new DeviceCommunicationResult
            {
                State = ECommunicationResult.Unexecuted
            };
            // Same pattern as AsyncSendCommand: delegate when connected, else report a
            // NullReferenceException failure to the callback and return it.
            if (ActiveCommunication != null)
            {
                return ActiveCommunication.AsyncUpload(file, target, callbackAction);                
            }
            result.State = ECommunicationResult.Fail;
            result.HasError = true;
            result.Error = new DeviceCommunicationError
            {
                Exception = new NullReferenceException()
            };
            callbackAction.Invoke(result);

            return result;
        }

        /// <summary>
        /// Uploads the binary file of Spy onto the terminal | Compatible Boot 41.
        /// </summary>
        /// <param name="file">The file.</param>
        ///<returns>
        /// ICommunicationResult
        /// </returns>
        public ICommunicationResult UploadSpy(string file)
        {
            // Chunk size of 64 KiB, which bounds each data order and the checksum range.
            int BUFFER_SIZE = 0x10000;
            ICommunicationResult result = new DeviceCommunicationResult();
            // The using block closes the file on every return, including the failure returns
            // inside the loop.
            using (BinaryReader reader = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read)))
            {
                Byte[] buffer = new Byte[BUFFER_SIZE];
                int bytesRead = 0;
                int totalBytesRead = 0;

                // Update Message for total upload progress
                MpEventAggregator.Publish(new FirmwareProgressMessage
                {
                    ResultArgs = new[] { UPLOAD_STEP_LABEL },
                    ProgressValue = 0
                });
                // The first order announces the total file length in hex before any data is sent.
                var mOrder = new FWUPOrder("0001", CHexTools.LongToHex(reader.BaseStream.Length));
                var mResponse = mOrder.Send(this, false);

                // The loop ends when Read returns zero; an empty file sends only the length order
                // and still returns Success.
                while ((bytesRead = reader.Read(buffer, 0, buffer.Length)) != 0)
                {
                    int retryOrder = 0;
                    bool timeout;

                    // Each failed send triggers the reset order before the next attempt, for at
                    // most five attempts per chunk.
                    do
                    {
                        // Send packet of 64K byte max; a short last read sends only its bytes
                        mOrder = new FWUPOrder("0001", CHexTools.ConvertBytesToHexString(buffer.Take(bytesRead).ToArray()));
                        mResponse = mOrder.Send(this, false);
                        if (mResponse.HasError)
                        {
                            // Reset software downloader
                            mOrder = new FWUPOrder("0009", "PANGOLIN");
                            mOrder.Send(this, false);
                            timeout = true;
                            retryOrder++;
                        }
                        else
                        {
                            timeout = false;
                        }

                    } while (timeout && retryOrder < 5); // Send up to five times the same command if an error occurs

                    // five times consider the upload failed...
                    if (retryOrder == 5)
                    {
                        mOrder = new FWUPOrder("0006", null);
                        mResponse = mOrder.Send(this, false);

                        return new DeviceCommunicationResult { Error = new DeviceCommunicationError { Exception = new Exception("Error Send data packet") }, State = ECommunicationResult.Fail, HasError = true };
                    }

                    retryOrder = 0;
                    int checksum = 0;
                    // The checksum is the plain byte sum of the bytes read. At most 65536 × 255
                    // = 16,711,680, which fits in an int.
                    for (int i = 0; i < bytesRead; i++)
                    {
                        checksum += buffer[i];
                    }

                    // SendChecksum is evaluated before the retry count on each test, so the
                    // checksum is sent again every time the loop condition is checked.
                    while (SendChecksum(checksum).HasError && retryOrder < 5)
                    {
                        // After a rejected checksum the chunk is resent, then the loop condition
                        // sends the checksum again.
                        mOrder = new FWUPOrder("0001", CHexTools.ConvertBytesToHexString(buffer.Take(bytesRead).ToArray()));
                        mResponse = mOrder.Send(this, false);
                        if (mResponse.HasError)
                        {
                            // Reset software downloader
                            mOrder = new FWUPOrder("0009", "PANGOLIN");
                            mOrder.Send(this, false);
                        }
                        retryOrder++;
                    }
                    // Five rejected checksums end the upload like the failed sends above.
                    if (retryOrder == 5)
                    {
                        mOrder = new FWUPOrder("0006", null);
                        mOrder.Send(this, false);

                        return new DeviceCommunicationResult { Error = new DeviceCommunicationError { Exception = new Exception("Error Checksum") }, State = ECommunicationResult.Fail, HasError = true };
                    }

                    totalBytesRead += bytesRead;
                    // Progress in the file: 65536 of 200000 bytes gives 32, reported as 32 × 70 /
                    // 100 = 22 with integer division.
                    _updatePercent = (int)((double)totalBytesRead / reader.BaseStream.Length * MAXIMUM_PERCENT);
                    MpEventAggregator.Publish(new FirmwareProgressMessage
                    {
                        ResultArgs = new[] { UPLOAD_STEP_LABEL },
                        ProgressValue = (_updatePercent * UPLOAD_STEP_PERCENT) / MAXIMUM_PERCENT
                    });
                }
            }

            result.State = ECommunicationResult.Success;
            return result;
        }

        private ICommunicationResult SendChecksum(int sum)
        {
            // The sum is sent as hex through the "0002" order; a chunk of bytes 1, 2 and 255 sends
            // the hex form of 258.
            string checkSumHexString = CHexTools.IntToHex(sum);
            var mOrderChecksum = new FWUPOrder("0002", checkSumHexString);
            var orderChecksumResult = mOrderChecksum.Send(this, false);

            return orderChecksumResult.CommandResult;
        }

        /// <summary>
        /// Uploads the binary file of Spy onto the terminal.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="target">The target.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>
        /// DeviceCommunicationResult
        /// </returns>
        ///<returns>
        /// ICommunicationResult
        /// </returns>
        public ICommunicationResult Upload(string file, int target, int timeout)
        {
            // Same blocking pattern as SendCommand, but with the caller's timeout instead of
            // ComTimeout.
            var autoResetEvent = new AutoResetEvent(false);
            ICommunicationResult result = null;
            Action<ICommunicationResult> ar = (commandResult) =>
            {
                result = commandResult;
                autoResetEvent.Set();
            };

            this.AsyncUpload(file, target, ar);

            // On timeout a Fail result with a TimeoutException replaces whatever the callback may
            // deliver later.
            if (!autoResetEvent.WaitOne(timeout))
            {
                result = new DeviceCommunicationResult
                {
                    HasError = true,
                    State = ECommunicationResult.Fail,
                    Error = new DeviceCommunicationError
                    {
                        Exception = new TimeoutException(@"Command Timeout")
                    }
                };
            }

            return result;
        }

        internal void CallbackAction(ICommunicationResult communicationResult)
        {
            // Only writes the result state to the console.
            Console.WriteLine(communicationResult.State);
        }
        #endregion

    }
}
