/*
 * Builds UsbCommand objects whose Send delegate does the real work later, on one lazily created
 * shared instance, through the USB communicator stored by Open. Open must run first: SendString,
 * the download tunnel and Upload all use the communicator it stores, and it marks the link
 * connected. Outcomes and traffic are published through MpEventAggregator as question, response,
 * state, error and spy-data messages rather than returned as data. Opening the download tunnel
 * starts a background task that relays spy bytes until Close clears the connected flag or the
 * socket ends. AskStopSpy and the stop-spy timeout cut that stream off after one last 0xC0 byte.
 * Upload sends a framed file and then relays the instrument's text output until it reports the end
 * of flashing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MPModel;
using MPModel.Communication;
using MPModel.Conversions;
using MPModel.Exceptions;
using MPModel.Interfaces;
using MPModel.Tools.Ini;
using NORRILIA.Commands.Communication;
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Commands.Communication.Usb;
using NORRILIA.DataObjects;
using NORRILIA.Enums;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Tools;
using MPModel.Enums;
using MPModel.Resources;
using MPModel.Tools;
using MPModel.Tools.Wpf;

namespace NORRILIA.Factories.Commands.Usb
{
    /// <summary>
    /// The static factory methods only capture their arguments in closures; nothing touches the
    /// device until the returned command's Send is invoked.
    /// </summary>
    public sealed class UsbCommandFactory
    {
        #region Static Properties
        /// <summary>
        /// Lazy&lt;T&gt; built without arguments creates the instance with its parameterless
        /// constructor on first use and by default lets only one thread do so; every static member
        /// below reads and writes that one object.
        /// </summary>
        private static readonly Lazy<UsbCommandFactory> Lazy = new Lazy<UsbCommandFactory>();

        private static UsbCommandFactory Instance
        {
            get { return Lazy.Value; }
        }

        /// <summary>
        /// While true, the spy listener measures the time since it was set against the stop-spy
        /// timeout.
        /// </summary>
        public static bool AskStopSpy
        {
            get { return Instance._askStopSpy; }
            set
            {
                // Assigning the current value returns here, so setting true again neither restarts
                // the timeout clock nor resets the end-of-stream flag.
                if (Instance._askStopSpy == value)
                {
                    return;
                }

                Instance._askStopSpy = value;
                if (value)
                {
                    Instance._stopSpyDateTime = DateTime.Now;
                }
                // Any real change, to true or to false, re-arms the single end-of-stream send, so
                // the next expired timeout shows the dialog and sends the last byte again.
                Instance._sendEndOfFile = false;
            }
        }

        /// <summary>
        /// The wait of every order, whatever the link. Once Open has stored the USB communicator,
        /// setting it also gives both its directions the same value.
        /// </summary>
        public static int ComTimeout
        {
            get { return _comTimeout; }
            set
            {
                _comTimeout = value;
                // Before Open, only the stored value changes, and Open does not push it to the
                // communicator afterwards.
                if (_communicator == null) return;
                _communicator.ReadTimeout = value;
                _communicator.WriteTimeout = value;
            }
        }
        #endregion

        #region ICommand Factories
        /// <summary>
        /// The communicator is stored and the link marked connected when the command is built, not
        /// when it is sent; Connect clears the flag again if opening fails. The setting string goes
        /// unchanged to the communicator's Open.
        /// </summary>
        public static UsbCommand Open(ISynchCommunicator communicator, string setting)
        {
            _communicator = communicator;
            _isConnected = true;

            return new UsbCommand
            {
                Send = () => Instance.Connect(communicator, setting)
            };
        }

        /// <summary>
        /// The connected flag drops as soon as the command is built, which ends a running spy
        /// listener's loop at its next check even if Send is never called.
        /// </summary>
        public static UsbCommand Close(ISynchCommunicator communicator)
        {
            _isConnected = false;

            return new UsbCommand
            {
                Send = () => Instance.Disconnect(communicator)
            };
        }

        /// <summary>
        /// The callback does not receive the result; it travels inside the UsbQuestion that
        /// SendString publishes.
        /// </summary>
        public static UsbCommand GetCommand(string cmd, Action<ICommunicationResult> callbackAction)
        {
            return new UsbCommand
            {
                Send = () => Instance.SendString(cmd, callbackAction)
            };
        }

        public static UsbCommand OpenDownloadTunnel()
        {
            return new UsbCommand
            {
                Send = () => Instance.OpenDownload()
            };
        }

        public static UsbCommand CloseDownloadTunnel()
        {
            return new UsbCommand
            {
                Send = () => Instance.CloseDownload()
            };
        }

        /// <summary>
        /// Sends the file framed with its length, the target and a checksum, then waits for the
        /// instrument's flashing output before Send returns.
        /// </summary>
        public static UsbCommand Upload(string file, int target, Action<ICommunicationResult> callbackAction)
        {
            return new UsbCommand
            {
                Send = () => Instance.UploadBytes(file, target, 1, callbackAction)
            };
        }
        #endregion

        #region Private Data Members
        /// <summary>
        /// Static so ComTimeout and the instance methods share the communicator Open stored; it is
        /// null until Open runs.
        /// </summary>
        private static ISynchCommunicator _communicator;
        private static int _comTimeout = 1000;
        private BackgroundWorker _worker;
        private EmpDevice _interfaceOwner = EmpDevice.Mp007;
        private const string ProgressFormat = "upload progress {0:0.##}%";
        private EDownloadMode _downloadMode;
        private ISpyDownloader _spyDownloader;
        private bool _bytesUploaded;
        /// <summary>
        /// True once the timeout dialog and the last byte have been sent; later spy buffers are
        /// dropped until AskStopSpy changes.
        /// </summary>
        private bool _sendEndOfFile;
        /// <summary>
        /// Static and written by Open, Close and a failed Connect; it is the only condition that
        /// keeps the spy listener loop running.
        /// </summary>
        private static bool _isConnected;
        private bool _askStopSpy;
        /// <summary>
        /// Set when AskStopSpy turns true; the spy listener subtracts it from DateTime.Now.
        /// </summary>
        private DateTime _stopSpyDateTime;
        #endregion

        #region Private Methods

        /// <summary>
        /// Any exception becomes a Fail result with the exception attached instead of propagating
        /// to the caller of Send.
        /// </summary>
        private UsbCommandResult SendString(string message, Action<ICommunicationResult> callbackAction)
        {
            var res = new UsbCommandResult
            {
                State = ECommunicationResult.Unexecuted,
            };

            try
            {
                string response;

                // A message containing BOOT is written without reading an answer and its question
                // is published after sending; any other message publishes the question first, then
                // reads and publishes the answer.
                if (message.Contains("BOOT"))
                {
                    _communicator.SendStringWithoutAnswer(message);
                    SendQuestion(_communicator.Settings.ToString(), message, callbackAction);
                }
                else
                {
                    SendQuestion(_communicator.Settings.ToString(), message, callbackAction);
                    response = _communicator.SendStringWithNoLog(message);
                    SendResponse(_communicator.Settings.ToString(), response);
                }

                res.State = ECommunicationResult.Success;
            }
            catch (Exception ex)
            {
                res.State = ECommunicationResult.Fail;
                res.HasError = true;
                res.Error = new UsbCommandError
                {
                    Exception = ex
                };
            }

            return res;
        }

        private UsbCommandResult Connect(ISynchCommunicator communicator, string setting)
        {
            var res = new UsbCommandResult
            {
                State = ECommunicationResult.Unexecuted,
            };

            try
            {
                communicator.Open(setting);

                res.State = ECommunicationResult.Success;
            }
            catch (Exception ex)
            {
                res.State = ECommunicationResult.Fail;
                res.HasError = true;
                res.Error = new UsbCommandError { Exception = ex };
                // Undoes the connected flag that Open set when it built the command.
                _isConnected = false;
            }

            return res;
        }

        private UsbCommandResult Disconnect(ISynchCommunicator communicator)
        {
            var res = new UsbCommandResult
            {
                State = ECommunicationResult.Unexecuted,
            };

            try
            {
                communicator.Close();

                res.State = ECommunicationResult.Success;
            }
            catch (Exception)
            {
                // A close error only sets Fail; the exception is neither attached nor published.
                res.State = ECommunicationResult.Fail;
            }

            return res;
        }


        private UsbCommandResult OpenDownload()
        {
            var res = new UsbCommandResult
            {
                State = ECommunicationResult.Unexecuted,
            };

            try
            {
                // The tunnel needs a communicator that also implements ISpyDownloader; any other
                // communicator fails with an internal error.
                _spyDownloader = _communicator as ISpyDownloader;

                if (_spyDownloader == null)
                {
                    throw new CMPException(EErrorCode.InternalError, "CComMeasure", "StartDownloadTo", null);
                }

                var clientData = new CThreadDataClient
                {
                    SpyDownloader = _spyDownloader
                };

                _spyDownloader.CreateSpySocket(clientData);

                // Each opening gets a fresh worker; the previous one is disposed first.
                if (_worker != null)
                {
                    _worker.Dispose();
                }
                _worker = new BackgroundWorker
                {
                    WorkerSupportsCancellation = true,
                    WorkerReportsProgress = true
                };

                _worker.RunWorkerAsync(clientData);
                SendCommunicationState(_communicator.Settings.ToString(), CommunicationState.Connected);

                // The listener runs as a thread-pool task and keeps reading until the connected
                // flag drops, the socket reports closed or a read throws.
                var task = new Task(StartListeningSpyData);
                task.Start();

                res.State = ECommunicationResult.Success;
            }
            catch (Exception ex)
            {
                res.State = ECommunicationResult.Fail;
                res.HasError = true;
                res.Error = new UsbCommandError
                {
                    Exception = ex
                };

                SendCommunicationError(ex);
                CloseDownload();
                // After the error is published and the tunnel torn down, the exception is
                // rethrown, so Send throws rather than returning the Fail result built here.
                throw;
            }

            return res;
        }

        private UsbCommandResult CloseDownload()
        {
            var res = new UsbCommandResult
            {
                State = ECommunicationResult.Unexecuted,
            };

            try
            {
                // Without an open tunnel this returns Unexecuted and publishes nothing, which lets
                // OpenDownload call it as cleanup even when the cast above gave null.
                if (_communicator == null || _spyDownloader == null)
                {
                    return res;
                }

                _spyDownloader.FreeSpySocket();

                if (_worker != null && _worker.IsBusy)
                {
                    // CancelAsync only raises the worker's cancellation flag; the listener task is
                    // stopped by the connected flag or the socket, not by this call.
                    _worker.CancelAsync();
                }

                SendCommunicationState(_communicator.Settings.ToString(), CommunicationState.Disconnected);

                res.State = ECommunicationResult.Success;
            }
            catch (Exception ex)
            {
                res.State = ECommunicationResult.Fail;
                res.HasError = true;
                res.Error = new UsbCommandError
                {
                    Exception = ex
                };
            }

            return res;
        }

        /// <summary>
        /// The checksum bytes are computed over the file at the given path; an upload appends them
        /// after the file's bytes.
        /// </summary>
        internal IEnumerable<byte> GetCheckSum(string file)
        {
            var checkSum = new Crc32();
            return checkSum.CheckSum(file);
        }

        /// <summary>
        /// The frame goes out in this order: file length and target as BitConverter's four bytes
        /// each in the machine's byte order, the file in 256-byte chunks, then the checksum. A
        /// missing file returns Unexecuted before any timeout is changed.
        /// </summary>
        private UsbCommandResult UploadBytes(string file, int target, int tunnelNumber, Action<ICommunicationResult> callbackAction)
        {
            var res = new UsbCommandResult
            {
                State = ECommunicationResult.Unexecuted,
            };

            try
            {
                if (!File.Exists(file))
                {
                    return res;
                }

                // Uploads use a 10 s timeout. Afterwards the communicator's timeouts are reset to
                // 4 s whatever the outcome, which also overwrites the value ComTimeout gave them.
                _communicator.ReadTimeout = 10000;
                _communicator.WriteTimeout = 10000;

                var checkSum = GetCheckSum(file).ToArray();
                var sumBytes = 0L;

                using (var stream = new BinaryReader(File.OpenRead(file)))
                {
                    var arrLength = BitConverter.GetBytes((int)stream.BaseStream.Length);

                    if (arrLength.Length > 4)
                    {
                        return res;
                    }

                    var arrTarget = BitConverter.GetBytes(target);
                    if (arrTarget.Length > 4)
                    {
                        return res;
                    }

                    // The total includes header and checksum. Example: a 600-byte file with a
                    // 4-byte checksum gives 4 + 4 + 600 + 4 = 612, chunks of 256, 256 and 88, and
                    // after the first chunk sumBytes is 264, reported as 43.14%.
                    var totalBytes = arrLength.Length + arrTarget.Length + stream.BaseStream.Length + checkSum.Length;

                    sumBytes += arrLength.Length;
                    StreamWrite(arrLength, sumBytes, totalBytes);

                    sumBytes += arrTarget.Length;
                    StreamWrite(arrTarget, sumBytes, totalBytes);

                    var chunk = new byte[256];
                    var readBytes = 0;

                    // A full read is sent whole; a shorter one is copied into an exact-size array
                    // so stale bytes from the previous chunk are not sent. The loop ends only
                    // after a read returns zero.
                    do
                    {
                        readBytes = stream.Read(chunk, 0, chunk.Length);
                        sumBytes += readBytes;

                        if (readBytes == chunk.Length)
                        {
                            StreamWrite(chunk, sumBytes, totalBytes);
                            continue;
                        }

                        var finalChunk = new byte[readBytes];
                        Buffer.BlockCopy(chunk, 0, finalChunk, 0, readBytes);
                        StreamWrite(finalChunk, sumBytes, totalBytes);
                    } while (readBytes > 0);

                    sumBytes += checkSum.Length;
                    StreamWrite(checkSum, sumBytes, totalBytes);
                }

                // Reaching here means every write returned; the success notice goes out as a
                // question carrying the caller's callback.
                SendQuestion(_communicator.Settings.ToString(), "All bytes successfully uploaded", callbackAction);
                res.State = ECommunicationResult.Success;
                // Blocks until the instrument reports that flashing has finished, so Send only
                // returns after the whole flashing output has been relayed; a lost link throws.
                StartListeningRemoteOrder();
            }
            catch (Exception ex)
            {
                // Failures while writing land here, and so do errors rethrown by the remote-order
                // listener.
                res.State = ECommunicationResult.Fail;
                res.HasError = true;
                res.Error = new UsbCommandError
                {
                    Exception = ex
                };
            }
            _communicator.ReadTimeout = 4000;
            _communicator.WriteTimeout = 4000;

            return res;
        }

        /// <summary>
        /// Progress uses the running total that already counts this buffer, so the percentage
        /// describes the state after the send; the notice carries no callback.
        /// </summary>
        private void StreamWrite(byte[] buffer, long sumBytes, long totalBytes)
        {
            var progress = (double)sumBytes / totalBytes * 100;
            _communicator.SendRawData(buffer);

            SendQuestion(_communicator.Settings.ToString(), string.Format(ProgressFormat, progress), null);
        }

        /// <summary>
        /// Reassembles the instrument's ASCII output into CRLF-terminated lines and publishes each
        /// line as a response.
        /// </summary>
        private void StartListeningRemoteOrder()
        {
            try
            {
                _communicator.CreateSocketUsb();

                byte[] buffer;
                var size = 0;
                string remoteData = string.Empty;
                string responseString = string.Empty;

                do
                {
                    // Reads up to 128 bytes; a zero size jumps to the loop test, which still sees
                    // the previous text.
                    buffer = _communicator.GetDataRemote(128, ref size);

                    if (size == 0 || buffer.Length == 0)
                    {
                        continue;
                    }

                    responseString = Encoding.ASCII.GetString(buffer, 0, buffer.Length);
                    // Trailing NULs are stripped before the fragment kept from the last read is
                    // put in front.
                    responseString = remoteData + responseString.TrimEnd('\0');
                    var items = responseString.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    // A read of line breaks alone, with no fragment before it, holds no line.
                    if (items.Length == 0)
                    {
                        continue;
                    }

                    for (var i = 0; i < items.Length - 1; i++)
                    {
                        SendResponse(_communicator.Settings.ToString(), items[i]);
                    }

                    // Example: a read of OK, CRLF, FLA publishes OK and keeps FLA; a next read of
                    // SH DONE, CRLF yields FLASH DONE followed by CRLF, which ends in a line break
                    // and so is published whole.
                    if (responseString.EndsWith("\r\n"))
                    {
                        SendResponse(_communicator.Settings.ToString(), items[items.Length - 1]);
                        remoteData = string.Empty;
                    }
                    else
                    {
                        remoteData = items[items.Length - 1];
                    }

                    // The fragment kept from the read before is part of the text searched, so a
                    // terminator split across two reads is found.
                } while (!responseString.Contains("FLASH PROCESS TERMINATED"));
            }
            catch (Exception ex)
            {
                // The error is published and thrown to the upload, which then fails.
                SendCommunicationError(ex);
                throw;
            }
            finally
            {
                // The USB socket created above is freed on every exit, normal or thrown.
                _communicator.FreeSocketUsb();
            }
        }

        /// <summary>
        /// Relays spy bytes, read in blocks of up to 32, as MpSpyData messages while the connected
        /// flag holds.
        /// </summary>
        private void StartListeningSpyData()
        {
            bool isSocketClosed = false;
            int size = 0;

            try
            {
                while (_isConnected)
                {
                    var buffer = new byte[32];

                    try
                    {
                        buffer = _spyDownloader.GetDataStreaming(32, ref isSocketClosed, ref size);

                        if (isSocketClosed)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        // A closed socket or a failed read ends the loop quietly; only exceptions
                        // raised outside the read reach the outer handler and are published.
                        break;
                    }

                    if (size != 0)
                    {
                        // The downloader may fill fewer than 32 bytes, so the buffer is trimmed to
                        // that size before it is published or traced.
                        if (size < buffer.Length)
                        {
                            var correctBuffer = new byte[size];
                            Buffer.BlockCopy(buffer, 0, correctBuffer, 0, size);
                            buffer = correctBuffer;
                        }

                        if (_askStopSpy)
                        {
                            var elapsed = DateTime.Now.Subtract(_stopSpyDateTime);

                            // Once AskStopSpy has been true longer than the stop-spy timeout, a
                            // blocking error dialog is shown, the buffer in hand is sent followed
                            // by a single 0xC0 byte, and every later buffer is dropped until
                            // AskStopSpy changes.
                            if (CPersistentContext.StopSpyTimeout < elapsed.TotalMilliseconds)
                            {
                                if (_sendEndOfFile)
                                {
                                    continue;
                                }

                                MessageBoxTools.ShowModal("The timeout is expired", "Spy timeout", EModalMessageBoxButton.Ok, System.Windows.MessageBoxImage.Error);
                                _sendEndOfFile = true;
                                SendSpyData(buffer);
                                SendSpyData(new byte[] { 0xC0 });
                                continue;
                            }
                        }

                        SendSpyData(buffer);

                        // The two debug flags are tested separately, so with both set each buffer
                        // is traced twice to the same path, once as hex and once as bits.
                        if ((MPManagerLiteIniFile.Instance.Mp007DebugMode & EMp007DebugMode.BytesRead) == EMp007DebugMode.BytesRead)
                        {
                            var path = MPManagerLiteIniFile.Instance.MpsdkDebugPath;
                            if (!string.IsNullOrWhiteSpace(path))
                            {
                                CFileTools.TraceLog(string.Format("{0}\r\n", CHexTools.ConvertBytesToHexString(buffer)), path);
                            }
                        }

                        if ((MPManagerLiteIniFile.Instance.Mp007DebugMode & EMp007DebugMode.BinaryData) == EMp007DebugMode.BinaryData)
                        {
                            var path = MPManagerLiteIniFile.Instance.MpsdkDebugPath;
                            if (!string.IsNullOrWhiteSpace(path))
                            {
                                CFileTools.TraceLog(string.Format("{0}\r\n", CHexTools.ConvertBytesToBitString(buffer)), path);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SendCommunicationError(ex);
            }
            finally
            {
                // Both sockets are freed whichever way the loop ended.
                _spyDownloader.FreeSpySocket();
                _spyDownloader.FreeReceptionSocket();
            }
        }

        private void SendCommunicationState(string sender, CommunicationState state)
        {
            // Every state and error message is tagged as USB traffic, with the communicator's
            // settings text as sender where one is given.
            MpEventAggregator.Publish(new CommunicationStateMessage
            {
                CommunicationType = ECommunicationType.Usb,
                State = state,
                Sender = sender
            });
        }

        private void SendQuestion(string sender, string message, Action<ICommunicationResult> callbackAction)
        {
            // The callback, possibly null, travels with the message; nothing here invokes it.
            MpEventAggregator.Publish(new UsbQuestion
            {
                Sender = sender,
                Message = message,
                CallbackAction = callbackAction
            });
        }

        private void SendResponse(string sender, string message)
        {
            MpEventAggregator.Publish(new UsbResponse
            {
                Sender = sender,
                Message = message
            });
        }

        private void SendCommunicationError(Exception ex)
        {
            MpEventAggregator.Publish(new CommunicationErrorMessage
            {
                CommunicationType = ECommunicationType.Usb,
                Exception = ex
            });
        }

        private void SendSpyData(byte[] data)
        {
            // The sender is the device set through SetInterfaceOwner, Mp007 until then.
            MpEventAggregator.Publish(new MpSpyData
            {
                Sender = _interfaceOwner,
                Data = data
            });
        }
        #endregion

        #region Additional Methods
        public static void InitializeDownloadMode(EDownloadMode downloadMode)
        {
            Instance._downloadMode = downloadMode;
        }

        public static void SetInterfaceOwner(EmpDevice interfaceOwner)
        {
            Instance._interfaceOwner = interfaceOwner;
        }
        #endregion
    }
}
