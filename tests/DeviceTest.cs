/*
 * Gives each test a fresh Mp007Device as Unit, disposed when xUnit disposes the test class, which
 * it creates anew for every test. ConnectTcp starts that unit and connects a new Mp007 to it on
 * loopback, failing the test with Describe's text if the connect errors.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NORRILIA.Enums;
using NORRILIA.Layers.Communication;
using NORRILIA.Layers.Devices;
using Xunit;

// The library's factories are process-wide singletons: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORRILIA.Tests
{
    /// <summary>
    /// Hosts the device stand-in on its default ports for one test.
    /// </summary>
    public abstract class DeviceTest : IDisposable
    {
        protected readonly Mp007Device.Mp007Device Unit = new Mp007Device.Mp007Device();

        public void Dispose()
        {
            Unit.Dispose();
        }

        /// <summary>
        /// The BiTunnel default opens two links, which Disconnect_ClosesBothTunnels counts.
        /// </summary>
        protected Mp007 ConnectTcp(EDownloadMode mode = EDownloadMode.BiTunnel)
        {
            Unit.Start();
            var device = new Mp007();
            device.InitializeInterfaces();
            var result = device.Connect(new TcpConnectionEventArgs
            {
                ConnectionType = ECommunicationType.Tcp,
                DownloadMode = mode,
                IpAddress = "127.0.0.1"
            });
            Assert.False(result.HasError, Describe(result));
            return device;
        }

        protected static string Describe(Interfaces.Communication.ICommunicationResult result)
        {
            // Null gives "no result"; otherwise the state, then the exception text when an error
            // is attached.
            return result == null ? "no result" : result.State + " " + (result.Error == null ? string.Empty : result.Error.Exception.ToString());
        }

        protected static string TempFile(byte[] content)
        {
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, content);
            return path;
        }

        protected static void WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            // Polls every 20 ms until the condition holds or the time runs out, then checks once
            // more, so a condition met right at the deadline still passes.
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < milliseconds) Thread.Sleep(20);
            Assert.True(condition(), "condition not met in time");
        }
    }
}
