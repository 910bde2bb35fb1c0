/*
 * Flashes firmware onto an MP007 over one of two paths, chosen from the FPGA version string held
 * by the base device. On the staged path it sends FWUP 0000 and uploads the file with UploadSpy.
 * It then runs erase, write and verify stages, each of which polls the device and publishes
 * weighted progress through MpEventAggregator, and finishes with FWUP 0006. On the other path it
 * sends a FLSH remote order and uploads the file to the chosen flash target. IsFlashing stops a
 * second flash from starting while one runs, and every exit clears it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MPModel.Conversions;
using MPModel.Messages;
using NORRILIA.Commands.Communication;
using NORRILIA.Commands.Remote;
using NORRILIA.Enums;
using NORRILIA.Enums.Hardware.Flash;
using NORRILIA.Factories.Commands.Usb;
using NORRILIA.Factories.Devices;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Interfaces.Hardware;
using NORRILIA.Tools;

namespace NORRILIA.Layers.Devices
{
    public class Mp007 : AbstractDevice
    {
        /// <summary>
        /// Returned by Name; Mp007Emulator overrides Name with its own constant.
        /// </summary>
        private const string DeviceName = "MP007";
        /// <summary>
        /// Milliseconds slept after each published progress reading in the erase, write and verify
        /// polls; a negative reading is polled again with no pause.
        /// </summary>
        private const int PollingTime = 500;
        private IEnumerable<ICommunication> _comInterfaces;
        private IEnumerable<IPhysicalInterface> _physicalInterfaces;

        /// <summary>
        /// DeviceType is virtual, so on Mp007Emulator this loads the defaults for Mp007Simulator
        /// rather than Mp007. Both sets are replaced, which discards any assigned earlier through
        /// the property setters.
        /// </summary>
        public override void InitializeInterfaces()
        {
            _comInterfaces = DeviceFactory.GetDefaultCommunicationInterfaces(DeviceType);
            _physicalInterfaces = DeviceFactory.GetDefaultPhysicalInterfaces(DeviceType);
        }

        public override string Name
        {
            get { return DeviceName; }
        }

        public override EmpDevice DeviceType
        {
            get { return EmpDevice.Mp007; }
        }

        public override IEnumerable<ICommunication> ComInterfaces
        {
            get { return _comInterfaces; }
            set { _comInterfaces = value; }
        }

        public override IEnumerable<IPhysicalInterface> PhysicalInterfaces
        {
            get { return _physicalInterfaces; }
            set { _physicalInterfaces = value; }
        }

        /// <summary>
        /// Returns Unexecuted without contacting the device when a flash is already running or the
        /// file does not exist. A missing file also puts a FileNotFoundException naming the path in
        /// the result's Error. timeout reaches only Upload on the FLSH path; the staged path uses
        /// the fixed 10-second command timeout instead.
        /// </summary>
        public virtual ICommunicationResult Flash(string file, Mp007FlashTargets target, int timeout = int.MaxValue)
        {

            if (IsFlashing) { return new DeviceCommunicationResult { State = ECommunicationResult.Unexecuted }; }

            IsFlashing = true;

            // The flag was set just above, so this early return must clear it, or every later call
            // would be refused as already flashing.
            if (!File.Exists(file))
            {

                IsFlashing = false;
                return new DeviceCommunicationResult
                {
                    Error = new DeviceCommunicationError { Exception = new FileNotFoundException(file) },
                    State = ECommunicationResult.Unexecuted
                };
            }

            // Starts as an empty result and is replaced by each stage's outcome on either path.
            ICommunicationResult result = new DeviceCommunicationResult();

            // The staged FWUP path runs when comparing "1.2.0" with _versionFPGA gives zero or
            // more and the version text does not contain "Gold". Any other version, including one
            // containing "Gold", takes the FLSH path.
            if (CVersionComparer.CompareCouplerDriverVersion("1.2.0", _versionFPGA) >= 0 && !_versionFPGA.Contains("Gold"))
            {
                // The global command timeout is raised to 10 seconds for the staged sequence and
                // restored in the finally block, even when a stage fails or throws; IsFlashing is
                // cleared there too.
                var previousTimeout = UsbCommandFactory.ComTimeout;
                UsbCommandFactory.ComTimeout = 10000;
                try
                {
                    // Reset before the sequence starts; each polling stage then overwrites it with
                    // the device's latest reading.
                    _updatePercent = 0;

                    // FWUP sub-codes run in a fixed order: 0000 here, then 0003, 0004 and 0005 in
                    // the erase, write and verify polls, and 0006 to finish.
                    var orderStart = new FWUPOrder("0000");
                    var resultStart = orderStart.Send(this);
                    // An error in any stage ends the sequence at once and returns that stage's
                    // result. Later stages are not attempted, and the finally block still restores
                    // the timeout.
                    if (resultStart.HasError)
                    {
                        IsFlashing = false;
                        return resultStart.CommandResult;
                    }

                    // Only this stage receives the file path; the erase, write and verify stages
                    // take no arguments.
                    result = UploadSpy(file);
                    if (result.HasError)
                    {
                        IsFlashing = false;
                        return result;
                    }

                    result = EraseUpdate();
                    if (result.HasError)
                    {
                        IsFlashing = false;
                        return result;
                    }

                    result = WriteUpdate();
                    if (result.HasError)
                    {
                        IsFlashing = false;
                        return result;
                    }

                    result = VerifyUpdate();
                    if (result.HasError)
                    {
                        IsFlashing = false;
                        return result;
                    }

                    // Sent only after verify has seen an empty reply; on success its command
                    // result becomes the returned result.
                    var orderEnd = new FWUPOrder("0006");
                    var resultEnd = orderEnd.Send(this);
                    if (resultEnd.HasError)
                    {
                        IsFlashing = false;
                        return resultEnd.CommandResult;
                    }

                    result = resultEnd.CommandResult;
                }
                finally
                {
                    UsbCommandFactory.ComTimeout = previousTimeout;
                    IsFlashing = false;
                }
            }
            else
            {
                // FLSH is sent before the upload; if it reports an error, the upload is skipped
                // and its command result is returned.
                var sanity = new RemoteOrder(Enums.RemoteOrders.RemoteOrders.FLSH);
                var res = sanity.Send(this);
                if (res.HasError)
                {
                    IsFlashing = false;
                    return res.CommandResult;
                }

                // The enum target is converted to the int that Upload takes, and the caller's
                // timeout applies only on this path.
                result = Upload(file, Mp007FlashTargetsExtensions.Value(target), timeout);
            }

            // Both paths reach this line; on the staged path the finally block has already cleared
            // the flag.
            IsFlashing = false;
            return result;
        }

        /// <summary>
        /// Polls FWUP 0003 until a reply carries no data, which counts as the erase being finished.
        /// Each non-empty reply is converted by CHexTools.HexToInt into _updatePercent. A
        /// non-negative value is mapped into the erase band, published, and followed by a
        /// PollingTime sleep; the band begins after UPLOAD_STEP_PERCENT and spans
        /// ERASE_STEP_PERCENT of the bar. The loop has no iteration limit and ends only on an empty
        /// reply or a send error.
        /// </summary>
        private ICommunicationResult EraseUpdate()
        {
            var updating = false;
            do
            {
                var order = new FWUPOrder("0003");
                var result = order.Send(this);
                if (result.HasError)
                {
                    // A send error clears IsFlashing and returns the command result, which Flash
                    // then returns unchanged.
                    IsFlashing = false;
                    return result.CommandResult;
                }

                if (!string.IsNullOrEmpty(result.DataRead))
                {
                    // Create progressValue %        
                    _updatePercent = CHexTools.HexToInt(result.DataRead);

                    // A negative reading is neither published nor waited on, so the next poll is
                    // sent at once.
                    if (_updatePercent >= 0)
                    {
                        MpEventAggregator.Publish(new FirmwareProgressMessage()
                        {
                            ResultArgs = new string[] { ERASE_STEP_LABEL },
                            ProgressValue = (_updatePercent * ERASE_STEP_PERCENT) / MAXIMUM_PERCENT + UPLOAD_STEP_PERCENT
                        });

                        Thread.Sleep(PollingTime);
                    }
                }                
                else
                {
                    updating = true;
                }
            }
            while (!updating);

            return new DeviceCommunicationResult { State = ECommunicationResult.Success };
        }

        /// <summary>
        /// Uses the same polling scheme as EraseUpdate with FWUP 0004. Its band starts after the
        /// upload and erase shares, so its progress continues where the erase progress stopped.
        /// </summary>
        private ICommunicationResult WriteUpdate()
        {
            var updating = false;
            do
            {
                var order = new FWUPOrder("0004");
                var result = order.Send(this);
                if (result.HasError)
                {
                    IsFlashing = false;
                    return result.CommandResult;
                }

                if (!string.IsNullOrEmpty(result.DataRead))
                {
                    // Create progressValue %        
                    _updatePercent = CHexTools.HexToInt(result.DataRead);

                    if (_updatePercent >= 0)
                    {
                        MpEventAggregator.Publish(new FirmwareProgressMessage()
                        {
                            ResultArgs = new string[] { WRITE_STEP_LABEL },
                            ProgressValue = (_updatePercent * WRITE_STEP_PERCENT) / MAXIMUM_PERCENT + UPLOAD_STEP_PERCENT + ERASE_STEP_PERCENT
                        });

                        Thread.Sleep(PollingTime);
                    }
                }
                else
                {
                    updating = true;
                }
            }
            while (!updating);

            return new DeviceCommunicationResult { State = ECommunicationResult.Success };
        }

        /// <summary>
        /// Uses the same polling scheme with FWUP 0005 and the last band, offset by the upload,
        /// erase and write shares. An empty reply here lets Flash go on to send the closing FWUP
        /// 0006.
        /// </summary>
        private ICommunicationResult VerifyUpdate()
        {
            var updating = false;
            do
            {
                var order = new FWUPOrder("0005");
                var result = order.Send(this);
                if (result.HasError)
                {
                    IsFlashing = false;
                    return result.CommandResult;
                }

                if (!string.IsNullOrEmpty(result.DataRead))
                {
                    // Create progressValue %        
                    _updatePercent = CHexTools.HexToInt(result.DataRead);

                    if (_updatePercent >= 0)
                    {
                        MpEventAggregator.Publish(new FirmwareProgressMessage()
                        {
                            ResultArgs = new string[] { CHECK_STEP_LABEL },
                            ProgressValue = (_updatePercent * VERIFY_STEP_PERCENT) / MAXIMUM_PERCENT + UPLOAD_STEP_PERCENT + ERASE_STEP_PERCENT + WRITE_STEP_PERCENT
                        });

                        Thread.Sleep(PollingTime);
                    }
                }
                else
                {
                    updating = true;
                }
            }
            while (!updating);

            return new DeviceCommunicationResult {State = ECommunicationResult.Success};
        }
    }
}
