/*
 * Drives a device over two TCP tunnels. Static methods build TcpCommand objects whose Send
 * delegates run on one lazily created shared instance, and each Send returns a TcpCommandResult
 * while traffic and status are published as messages through MpEventAggregator. Tunnel 1 carries
 * text commands and file uploads, and their questions, replies and progress are published as
 * TcpQuestion and TcpResponse. Once tunnel 2 connects, a background task forwards its raw bytes as
 * MpSpyData until the static connection flag clears or the link ends. The device address and ports
 * are read only when a tunnel is opened, so ChangeDeviceIpAddress takes effect on the next open,
 * and commands or uploads on a tunnel never opened return Unexecuted.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MPModel.Conversions;
using MPModel.Tools;
using MPModel.Tools.Ini;
using NORRILIA.Commands.Communication;
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Commands.Communication.Tcp;
using NORRILIA.DataObjects;
using NORRILIA.Enums;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Resources.Communication;
using NORRILIA.Tools;

#endregion

namespace NORRILIA.Factories.Commands.Tcp
{
    /// <summary>
    /// Keeps one client and endpoint pair per tunnel: number 1 uses _tcpClient1 and
    /// _deviceEndPoint1, number 2 uses _tcpClient2 and _deviceEndPoint2, and every method that
    /// takes a tunnel number acts only on 1 or 2.
    /// </summary>
    public sealed class TcpCommandFactory
    {
        /// <summary>
        /// Lazy with no factory builds the instance through the implicit public parameterless
        /// constructor on first use, thread-safely by default.
        /// </summary>
        private static readonly Lazy<TcpCommandFactory> Lazy = new Lazy<TcpCommandFactory>();

        private EmpDevice _interfaceOwner = EmpDevice.VirtualDevice;
        /// <summary>
        /// Kept as text and parsed by IPAddress.Parse only in TunnelConnect, so a malformed address
        /// fails when a tunnel opens, not when ChangeDeviceIp stores it.
        /// </summary>
        private string _deviceIPAddress = ComResources.DeviceIP;
        private TcpClient _tcpClient1;
        private TcpClient _tcpClient2;
        private IPEndPoint _deviceEndPoint1;
        private IPEndPoint _deviceEndPoint2;
        /// <summary>
        /// Static and read by the spy-data loop on its background task; OpenDownloadTunnel sets it
        /// and CloseDownloadTunnel clears it when the command object is built, before its Send
        /// runs.
        /// </summary>
        private static bool _isConnected;
        private EDownloadMode _downloadMode;
        /// <summary>
        /// Shared by TreatResponseQueue, which sets it to keep draining, and
        /// StartListeningRemoteOrder, whose finally block clears it.
        /// </summary>
        private bool _treatingResponse;
        private const string ProgressFormat = "upload progress {0:0.##}%";
        /// <summary>
        /// Set by StartListeningRemoteOrder and used as the Sender when TreatResponseQueue
        /// publishes queued lines.
        /// </summary>
        private IPEndPoint _responseEndPoint;
        private readonly Queue<string> _responseQueue = new Queue<string>();
        /// <summary>
        /// Guards _responseQueue; TreatResponseQueue holds it only around the Count check and
        /// Dequeue.
        /// </summary>
        private readonly MpLockHelper _responseLockHelper = new MpLockHelper();

        private static TcpCommandFactory Instance
        {
            get { return Lazy.Value; }
        }

        /// <summary>
        /// Cleared by NetStreamWrite before each send and set back to true only by WriteCallBack.
        /// </summary>
        private bool _bytesUploaded;

        private void SendCommunicationError(Exception ex)
        {
            MpEventAggregator.Publish(new CommunicationErrorMessage
            {
                CommunicationType = ECommunicationType.Tcp,
                Exception = ex
            });
        }

        private void SendCommunicationState(string sender, CommunicationState state)
        {
            MpEventAggregator.Publish(new CommunicationStateMessage
            {
                CommunicationType = ECommunicationType.Tcp,
                State = state,
                Sender = sender
            });
        }

        private void SendQuestion(string sender, string message, Action<ICommunicationResult> callbackAction)
        {
            MpEventAggregator.Publish(new TcpQuestion
            {
                Sender = sender,
                Message = message,
                CallbackAction = callbackAction
            });
        }

        private void SendResponse(string sender, string message)
        {
            MpEventAggregator.Publish(new TcpResponse
            {
                Sender = sender,
                Message = message
            });
        }

        /// <summary>
        /// Sender is the device chosen through SetInterfaceOwner, VirtualDevice until then.
        /// </summary>
        private void SendSpyData(byte[] data)
        {
            MpEventAggregator.Publish(new MpSpyData
            {
                Sender = _interfaceOwner,
                Data = data
            });
        }

        public static void InitializeDownloadMode(EDownloadMode mode)
        {
            Instance._downloadMode = mode;
        }

        /// <summary>
        /// Tunnel 1 is the one SendString and UploadBytes use.
        /// </summary>
        public static TcpCommand OpenRemoteOrderTunnel()
        {
            return new TcpCommand
            {
                Send = () => Instance.TunnelOpen(1),
            };
        }

        public static TcpCommand ChangeDeviceIpAddress(string deviceIpAddress)
        {
            return new TcpCommand
            {
                Send = () => Instance.ChangeDeviceIp(deviceIpAddress),
            };
        }

        /// <summary>
        /// Setting the flag here, before Send connects, lets the spy listener started by
        /// TunnelConnect enter its loop.
        /// </summary>
        public static TcpCommand OpenDownloadTunnel()
        {
            _isConnected = true;
            return new TcpCommand
            {
                Send = () => Instance.TunnelOpen(2),
            };
        }

        public static TcpCommand CloseRemoteOrderTunnel()
        {
            return new TcpCommand
            {
                Send = () => Instance.TunnelClose(1),
            };
        }

        public static TcpCommand CloseDownloadTunnel()
        {
            // Clearing the flag makes the spy loop exit at its next check, within about a
            // millisecond while no data arrives, whether or not this command is sent.
            _isConnected = false;
            return new TcpCommand
            {
                Send = () => Instance.TunnelClose(2),
            };
        }

        /// <summary>
        /// Always targets tunnel 1; the callback is attached to the published TcpQuestion.
        /// </summary>
        public static TcpCommand GetCommand(string cmd, Action<ICommunicationResult> callbackAction)
        {
            return new TcpCommand
            {
                Send = () => Instance.SendString(cmd, 1, callbackAction),
            };
        }

        /// <summary>
        /// Always uploads over tunnel 1; target is sent to the device as a 4-byte field of the
        /// upload frame.
        /// </summary>
        public static TcpCommand Upload(string file, int target, Action<ICommunicationResult> callbackAction)
        {
            return new TcpCommand
            {
                Send = () => Instance.UploadBytes(file, target, 1, callbackAction),
            };
        }

        /// <summary>
        /// Only 1 and 2 are accepted; any other number, for example 3, publishes a COMException and
        /// returns Fail rather than Unexecuted.
        /// </summary>
        private TcpCommandResult TunnelOpen(int tunnelNumber)
        {
            if (tunnelNumber > 0 && tunnelNumber < 3)
                return TunnelConnect(tunnelNumber);

            var ex = new COMException("Unable to Connect Tunnel Number : " + tunnelNumber);
            SendCommunicationError(ex);
            return new TcpCommandResult
            {
                HasError = true,
                State = ECommunicationResult.Fail,
                Error = new TcpCommandError
                {
                    Exception = ex
                }
            };
        }

        private TcpCommandResult TunnelClose(int tunnelNumber)
        {
            if (tunnelNumber > 0 && tunnelNumber < 3)
                return TunnelDisconnect(tunnelNumber);

            var ex = new COMException("Unable to close Tunnel Number : " + tunnelNumber);
            SendCommunicationError(ex);
            return new TcpCommandResult
            {
                HasError = true,
                State = ECommunicationResult.Fail,
                Error = new TcpCommandError
                {
                    Exception = ex
                }
            };
        }

        /// <summary>
        /// Only stores the text; the next TunnelConnect parses it, and a client already connected
        /// keeps its old endpoint.
        /// </summary>
        private TcpCommandResult ChangeDeviceIp(string deviceIPAddress)
        {
            var result = new TcpCommandResult { State = ECommunicationResult.Unexecuted };
            try
            {
                _deviceIPAddress = deviceIPAddress;
                result.State = ECommunicationResult.Success;
            }
            catch (Exception ex)
            {
                result.State = ECommunicationResult.Fail;
                result.HasError = true;
                result.Error = new TcpCommandError { Exception = ex };
                SendCommunicationError(ex);
            }
            return result;
        }

        /// <summary>
        /// Each call builds a new TcpClient and endpoint for the tunnel, stores them in the fields
        /// and connects synchronously on the caller's thread.
        /// </summary>
        private TcpCommandResult TunnelConnect(int tunnelNumber)
        {
            var result = new TcpCommandResult { State = ECommunicationResult.Unexecuted };
            try
            {
                Action listenSpyData = null;
                IPEndPoint endPoint = null;
                TcpClient tcpClient = null;
                switch (tunnelNumber)
                {
                    case 1:
                        // The port comes from resource text; a non-numeric value throws here and
                        // ends in the catch below.
                        _deviceEndPoint1 = new IPEndPoint(IPAddress.Parse(_deviceIPAddress),
                            int.Parse(ComResources.Tunnel1Port));
                        endPoint = _deviceEndPoint1;
                        _tcpClient1 = new TcpClient();
                        tcpClient = _tcpClient1;
                        break;
                    case 2:
                        _deviceEndPoint2 = new IPEndPoint(IPAddress.Parse(_deviceIPAddress),
                            int.Parse(ComResources.Tunnel2Port));
                        endPoint = _deviceEndPoint2;
                        _tcpClient2 = new TcpClient();
                        tcpClient = _tcpClient2;
                        break;
                }
                // A number outside 1..2 leaves tcpClient null, so the result stays Unexecuted.
                if (tcpClient == null) return result;
                if (tcpClient.Connected) return result;
                tcpClient.Connect(endPoint);

                SendCommunicationState(endPoint.ToString(), CommunicationState.Connected);

                // Only the download tunnel gets a background listener; tunnel 1 replies are read
                // by SendString and UploadBytes on the caller's thread.
                if (tunnelNumber == 2)
                {
                    listenSpyData = () => StartListeningSpyData(tcpClient, endPoint);
                    // The task is started and not awaited, so its failures reach subscribers only
                    // through SendCommunicationError.
                    var spyProcess = new Task(listenSpyData);
                    spyProcess.Start();
                }
                result.State = ECommunicationResult.Success;
            }
            catch (Exception ex)
            {
                result.State = ECommunicationResult.Fail;
                result.HasError = true;
                result.Error = new TcpCommandError { Exception = ex };
                SendCommunicationError(ex);
                // Closes the connection if it was made; TunnelDisconnect returns Unexecuted when
                // the client never connected.
                TunnelDisconnect(tunnelNumber);
            }
            return result;
        }

        /// <summary>
        /// Runs until _isConnected is false, the device closes the stream, or a read fails,
        /// publishing each received chunk of at most 32 bytes after optional trace logging.
        /// </summary>
        private void StartListeningSpyData(TcpClient tcpClient, IPEndPoint endPoint)
        {
            try
            {
                using (var netStream = tcpClient.GetStream())
                {
                    while (_isConnected)
                    {
                        var data = new byte[32];
                        int bytes;
                        try
                        {
                            // Polling with a 1 ms sleep, in place of a blocking Read, lets the
                            // loop recheck _isConnected while no data is arriving. A socket the
                            // device closed polls readable, and its Read returns 0.
                            if (!netStream.DataAvailable && !tcpClient.Client.Poll(0, SelectMode.SelectRead))
                            {
                                Thread.Sleep(1);
                                continue;
                            }
                            bytes = netStream.Read(data, 0, data.Length);
                        }
                        catch (IOException) { break; }
                        catch (ObjectDisposedException) { break; }

                        // Zero bytes after a readable poll means the device closed its side.
                        if (bytes == 0) { break; } //We're done

                        // Example: a read of 10 bytes is copied into a 10-byte array, so
                        // subscribers and the trace file see only bytes that arrived, not the zero
                        // padding of the 32-byte buffer.
                        if (bytes != data.Length)
                        {
                            var shortData = new byte[bytes];
                            Buffer.BlockCopy(data, 0, shortData, 0, bytes);
                            data = shortData;
                        }
                        // Debug mode is a flag set: BytesRead logs hex and BinaryData logs bits,
                        // both run when both flags are set, and neither writes unless a debug path
                        // is configured.
                        if ((MPManagerLiteIniFile.Instance.Mp007DebugMode & EMp007DebugMode.BytesRead) == EMp007DebugMode.BytesRead)
                        {
                            if (!string.IsNullOrWhiteSpace(MPManagerLiteIniFile.Instance.MpsdkDebugPath))
                                CFileTools.TraceLog(data.ConvertBytesToHexString() + "\r\n",
                                    MPManagerLiteIniFile.Instance.MpsdkDebugPath);
                        }
                        if ((MPManagerLiteIniFile.Instance.Mp007DebugMode & EMp007DebugMode.BinaryData) == EMp007DebugMode.BinaryData)
                        {
                            if (!string.IsNullOrWhiteSpace(MPManagerLiteIniFile.Instance.MpsdkDebugPath))
                                CFileTools.TraceLog(data.ConvertBytesToBitString() + "\r\n",
                                    MPManagerLiteIniFile.Instance.MpsdkDebugPath);
                        }
                        SendSpyData(data);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached by failures outside the guarded read, such as GetStream on a client that
                // is not connected; the loop's IOException and ObjectDisposedException only end it
                // without a message.
                SendCommunicationError(ex);
            }
        }

        /// <summary>
        /// Drains _responseQueue on the calling thread and publishes each line against
        /// _responseEndPoint. The flag check keeps a second call from starting another loop; a
        /// running loop spins even on an empty queue until _treatingResponse is cleared and the
        /// queue has been found empty at least once.
        /// </summary>
        private void TreatResponseQueue()
        {
            if (_treatingResponse) return;

            _treatingResponse = true;
            var lookingForResponses = true;
            while (_treatingResponse || lookingForResponses)
            {
                string response = null;
                using (_responseLockHelper.Get())
                {
                    if (_responseQueue.Count > 0)
                    {
                        response = _responseQueue.Dequeue();
                    }
                    else
                    {
                        lookingForResponses = false;
                    }
                }
                // Publishing happens after the lock is released, so subscribers never run while it
                // is held.
                if (response != null)
                    SendResponse(_responseEndPoint.ToString(), response);
            }
        }

        /// <summary>
        /// This reads UTF-8 lines from the command tunnel and relays each one until a line contains
        /// "FLASH PROCESS TERMINATED". A read that times out is tried again; a link that is lost or
        /// closed before that line ends the wait, and its error is published and thrown to the
        /// upload.
        /// </summary>
        private void StartListeningRemoteOrder(TcpClient tcpClient, IPEndPoint endPoint)
        {
            try
            {
                var netStream = new StreamReader(tcpClient.GetStream(), Encoding.UTF8);
                // Stored in the field so TreatResponseQueue publishes under the same sender.
                _responseEndPoint = endPoint;
                var answer = string.Empty;
                do
                {
                    try
                    {
                        answer = netStream.ReadLine();
                        if (answer != null)
                        {
                            answer = answer.TrimEnd(new[] { '\r' });
                            SendResponse(_responseEndPoint.ToString(), answer);
                        }

                    }
                    catch (IOException) { if (!tcpClient.Connected) throw; }
                    catch (ObjectDisposedException) { if (!tcpClient.Connected) throw; }
                }
                while (answer != null && !answer.Contains("FLASH PROCESS TERMINATED"));
                // ReadLine returns null only at the end of the stream.
                if (answer == null) throw new IOException("The device closed the tunnel before FLASH PROCESS TERMINATED.");
            }
            catch (Exception ex)
            {
                SendCommunicationError(ex);
                throw;
            }
            finally
            {
                // Runs on success and on failure, letting a running TreatResponseQueue finish.
                _treatingResponse = false;
            }
        }

        /// <summary>
        /// Closes a tunnel's client the same way TunnelDisconnect does: a number outside 1..2 or a
        /// missing or unconnected client returns Unexecuted, and an exception sets Fail without
        /// being published.
        /// </summary>
        private TcpCommandResult Change(int tunnelNumber)
        {
            var result = new TcpCommandResult { State = ECommunicationResult.Unexecuted };
            try
            {
                if (tunnelNumber < 1 || tunnelNumber > 2) return result;

                TcpClient tcpClient = null;
                IPEndPoint endPoint = null;
                switch (tunnelNumber)
                {
                    case 1:
                        tcpClient = _tcpClient1;
                        endPoint = _deviceEndPoint1;
                        break;
                    case 2:
                        tcpClient = _tcpClient2;
                        endPoint = _deviceEndPoint2;
                        break;
                }
                if (tcpClient == null || !tcpClient.Connected) return result;
                tcpClient.Close();

                SendCommunicationState(endPoint.ToString(), CommunicationState.Disconnected);

                result.State = ECommunicationResult.Success;
            }
            catch (Exception ex)
            {
                result.State = ECommunicationResult.Fail;
                result.HasError = true;
                result.Error = new TcpCommandError { Exception = ex };
            }
            return result;
        }

        /// <summary>
        /// Unlike TunnelOpen and TunnelConnect, this returns failures in the result without
        /// publishing them.
        /// </summary>
        private TcpCommandResult TunnelDisconnect(int tunnelNumber)
        {
            var result = new TcpCommandResult { State = ECommunicationResult.Unexecuted };
            try
            {
                if (tunnelNumber < 1 || tunnelNumber > 2) return result;

                TcpClient tcpClient = null;
                IPEndPoint endPoint = null;
                switch (tunnelNumber)
                {
                    case 1:
                        tcpClient = _tcpClient1;
                        endPoint = _deviceEndPoint1;
                        break;
                    case 2:
                        tcpClient = _tcpClient2;
                        endPoint = _deviceEndPoint2;
                        break;
                }
                if (tcpClient == null || !tcpClient.Connected) return result;
                tcpClient.Close();

                SendCommunicationState(endPoint.ToString(), CommunicationState.Disconnected);

                result.State = ECommunicationResult.Success;
            }
            catch (Exception ex)
            {
                result.State = ECommunicationResult.Fail;
                result.HasError = true;
                result.Error = new TcpCommandError { Exception = ex };
            }
            return result;
        }

        /// <summary>
        /// Sends one frame: a zero byte, the file size as 4 bytes, the target as 4 bytes, both in
        /// the machine's byte order from BitConverter, the file in 256-byte chunks, then the
        /// checksum bytes. After a TcpQuestion announcing completion, it blocks reading device
        /// lines until the flash ends.
        /// </summary>
        private TcpCommandResult UploadBytes(string file, int target, int tunnelNumber, Action<ICommunicationResult> callbackAction)
        {

            var result = new TcpCommandResult { State = ECommunicationResult.Unexecuted };
            try
            {
                if (tunnelNumber < 1 || tunnelNumber > 2) return result;

                TcpClient tcpClient = null;
                IPEndPoint endPoint = null;
                switch (tunnelNumber)
                {
                    case 1:
                        tcpClient = _tcpClient1;
                        endPoint = _deviceEndPoint1;
                        break;
                    case 2:
                        tcpClient = _tcpClient2;
                        endPoint = _deviceEndPoint2;
                        break;
                }
                if (tcpClient == null) return result;
                if (endPoint == null) return result;
                // A missing file returns Unexecuted with no message published.
                if (!File.Exists(file)) return result;

                var netStream = tcpClient.GetStream();

                // ToArray fixes the checksum's length, which is counted into totalLength.
                var checkSum = GetCheckSum(file).ToArray();

                using (var fileReader = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read)))
                {
                    // File size
                    var fileSize = BitConverter.GetBytes((int)fileReader.BaseStream.Length);
                    if (fileSize.Length > 4) return result;

                    // Target
                    var fileTarget = BitConverter.GetBytes(target);
                    if (fileTarget.Length > 4) return result;

                    // Total length
                    var totalLength = fileSize.Length + fileTarget.Length +
                                      fileReader.BaseStream.Length + checkSum.Length;
                    // number of bytes uploaded
                    long sumBytes = 0;

                    // First data is a chr(0)
                    NetStreamWrite(endPoint, netStream, new byte[1], sumBytes, totalLength, tcpClient);
                    // sumBytes is advanced before each write, so each progress message counts the
                    // piece being sent; the leading zero byte is not part of totalLength and
                    // reports 0%.
                    sumBytes += fileSize.Length;

                    // File size
                    NetStreamWrite(endPoint, netStream, fileSize, sumBytes, totalLength, tcpClient);
                    sumBytes += fileTarget.Length;

                    // Target
                    NetStreamWrite(endPoint, netStream, fileTarget, sumBytes, totalLength, tcpClient);

                    // File data
                    var buffer = new byte[256];
                    int numBytesRead;
                    var totalBytesRead = 0;
                    do
                    {

                        numBytesRead = fileReader.Read(buffer, 0, buffer.Length);
                        // Example: a 1000-byte file with a 4-byte checksum gives totalLength 1012;
                        // full chunks report 264, 520 and 776, the 232-byte tail reports 1008, and
                        // the checksum write reaches 1012, which is 100%.
                        sumBytes += numBytesRead;
                        if (numBytesRead == buffer.Length)
                        {
                            NetStreamWrite(endPoint, netStream, buffer, sumBytes, totalLength, tcpClient);
                        }
                        else
                        {
                            // A short chunk is copied so only read bytes go out; the last pass
                            // reads 0 bytes, sends an empty array and repeats the previous
                            // progress message before the loop ends.
                            var smallBuffer = new byte[numBytesRead];
                            Buffer.BlockCopy(buffer, 0, smallBuffer, 0, numBytesRead);
                            NetStreamWrite(endPoint, netStream, smallBuffer, sumBytes, totalLength, tcpClient);
                        }
                        totalBytesRead += numBytesRead;
                    } while (numBytesRead > 0);
                    // CheckSum
                    sumBytes += checkSum.Length;
                    NetStreamWrite(endPoint, netStream, checkSum, sumBytes, totalLength, tcpClient);
                }

                // Command to sent to algo after the update is done
                SendQuestion(endPoint.ToString(), "All bytes successfully uploaded", callbackAction);

                // Set before listening; if the listener throws, the catch below replaces it with
                // Fail.
                result.State = ECommunicationResult.Success;

                // This runs on the caller's thread and returns only after the terminating line is
                // read; a lost link throws, and the upload fails.
                StartListeningRemoteOrder(tcpClient, endPoint);

            }
            catch (Exception ex)
            {
                // Failures here are only returned; an error from StartListeningRemoteOrder has
                // already been published by that method.
                result.State = ECommunicationResult.Fail;
                result.HasError = true;
                result.Error = new TcpCommandError { Exception = ex };
            }
            return result;
        }

        /// <summary>
        /// The bytes go out through TcpCommunicator.SendStringRawData on the client, not through
        /// netStream. Progress is sumBytes over totalBytes as a percentage; for example 264 of 1012
        /// is published as "upload progress 26.09%" in a TcpQuestion with no callback.
        /// </summary>
        private void NetStreamWrite(IPEndPoint endpoint, NetworkStream netStream, byte[] buffer, long sumBytes, long totalBytes, TcpClient tcpClient)
        {
            _bytesUploaded = false;
            var progress = sumBytes / (double)totalBytes * 100;

            TcpCommunicator.SendStringRawData(buffer,tcpClient);

            SendQuestion(endpoint.ToString(), string.Format(ProgressFormat, progress), null);
        }

        /// <summary>
        /// Completion callback for a NetworkStream BeginWrite whose state object is the stream;
        /// EndWrite rethrows any write error before the flag is set.
        /// </summary>
        private void WriteCallBack(IAsyncResult ar)
        {
            var stream = (NetworkStream)ar.AsyncState;
            stream.EndWrite(ar);
            _bytesUploaded = true;
        }

        /// <summary>
        /// Returns the bytes from Crc32.CheckSum for the file, which UploadBytes sends last in the
        /// frame.
        /// </summary>
        internal IEnumerable<byte> GetCheckSum(string file)
        {
            var crc32 = new Crc32();
            return crc32.CheckSum(file);
        }



        /// <summary>
        /// Publishes the command as a TcpQuestion before writing it, so subscribers see it ahead of
        /// its reply.
        /// </summary>
        private TcpCommandResult SendString(string message, int tunnelNumber, Action<ICommunicationResult> callbackAction)
        {
            var result = new TcpCommandResult { State = ECommunicationResult.Unexecuted };
            try
            {
                if (tunnelNumber < 1 || tunnelNumber > 2) return result;

                TcpClient tcpClient = null;
                IPEndPoint endPoint = null;
                switch (tunnelNumber)
                {
                    case 1:
                        tcpClient = _tcpClient1;
                        endPoint = _deviceEndPoint1;
                        break;
                    case 2:
                        tcpClient = _tcpClient2;
                        endPoint = _deviceEndPoint2;
                        break;
                }
                if (tcpClient == null) return result;
                if (endPoint == null) return result;

                SendQuestion(endPoint.ToString(), message, callbackAction);

                // Messages containing "BOOT" are sent without reading a reply. Any other message
                // blocks until TcpCommunicator returns the reply, whose trailing carriage returns
                // are trimmed before it is published. A null message throws here after its
                // question was published, and the result is Fail.
                if (message.Contains("BOOT"))
                {
                    TcpCommunicator.SendStringWithoutResponse(message, tcpClient);
                }
                else
                {
                    var answer = TcpCommunicator.SendStringWithResponse(message, tcpClient);
                    answer = answer.TrimEnd(new[] { '\r' });
                    SendResponse(endPoint.ToString(), answer);
                }
                result.State = ECommunicationResult.Success;
            }
            catch (Exception ex)
            {
                result.State = ECommunicationResult.Fail;
                result.HasError = true;
                result.Error = new TcpCommandError { Exception = ex };
            }
            return result;
        }

        /// <summary>
        /// Sets the Sender stamped on every MpSpyData message.
        /// </summary>
        public static void SetInterfaceOwner(EmpDevice interfaceOwner)
        {
            Instance._interfaceOwner = interfaceOwner;
        }
    }
}
