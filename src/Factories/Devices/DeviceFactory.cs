/*
 * Builds the default sets of communication and physical interface objects for a given device
 * value. The public static methods forward to one lazily created instance, but each call still
 * builds new interface and behavior objects. Each behavior subscribes to the event aggregator in
 * its constructor, so repeated calls add more subscribers. Every communication interface gets
 * exactly one matching behavior, and only Mp007 gets a physical interface.
 */
using System;
using System.Collections.Generic;
using NORRILIA.Enums;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Interfaces.Hardware;
using NORRILIA.Layers.Communication;
using NORRILIA.Layers.Communication.Behaviors.Tcp;
using NORRILIA.Layers.Communication.Behaviors.Usb;
using NORRILIA.Layers.Communication.Behaviors.WLan;
using NORRILIA.Layers.Hardware.Spy;
using NORRILIA.Layers.Hardware.Spy.Behaviors;

namespace NORRILIA.Factories.Devices
{
    internal sealed class DeviceFactory
    {
        /// <summary>
        /// Lazy&lt;T&gt; with its default constructor creates the instance on first access in a
        /// thread-safe way, using the implicit public constructor.
        /// </summary>
        private static readonly Lazy<DeviceFactory> Lazy = new Lazy<DeviceFactory>();

        private static DeviceFactory Instance
        {
            get
            {
                return Lazy.Value;
            }
        }

        #region Public methods

        public static IEnumerable<ICommunication> GetDefaultCommunicationInterfaces(EmpDevice device)
        {
            return Instance.GetCommunicationInterfaces(device);
        }

        public static IEnumerable<IPhysicalInterface> GetDefaultPhysicalInterfaces(EmpDevice device)
        {
            return Instance.GetPhysicalInterfaces(device);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Mp007 gets USB, TCP and WLAN interfaces, Mp007Simulator gets the same three plus a WLAN
        /// emulator, and every other device gets only USB and TCP, always in that order.
        /// </summary>
        private IEnumerable<ICommunication> GetCommunicationInterfaces(EmpDevice device)
        {
            // This empty list is always replaced, because every branch of the switch, including
            // default, assigns a new list.
            IEnumerable<ICommunication> result = new List<ICommunication>();

            switch (device)
            {
                case EmpDevice.Mp007:
                    result = new List<ICommunication>
                    {
                        new UsbCommunication(device)
                        {
                            Behaviors = new List<ICommunicationBehavior> { new UsbCommunicationBehavior() }
                        },
                        new TcpCommunication(device)
                        {
                            Behaviors = new List<ICommunicationBehavior> { new TcpCommunicationBehavior() }
                        },
                        new WLanCommunication(device)
                        {
                            Behaviors = new List<ICommunicationBehavior> { new WlanCommunicationBehavior() }
                        }
                    };
                    break;

                // The emulator gets its own WlanCommunicationBehavior instance rather than sharing
                // the one on the real WLAN interface.
                case EmpDevice.Mp007Simulator:
                    result = new List<ICommunication>
                    {
                        new UsbCommunication(device)
                        {
                            Behaviors = new List<ICommunicationBehavior> { new UsbCommunicationBehavior() }
                        },
                        new TcpCommunication(device)
                        {
                            Behaviors = new List<ICommunicationBehavior> { new TcpCommunicationBehavior() }
                        },
                        new WLanCommunication(device)
                        {
                            Behaviors = new List<ICommunicationBehavior> { new WlanCommunicationBehavior() }
                        },
                        new WLanCommunicationEmulator(device)
                        {
                            Behaviors = new List<ICommunicationBehavior> { new WlanCommunicationBehavior() }
                        }
                    };
                    break;

                default:
                    result = new List<ICommunication>
                                 {
                                     new UsbCommunication(device)
                                     {
                                         Behaviors = new List<ICommunicationBehavior> { new UsbCommunicationBehavior() }
                                     },
                                     new TcpCommunication(device)
                                     {
                                         Behaviors = new List<ICommunicationBehavior> { new TcpCommunicationBehavior() }
                                     }
                                 };
                    break;
            }

            return result;
        }

        /// <summary>
        /// Only Mp007 yields an interface: one SpyCommon carrying a SpyCommonBehavior. The
        /// simulator and any other device get the empty list created first.
        /// </summary>
        private IEnumerable<IPhysicalInterface> GetPhysicalInterfaces(EmpDevice device)
        {
            IEnumerable<IPhysicalInterface> result = new List<IPhysicalInterface>();

            switch (device)
            {
                case EmpDevice.Mp007:
                    result = new List<IPhysicalInterface>
                    {
                        new SpyCommon
                        {
                            Behaviors = new List<ICommunicationBehavior> { new SpyCommonBehavior() }
                        }
                    };
                    break;

                // Nothing is assigned here, so the simulator returns the empty initial list.
                case EmpDevice.Mp007Simulator:
                    break;
            }

            return result;
        }

        #endregion
    }
}
