/*
 * Sends ASCII commands to a device over a TcpClient's underlying socket and, in one method,
 * collects the reply. All three public methods run their socket work under one static lock, so
 * concurrent callers never interleave sends or reads. Text commands first pass through
 * FormatMessageToSend, which strips line breaks and ends them with a single carriage return. Raw
 * byte data is sent unchanged in chunks. Socket errors on the send-only paths are rethrown as
 * CMPException.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MPModel.Communication;
using MPModel.Enums;
using MPModel.Exceptions;

namespace NORRILIA.Factories.Commands.Tcp
{
    public class TcpCommunicator
    {
        private const int DefaultTimeout = 8000;
        /// <summary>
        /// Receive buffer shared by all calls; it is only used inside the lock in
        /// SendStringWithResponse, and each read replaces it with a fresh array.
        /// </summary>
        private static byte[] _readbuf;
        private static readonly object _lock = new object();

        /// <summary>
        /// Transfers string commands as ASCII
        /// </summary>
        public static string SendStringWithResponse(string message, TcpClient tcpClient)
        {
            message = FormatMessageToSend(message);

            var sendbuf = Encoding.ASCII.GetBytes(message);
            var returnString = string.Empty;
            lock (_lock)
            {
                tcpClient.Client.Send(sendbuf);

                // The timeout applies to the blocking peek below: if no byte arrives within 8000
                // ms, the receive throws a SocketException, which this method does not catch.
                tcpClient.ReceiveTimeout = DefaultTimeout;
                _readbuf = new byte[4096];
                // Peek reports how many bytes are waiting without removing them, so the following
                // Receive can take exactly that many.
                var bytesRead = tcpClient.Client.Receive(_readbuf, 0, 4096, SocketFlags.Peek);
                while (true)
                {
                    // A result of zero means the peer closed the connection, and whatever was read
                    // so far is returned.
                    if (bytesRead <= 0)
                    {
                        break;
                    }

                    _readbuf = new byte[bytesRead];
                    tcpClient.Client.Receive(_readbuf, 0, bytesRead, SocketFlags.None);
                    var s = Encoding.ASCII.GetString(_readbuf, 0, bytesRead);
                    // Line ends inside the reply become spaces, so a multi-line reply comes back
                    // as one line.
                    s = s.Replace("\r\n", " ");
                    returnString += s;

                    var waitForBytes = true;
                    var i = 0;
                    var noMoreData = false;
                    // Waits for up to five 1 ms sleeps for more bytes. Example: if data shows up
                    // after the second sleep, the loop ends with noMoreData false and another
                    // chunk is peeked; if nothing has arrived by the fifth, noMoreData is true and
                    // the reply is taken as complete.
                    while (waitForBytes)
                    {
                        Thread.Sleep(1);
                        i++;
                        waitForBytes = tcpClient.Available <= 0 && i < 5;
                        if (!waitForBytes)
                        {
                            noMoreData = tcpClient.Available <= 0;
                        }
                    }
                    if (!noMoreData)
                    {
                        _readbuf = new byte[4096];
                        bytesRead = tcpClient.Client.Receive(_readbuf, 0, 4096, SocketFlags.Peek);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return returnString;
        }

        /// <summary>
        /// Send a string command as ASCII without waiting for a response
        /// A response will be ignored
        /// </summary>
        public static void SendStringWithoutResponse(string message, TcpClient tcpClient)
        {
            // Null or empty messages are rejected with ParametersWrong. A whitespace-only message
            // passes this check and is sent without a trailing carriage return.
            if (!string.IsNullOrEmpty(message))
            {
                message = FormatMessageToSend(message);

                var sendbuf = Encoding.ASCII.GetBytes(message);
                try
                {
                    lock (_lock)
                    {
                        tcpClient.SendTimeout = DefaultTimeout;
                        tcpClient.Client.Send(sendbuf);
                    }
                }
                catch (SocketException ex)
                {
                    // The failing message text is kept in the exception for diagnosis.
                    throw new CMPException(EErrorCode.ComDMAError, "CSynchCommunication", "SendStringWithoutAnswer " + message, ex);
                }
            }
            else
            {
                throw new CMPException(EErrorCode.ParametersWrong, "CSynchCommunication", "SendStringWithoutAnswer", null, "Empty message");
            }
        }

        public static void SendStringRawData(byte[] data, TcpClient tcpClient)
        {
            // Only null is rejected; an empty array skips the loop and sends nothing.
            if (data != null)
            {
                try
                {
                    lock (_lock)
                    {
                        tcpClient.SendTimeout = DefaultTimeout;

                        CTraceCom.WriteLine(tcpClient.Client.Handle + " - PC: raw data");

                        // Because of a bug in the Api BTAPIsrv.exe with ucc data (16 bit for one ucc)
                        // we have to split the ucc to at maximum 1024 bytes for one call 
                        var pos = 0;
                        // Example: 2500 bytes go out as 1024, 1024 and 452 bytes, with pos ending
                        // at 2500.
                        while (pos < data.Length)
                        {
                            if (data.Length - pos > 1024)
                            {
                                var dataPart = new byte[1024];
                                Buffer.BlockCopy(data, pos, dataPart, 0, 1024);
                                tcpClient.Client.Send(dataPart);
                                pos += 1024;
                            }
                            else
                            {
                                var dataPart = new byte[data.Length - pos];
                                Buffer.BlockCopy(data, pos, dataPart, 0, data.Length - pos);
                                tcpClient.Client.Send(dataPart);
                                pos += data.Length - pos;
                            }
                        }
                    }
                }
                catch (SocketException ex)
                {
                    throw new CMPException(EErrorCode.ComDMAError, "CSynchCommunication", "SendRawData", ex);
                }
            }
            else
            {
                throw new CMPException(EErrorCode.ParametersWrong, "CSynchCommunication", "SendRawData", null, "Empty data");
            }
        }

        /// <summary>
        /// Null, empty or whitespace-only input is returned unchanged. Otherwise every CR and LF is
        /// removed and one CR is appended, so "A\r\nB" becomes "AB\r".
        /// </summary>
        private static string FormatMessageToSend(string message)
        {
            if (string.IsNullOrWhiteSpace(message))
                return message;

            return message.Replace("\r", "").Replace("\n", "") + "\r";
        }
    }

}
