/*
 * Routes a command send or a file upload to the transport-specific command factory chosen by the
 * communication type, runs the resulting command, and returns its immediate result. Callers use
 * the two public static methods, which forward to one lazily created shared instance. Tcp, WLan
 * and WlanEmulator share the TCP factory, while Serial and Usb each have their own. When the
 * immediate result shows an error, a Fail state or an Unexecuted state, the callback is invoked at
 * once with that result. A type not listed in the switch builds no command, calls no callback and
 * returns null.
 */
using System;
using NORRILIA.Commands.Communication;
using NORRILIA.Enums;
using NORRILIA.Factories.Commands.Tcp;
using NORRILIA.Factories.Commands.Serial;
using NORRILIA.Factories.Commands.Usb;
using NORRILIA.Interfaces.Communication;

namespace NORRILIA.Factories
{	
	internal sealed class CommunicationCommandFactory
	{
		/// <summary>
		/// Lazy&lt;T&gt; with no arguments creates the instance through the parameterless
		/// constructor on first access, in thread-safe mode by default.
		/// </summary>
		private static readonly Lazy<CommunicationCommandFactory> Lazy = new Lazy<CommunicationCommandFactory>();

		private static CommunicationCommandFactory Instance
		{
			get { return Lazy.Value; }
		}

		/// <summary>
		/// Static entry point for sending a text command; the callback is given to the created
		/// command and may also be invoked here on immediate failure.
		/// </summary>
		public static ICommunicationResult AsyncSendCommand(string command, ECommunicationType comType,
            Action<ICommunicationResult> callbackAction)
		{
			return (Instance.AsyncExecuteCommand(command, comType, callbackAction));
		}

		public static ICommunicationResult AsyncUploadBytes(string file, int target, ECommunicationType comType, 
            Action<ICommunicationResult> callbackAction)
		{
			return (Instance.UploadBytes(file, target, comType, callbackAction));
		}

		/// <summary>
		/// Each case selects a factory, runs its command synchronously to obtain the first result,
		/// and then checks that result for failure.
		/// </summary>
		private ICommunicationResult AsyncExecuteCommand(string command, ECommunicationType comType, Action<ICommunicationResult> callbackAction)
		{
			ICommunicationResult result = null;

            switch (comType)
            {
                case ECommunicationType.Tcp:
                case ECommunicationType.WLan:
                case ECommunicationType.WlanEmulator:
                {
                    // The callback goes into the command, so on a non-failing start any later
                    // reporting is left to that command.
                    AbstractCommunicationCommand communicationCommand = TcpCommandFactory.GetCommand(command, callbackAction);
					result = communicationCommand.Execute(); 
					
					// HasError and the two states are checked separately, so a result with no
					// error flag but a Fail or Unexecuted state still reaches the callback.
					if (result.HasError || result.State == ECommunicationResult.Fail || result.State == ECommunicationResult.Unexecuted)
                    { callbackAction(result); }
					
					break;
                }

                case ECommunicationType.Serial:
				{
					AbstractCommunicationCommand communicationCommand = SerialCommandFactory.GetCommand(command, callbackAction);
					result = communicationCommand.Execute();

                    if (result.HasError || result.State == ECommunicationResult.Fail || result.State == ECommunicationResult.Unexecuted)
                    { callbackAction(result); }

                    break;
		        }

                case ECommunicationType.Usb:
				{
					AbstractCommunicationCommand communicationCommand = UsbCommandFactory.GetCommand(command, callbackAction);
					result = communicationCommand.Execute();

                    if (result.HasError || result.State == ECommunicationResult.Fail || result.State == ECommunicationResult.Unexecuted)
                    { callbackAction(result); }

                    break;
                }
            }
			
			// Stays null when comType matched no case.
			return (result);
		}

        /// <summary>
        /// Follows the same selection and failure check as AsyncExecuteCommand, but builds upload
        /// commands from the file path and target number.
        /// </summary>
        private ICommunicationResult UploadBytes(string file, int target, ECommunicationType comType, Action<ICommunicationResult> callbackAction)
        {
            ICommunicationResult result = null;

            switch (comType)
            {
                case ECommunicationType.Tcp:
                case ECommunicationType.WLan:
                case ECommunicationType.WlanEmulator:
                {
                    AbstractCommunicationCommand communicationCommand = TcpCommandFactory.Upload(file, target, callbackAction);
					result = communicationCommand.Execute(); 
					
					if (result.HasError || result.State == ECommunicationResult.Fail || result.State == ECommunicationResult.Unexecuted)
                    { callbackAction(result); }
					
					break;
                }

                case ECommunicationType.Serial:
	            {
		            AbstractCommunicationCommand communicationCommand = SerialCommandFactory.Upload(file, target, callbackAction);
		            result = communicationCommand.Execute();

		            if (result.HasError || result.State == ECommunicationResult.Fail || result.State == ECommunicationResult.Unexecuted)
		            { callbackAction(result); }

		            break;
	            }

                case ECommunicationType.Usb:
	            {
		            AbstractCommunicationCommand communicationCommand = UsbCommandFactory.Upload(file, target, callbackAction);
		            result = communicationCommand.Execute();

		            if (result.HasError || result.State == ECommunicationResult.Fail || result.State == ECommunicationResult.Unexecuted)
		            { callbackAction(result); }

		            break;
	            }
            }

            return (result);
        }
	}
}
