// Stand-in for MPModel's USB link (the outside MPModel library can't be had here, nor USB).
// It reaches the MP007 device stand-in on two loopback ports: orders and their replies on
// MP007_USB_PORT (default 4011), spy bytes on MP007_USB_SPY_PORT (default 4012).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MPModel.Interfaces;

namespace MPModel.Communication.Usb
{
    public class CUsbComSynch : ISynchCommunicator, ISpyDownloader
    {
        /// <summary>
        /// How long the spy stream waits for bytes before it answers with none, in milliseconds.
        /// </summary>
        private const int SpyPollTime = 10;

        private readonly int _orderPort;
        private readonly int _spyPort;
        private Socket _orders;
        private Socket _spy;

        public CUsbComSynch()
            : this(Port("MP007_USB_PORT", 4011), Port("MP007_USB_SPY_PORT", 4012))
        {
        }

        protected CUsbComSynch(int orderPort, int spyPort)
        {
            _orderPort = orderPort;
            _spyPort = spyPort;
            ReadTimeout = 4000;
            WriteTimeout = 4000;
        }

        /// <summary>
        /// A port from the environment variable, or its default.
        /// </summary>
        protected static int Port(string variable, int defaultPort)
        {
            var value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrWhiteSpace(value) ? defaultPort : int.Parse(value);
        }

        public string Settings { get; private set; }

        public int ReadTimeout { get; set; }

        public int WriteTimeout { get; set; }

        public void Open(string setting)
        {
            Settings = setting;
            _orders = Connect(_orderPort);
        }

        public void Close()
        {
            if (_orders != null) _orders.Close();
            _orders = null;
        }

        public void SendStringWithoutAnswer(string message)
        {
            SendRawData(Encoding.ASCII.GetBytes(message + "\r"));
        }

        /// <summary>
        /// Sends the order and returns the reply line without its line end.
        /// </summary>
        public string SendStringWithNoLog(string message)
        {
            SendStringWithoutAnswer(message);
            var line = ReadLine(_orders, int.MaxValue, ReadTimeout);
            if (line == null) throw new TimeoutException("No reply to " + message);
            return Encoding.ASCII.GetString(line).TrimEnd('\r', '\n');
        }

        public void SendRawData(byte[] data)
        {
            _orders.SendTimeout = WriteTimeout;
            _orders.Send(data);
        }

        /// <summary>
        /// The unit's output comes back on the order connection, so there is no other socket.
        /// </summary>
        public void CreateSocketUsb()
        {
        }

        public void FreeSocketUsb()
        {
        }

        /// <summary>
        /// One line of the unit's output, at most maxSize bytes; empty when nothing came in time.
        /// </summary>
        public byte[] GetDataRemote(int maxSize, ref int size)
        {
            var data = ReadLine(_orders, maxSize, ReadTimeout) ?? new byte[0];
            size = data.Length;
            return data;
        }

        public void CreateSpySocket(CThreadDataClient client)
        {
            _spy = Connect(_spyPort);
        }

        public void FreeSpySocket()
        {
            if (_spy != null) _spy.Close();
            _spy = null;
        }

        public void FreeReceptionSocket()
        {
        }

        public byte[] GetDataStreaming(int maxSize, ref bool isSocketClosed, ref int size)
        {
            size = 0;
            if (_spy == null)
            {
                isSocketClosed = true;
                return new byte[0];
            }
            if (!_spy.Poll(SpyPollTime * 1000, SelectMode.SelectRead)) return new byte[0];

            var data = new byte[maxSize];
            size = _spy.Receive(data);
            isSocketClosed = size == 0;
            return data;
        }

        private static Socket Connect(int port)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(new IPEndPoint(IPAddress.Loopback, port));
            return socket;
        }

        /// <summary>
        /// Reads up to a line feed or maxSize bytes; null when no byte came within the timeout.
        /// </summary>
        private static byte[] ReadLine(Socket socket, int maxSize, int timeout)
        {
            var line = new MemoryStream();
            var one = new byte[1];
            while (line.Length < maxSize)
            {
                if (!socket.Poll(timeout * 1000, SelectMode.SelectRead))
                {
                    if (line.Length == 0) return null;
                    break;
                }
                if (socket.Receive(one) == 0) throw new IOException("The unit closed the link.");
                line.WriteByte(one[0]);
                if (one[0] == '\n') break;
            }
            return line.ToArray();
        }
    }
}
