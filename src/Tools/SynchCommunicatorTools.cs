/*
 * Picks a synchronous communicator from a connection's transport type. Usb gets a USB
 * communicator, and both Tcp and WLan get a TCP communicator, where newConnection selects the
 * constructor taking true. Serial, Unknown, WlanEmulator and any other type return null, so
 * callers must check the result before use.
 */
using System;
using MPModel.Communication;
using MPModel.Communication.Usb;
using MPModel.Interfaces;
using NORRILIA.Enums;
using NORRILIA.Interfaces.Communication;

namespace NORRILIA.Tools
{
    public class SynchCommunicatorTools
    {
        public static ISynchCommunicator CreateSynchCommunicator(ICommunication connector, bool newConnection = false)
        {
            // A null connector throws here, before any type is examined.
            var type = connector.Type;
            switch (type)
            {
                case ECommunicationType.Usb:
                    return new CUsbComSynch();

                case ECommunicationType.Tcp:
                case ECommunicationType.WLan:
                    if (newConnection)
                    {
                        return new CTcpComSynch(true);
                    }
                    else
                    {
                        return new CTcpComSynch();
                    }

                case ECommunicationType.Serial:
                    return null;
            }

            return null;
        }
    }
}
