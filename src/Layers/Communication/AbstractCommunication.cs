/*
 * Base class for communication channels. Derived classes must supply the channel type and
 * asynchronous command sending and uploading, while every other member has an inert default.
 * Unless overridden, connection and download operations return null, descriptive strings are
 * empty, the owner is VirtualDevice, and Id is one fixed value shared by all subclasses.
 */
using System;
using System.Collections.Generic;
using NORRILIA.Enums;
using NORRILIA.Enums.Communication;
using NORRILIA.Interfaces;
using NORRILIA.Interfaces.Commands;
using NORRILIA.Interfaces.Communication;
using ICommunication = NORRILIA.Interfaces.Communication.ICommunication;

namespace NORRILIA.Layers.Communication
{
    public abstract class AbstractCommunication : ICommunication, IDeviceInterface
    {
        #region Members

        private const string Identifier = "AbstractCommunicationId";

        private ECommunicationState _state;

        #endregion

        #region ICommunication Members

        public abstract ECommunicationType Type { get; }

        public abstract ICommunicationResult AsyncSendCommand(string command, Action<ICommunicationResult> callbackAction);

        public abstract ICommunicationResult AsyncUpload(string file, int target, Action<ICommunicationResult> callbackAction);

        #endregion

        #region Constructors

        protected AbstractCommunication()
        {
        }

        #endregion

        #region IDeviceInterface Members

        public virtual EmpDevice InterfaceOwner
        {
            get { return EmpDevice.VirtualDevice; }
        }

        public virtual string InterfaceDescription
        {
            get { return string.Empty; }
        }

        public virtual string InterfaceType
        {
            get { return string.Empty; }
        }

        public virtual string InterfaceName
        {
            get { return string.Empty; }
        }

        public virtual string InterfaceSpeed
        {
            get { return string.Empty; }
        }

        #endregion

        #region ICommunication Members

        /// <summary>
        /// DeviceFactory fills this through an object initializer; AddBehavior below does not
        /// change it.
        /// </summary>
        public virtual IEnumerable<ICommunicationBehavior> Behaviors { get; set; }

        public virtual string Id
        {
            get
            {
                return Identifier;
            }
        }

        public virtual IEnumerable<ICommand> Commands { get; set; }

        /// <summary>
        /// Only stores the mode. Because DownloadMode is virtual, an override of that property
        /// receives the value.
        /// </summary>
        public virtual void InitializeDownloadMode(EDownloadMode downloadMode)
        {
            DownloadMode = downloadMode;
        }

        public virtual ECommunicationState State
        {
            get { return _state; }
            // Only derived classes can change the state; outside code can only read it.
            protected set { _state = value; }
        }

        /// <summary>
        /// This null result, like the ones from CloseDownload, Connect, Disconnect and Scan,
        /// reaches callers whenever a subclass does not override the method.
        /// </summary>
        public virtual ICommunicationResult OpenDownload()
        {
            return null;
        }

        public virtual ICommunicationResult CloseDownload()
        {
            return null;
        }

        public virtual EDownloadMode DownloadMode
        {
            get;
            set;
        }

        public virtual ICommunicationResult Connect(IConnectionEventArgs args)
        {
            return null;
        }

        public virtual ICommunicationResult Disconnect()
        {
            return null;
        }

        public virtual ICommunicationResult Scan()
        {
            return null;
        }

        /// <summary>
        /// Empty by default, so calling it on a subclass that does not override it has no effect.
        /// </summary>
        public virtual void AddBehavior(ICommunicationBehavior behavior)
        {
        }

        #endregion
    }
}
