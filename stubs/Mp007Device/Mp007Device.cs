// Stand-in for the MP007 unit, which isn't here. It listens on 127.0.0.1 only and answers as the
// library expects: text orders on tunnel 1 (TCP) or on the USB order port, spy bytes on tunnel 2
// or on the USB spy port, the FLSH upload frame and the staged FWUP sequence. Its answers are
// computed from what it is sent and what it is given: versions, battery and flags, an EEPROM
// image file and a spy bytes file. It makes no licence.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Mp007Device
{
    public class Mp007Device : IDisposable
    {
        public int Tunnel1Port = 4001;
        public int Tunnel2Port = 4002;
        public int UsbPort = 4011;
        public int UsbSpyPort = 4012;
        /// <summary>Two words: HELO joins them into the device name.</summary>
        public string Name = "MP 007";
        public string FpgaVersion = "1.2.0";
        public string SoftwareVersion = "V2.0";
        public byte Battery = 100;
        /// <summary>Bit 0 temperature alarm, bit 1 battery alarm, bit 2 charging, bit 3 start/stop.</summary>
        public byte Flags;
        /// <summary>The EEPROM image file; without one the EEPROM is 256 zero bytes.</summary>
        public string EepromFile;
        /// <summary>The file whose bytes are streamed, over and over, while the spy runs.</summary>
        public string SpyFile;
        /// <summary>How many progress answers each FWUP erase, write and verify stage gives.</summary>
        public int ProgressSteps = 2;
        /// <summary>How long a FLSH upload takes to flash before its FLASH lines, in milliseconds.</summary>
        public int FlashTime;

        /// <summary>The orders received, each as its first two words.</summary>
        public readonly List<string> Received = new List<string>();
        /// <summary>The last STWC date.</summary>
        public string Clock { get; private set; }
        /// <summary>The target and file of the last FLSH upload whose checksum matched.</summary>
        public int FlashedTarget { get; private set; }
        public byte[] Flashed { get; private set; }
        /// <summary>Every chunk byte of the last FWUP sequence that reached 0006.</summary>
        public byte[] Updated { get; private set; }
        public bool Spying { get; private set; }

        /// <summary>How many of the links the library opened are still open.</summary>
        public int OpenLinks
        {
            get
            {
                lock (_sync)
                    return _connections.Count(IsOpen);
            }
        }

        private static bool IsOpen(Socket socket)
        {
            try
            {
                return !(socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0);
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

        private readonly object _sync = new object();
        private readonly List<TcpListener> _listeners = new List<TcpListener>();
        private readonly List<Socket> _connections = new List<Socket>();
        private readonly List<Socket> _spySockets = new List<Socket>();
        private byte[] _eeprom;
        private long _updateLength = -1;
        private MemoryStream _update;
        private byte[] _lastChunk = new byte[0];
        private string _stage;
        private int _stageStep;
        private volatile bool _running;

        public static void Main()
        {
            var device = new Mp007Device
            {
                Tunnel1Port = Setting("MP007_TUNNEL1_PORT", 4001),
                Tunnel2Port = Setting("MP007_TUNNEL2_PORT", 4002),
                UsbPort = Setting("MP007_USB_PORT", 4011),
                UsbSpyPort = Setting("MP007_USB_SPY_PORT", 4012),
                FpgaVersion = Setting("MP007_FPGA_VERSION", "1.2.0"),
                SoftwareVersion = Setting("MP007_SOFTWARE_VERSION", "V2.0"),
                Battery = (byte)Setting("MP007_BATTERY", 100),
                Flags = (byte)Setting("MP007_FLAGS", 0),
                EepromFile = Setting("MP007_EEPROM", null),
                SpyFile = Setting("MP007_SPY", null)
            };
            device.Start();
            Console.WriteLine("MP007 stand-in: tunnels {0} and {1}, USB {2} and {3} on 127.0.0.1",
                device.Tunnel1Port, device.Tunnel2Port, device.UsbPort, device.UsbSpyPort);
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Setting(string variable, string defaultValue)
        {
            var value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
        }

        private static int Setting(string variable, int defaultValue)
        {
            return int.Parse(Setting(variable, defaultValue.ToString(CultureInfo.InvariantCulture)));
        }

        public void Start()
        {
            _eeprom = EepromFile != null ? File.ReadAllBytes(EepromFile) : new byte[256];
            _running = true;
            Listen(Tunnel1Port, socket => ServeOrders(socket, true));
            Listen(Tunnel2Port, AddSpySocket);
            Listen(UsbPort, socket => ServeOrders(socket, false));
            Listen(UsbSpyPort, AddSpySocket);
            new Thread(StreamSpy) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _running = false;
            lock (_sync)
            {
                foreach (var listener in _listeners) listener.Stop();
                foreach (var socket in _connections) socket.Close();
                _connections.Clear();
                _spySockets.Clear();
            }
        }

        private void Listen(int port, Action<Socket> serve)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            _listeners.Add(listener);
            new Thread(() =>
            {
                try
                {
                    while (_running)
                    {
                        var socket = listener.AcceptSocket();
                        lock (_sync) _connections.Add(socket);
                        new Thread(() => serve(socket)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        private void AddSpySocket(Socket socket)
        {
            lock (_sync) _spySockets.Add(socket);
        }

        private void StreamSpy()
        {
            var position = 0;
            while (_running)
            {
                Thread.Sleep(10);
                if (!Spying || SpyFile == null) continue;
                var bytes = File.ReadAllBytes(SpyFile);
                if (bytes.Length == 0) continue;
                var piece = new byte[Math.Min(32, bytes.Length - position % bytes.Length)];
                Buffer.BlockCopy(bytes, position % bytes.Length, piece, 0, piece.Length);
                position = (position + piece.Length) % bytes.Length;
                lock (_sync)
                {
                    foreach (var socket in _spySockets.ToList())
                    {
                        try { socket.Send(piece); }
                        catch (SocketException) { _spySockets.Remove(socket); }
                        catch (ObjectDisposedException) { _spySockets.Remove(socket); }
                    }
                }
            }
        }

        /// <summary>
        /// Orders are ASCII lines ended by CR; each reply is one line ended by CRLF.
        /// </summary>
        private void ServeOrders(Socket socket, bool tcp)
        {
            try
            {
                using (var output = new NetworkStream(socket, true))
                {
                    var input = new BufferedStream(output);
                    string order;
                    while ((order = ReadOrder(input)) != null)
                    {
                        if (order.Length == 0) continue;
                        var words = order.Split(' ');
                        string reply;
                        lock (_sync)
                        {
                            Received.Add(string.Join(" ", words.Take(2)));
                            reply = Answer(words);
                        }
                        if (reply == null) continue;
                        Write(output, reply);
                        if (words[0] == "FLSH") ReceiveUpload(input, output, tcp);
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        private static string ReadOrder(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1)
            {
                if (b == '\r') return line.ToString();
                if (b != '\n') line.Append((char)b);
            }
            return null;
        }

        private static void Write(Stream stream, string line)
        {
            var bytes = Encoding.ASCII.GetBytes(line + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        private string Answer(string[] words)
        {
            var order = words[0];
            switch (order)
            {
                case "HELO":
                    return string.Format("HELO 0 {0} {1} {2}", Name, FpgaVersion, SoftwareVersion);
                case "GSTA":
                    return string.Format("GSTA 0 {0:X2}{1:X2}", Battery, Flags);
                case "EECR":
                    return ReadEeprom(words);
                case "EECW":
                    return WriteEeprom(words);
                case "STWC":
                    Clock = words.Length > 1 ? words[1] : null;
                    return "STWC 0";
                case "CPOL":
                    Spying = true;
                    return "CPOL 0";
                case "CPCL":
                    Spying = false;
                    return "CPCL 0";
                case "FLSH":
                    return "FLSH 0";
                case "FWUP":
                    return "FWUP " + Update(words);
                case "BOOT":
                    return null;
                default:
                    return order + " 1";
            }
        }

        /// <summary>
        /// EECR address count: the EEPROM is word-addressed, so count words are 2 * count bytes.
        /// </summary>
        private string ReadEeprom(string[] words)
        {
            int address, count;
            if (words.Length < 3 || !int.TryParse(words[1], out address) || !int.TryParse(words[2], out count)
                || address < 0 || count <= 0 || (address + count) * 2 > _eeprom.Length)
                return "EECR 1";
            var sb = new StringBuilder();
            for (var i = address * 2; i < (address + count) * 2; i++) sb.Append(_eeprom[i].ToString("X2"));
            return "EECR 0 " + sb;
        }

        private string WriteEeprom(string[] words)
        {
            int address, count;
            if (words.Length < 4 || !int.TryParse(words[1], out address) || !int.TryParse(words[2], out count)
                || address < 0 || words[3].Length != count * 4 || (address + count) * 2 > _eeprom.Length)
                return "EECW 1";
            var data = Hex(words[3]);
            if (data == null) return "EECW 1";
            Buffer.BlockCopy(data, 0, _eeprom, address * 2, data.Length);
            return "EECW 0";
        }

        /// <summary>
        /// The staged update: 0000 starts, 0001 gives the length then each chunk, 0002 checks the
        /// byte sum of the last chunk, 0003 to 0005 report progress until done, 0006 ends, 0009
        /// resets.
        /// </summary>
        private string Update(string[] words)
        {
            var data = words.Length > 2 ? words[2] : null;
            switch (words.Length > 1 ? words[1] : null)
            {
                case "0000":
                case "0009":
                    _updateLength = -1;
                    _update = new MemoryStream();
                    _lastChunk = new byte[0];
                    _stage = null;
                    return "0";
                case "0001":
                    if (_update == null || data == null) return "1";
                    if (_updateLength < 0)
                    {
                        if (!long.TryParse(data, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _updateLength)) return "1";
                        return "0";
                    }
                    var chunk = Hex(data);
                    if (chunk == null) return "1";
                    _lastChunk = chunk;
                    _update.Write(chunk, 0, chunk.Length);
                    return "0";
                case "0002":
                    long sum;
                    if (data == null || !long.TryParse(data, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out sum)) return "1";
                    return sum == _lastChunk.Sum(b => (long)b) ? "0" : "1";
                case "0003":
                case "0004":
                case "0005":
                    if (_update == null) return "1";
                    if (_stage != words[1])
                    {
                        _stage = words[1];
                        _stageStep = 0;
                    }
                    if (_stageStep == ProgressSteps) return "0";
                    _stageStep++;
                    return "0 " + (100 * _stageStep / ProgressSteps).ToString("X2");
                case "0006":
                    if (_update == null) return "1";
                    Updated = _update.ToArray();
                    _update = null;
                    return "0";
                default:
                    return "1";
            }
        }

        /// <summary>
        /// The upload frame: over TCP one 0 byte first, then the length and the target (4 bytes
        /// each, little-endian), the file, and its 4-byte additive checksum. Then the flash lines.
        /// </summary>
        private void ReceiveUpload(Stream input, Stream output, bool tcp)
        {
            if (tcp) ReadExactly(input, 1);
            var length = BitConverter.ToInt32(ReadExactly(input, 4), 0);
            var target = BitConverter.ToInt32(ReadExactly(input, 4), 0);
            var file = ReadExactly(input, length);
            var checksum = BitConverter.ToUInt32(ReadExactly(input, 4), 0);
            uint sum = 0;
            foreach (var b in file) sum += b;
            Thread.Sleep(FlashTime);

            if (sum != checksum)
            {
                Write(output, "FLASH CHECKSUM ERROR");
            }
            else
            {
                lock (_sync)
                {
                    FlashedTarget = target;
                    Flashed = file;
                }
                Write(output, string.Format("FLASH {0} BYTES WRITTEN AT {1:X8}", length, target));
            }
            Write(output, "FLASH PROCESS TERMINATED");
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0) throw new IOException("The link closed during the upload.");
                read += n;
            }
            return buffer;
        }

        private static byte[] Hex(string text)
        {
            if (text.Length % 2 != 0) return null;
            var bytes = new byte[text.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(text.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i])) return null;
            }
            return bytes;
        }
    }
}
