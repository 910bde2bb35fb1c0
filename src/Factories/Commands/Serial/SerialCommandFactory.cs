/*
 * Builds deferred serial commands whose Send delegates run against one lazily created shared
 * instance that owns two preconfigured ports. Opening a port attaches a DataReceived handler, and
 * received text, written lines and connect or disconnect notices are published through
 * MpEventAggregator. Each operation returns a SerialCommandResult that starts Unexecuted and
 * becomes Success, or Fail with the caught exception. An unknown port number, or a port in the
 * wrong open state, leaves it Unexecuted. Nothing touches a port until a command's Send is
 * invoked, so OpenPort must run before GetCommand can write.
 */
using System;
using NORRILIA.Commands.Communication.Serial;
using NORRILIA.Enums;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Tools;

namespace NORRILIA.Factories.Commands.Serial
{
	public sealed class SerialCommandFactory
	{
		
		/// <summary>
		/// The default Lazy mode creates the instance thread-safely on first use, so every static
		/// method shares the same two ports and download mode.
		/// </summary>
		private static readonly Lazy<SerialCommandFactory> Lazy = new Lazy<SerialCommandFactory>();
		private EDownloadMode _downloadMode;
		
		private static SerialCommandFactory Instance
		{
			get { return Lazy.Value; }
		}

		/// <summary>
		/// SerialCommandFactory-OpenPort connects to serial port
		/// </summary>
		/// <param name="portNumber">Port number to open </param>
		/// <returns>returns command</returns>
		public static SerialCommand OpenPort(int portNumber)
		{
			// The port opens only when Send is invoked, not when the command is built.
			return new SerialCommand	{
				Send = () => Instance.Open(portNumber)
			};
		}

		/// <summary>
		/// SerialCommandFactory-Upload Method creates the command for uploading the file to the target
		/// </summary>
		/// <param name="file">File absolute path to send</param>
		/// <param name="target">Serial number of the target</param>
		/// <param name="callbackAction">Callback for the operation result; not used</param>
		/// <returns>Returns a command issued</returns>
		public static SerialCommand Upload(string file, int target, Action<ICommunicationResult> callbackAction)
		{
			// Always uses port 1, whatever target is given.
			return new SerialCommand	{
				Send = () => Instance.UploadBytes(file, target, 1)
			};
		}


		public static SerialCommand GetCommand(string str, Action<ICommunicationResult> callbackAction)
		{
			// Always writes to port 1.
			return new SerialCommand	{
				Send = () => Instance.Send(str, 1)
			};
		}

		/// <summary>
		/// This method is used to test spy messages
		/// </summary>
		/// <param name="str">Message to decode</param>
		/// <param name="tunnelNumber">Tunnel number where the message comes</param>
		public static void EmulateSpyData(string str, int tunnelNumber)
		{
			// Runs at once rather than returning a command; a tunnelNumber other than 1 or 2
			// returns Unexecuted without error.
			Instance.Send(str, tunnelNumber);
		}
		
		/// <summary>
		/// SerialCommandFactory-ClosePort Method Closes the port willing to close
		/// </summary>
		/// <param name="portNumber">Port number desired to be closed</param>
		/// <returns>Return command</returns>
		public static SerialCommand ClosePort(int portNumber)
		{
			return new SerialCommand	{
				Send = () => Instance.DisconnectPort(portNumber)
			};
		}

		/// <summary>
		/// Port number 1 in Open, Send, UploadBytes and DisconnectPort maps to this port.
		/// </summary>
		private readonly System.IO.Ports.SerialPort _port1 = new System.IO.Ports.SerialPort
		{
			PortName = @"COM1", 
			BaudRate = 115200, 
			Parity = System.IO.Ports.Parity.None, 
			DataBits = 8, 
			StopBits = System.IO.Ports.StopBits.One, 
			Encoding = System.Text.Encoding.UTF8
		};

		/// <summary>
		/// Port number 2 maps to this port, which runs at twice the baud rate of port 1.
		/// </summary>
		private readonly System.IO.Ports.SerialPort _port2 = new System.IO.Ports.SerialPort
		{
			PortName = @"COM4", 
			BaudRate = 230400, 
			Parity = System.IO.Ports.Parity.None, 
			DataBits = 8, 
			StopBits = System.IO.Ports.StopBits.One, 
			Encoding = System.Text.Encoding.UTF8
		};

		private SerialCommandResult Open(int portNumber)
		{
			var result = new SerialCommandResult
			{
				State = ECommunicationResult.Unexecuted
			};
			try
			{
				System.IO.Ports.SerialPort port = null;
				switch (portNumber)
				{
					case 1:
						port = _port1;
						break;
					case 2:
						port = _port2;
						break;
				}
				if (port == null) return result;
				// Returning early for an open port also keeps the handler from being attached a
				// second time.
				if (port.IsOpen) return result;
				port.Open();
				// The handler is attached only after Open succeeds; if Open throws, no handler is
				// added and the result is Fail.
				port.DataReceived += SerialPortDataReceived;
				SendMessage(new SerialResponse
				{
					Sender = port.PortName,
					Message = "Connected"
				});
				result.State = ECommunicationResult.Success;
			}
			catch (Exception ex)
			{
				result.HasError = true;
				result.Error = new SerialCommandError
				{
					Exception = ex
				};
				result.State = ECommunicationResult.Fail;
			}
			return result;
		}
		
		
		/// <summary>
		/// SerialPort raises this on its own thread, not the caller's. ReadExisting returns
		/// whatever is buffered, decoded as UTF8, so one message may hold part of a line or several
		/// lines.
		/// </summary>
		private void SerialPortDataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
		{
			var connection = (System.IO.Ports.SerialPort)sender;

			string str = connection.ReadExisting();
			SendMessage(new SerialResponse
			{
				Sender = connection.PortName,
				Message = str
			});
		}

		private void SendMessage(SerialResponse answer)
		{
			MpEventAggregator.Publish(answer);
		}

		private void SendMessage(SerialQuestion question)
		{
			MpEventAggregator.Publish(question);
		}
		
		private SerialCommandResult UploadBytes(string file, int target, int portNumber)
		{
			var result = new SerialCommandResult
			{
				State = ECommunicationResult.Unexecuted
			};
			try
			{
				System.IO.Ports.SerialPort port = null;
				switch (portNumber)
				{
					case 1:
						port = _port1;
						break;
					case 2:
						port = _port2;
						break;
				}
				if (port == null) return result;
				// Only checks that the port is open; on an open port the result still stays
				// Unexecuted.
				if (!port.IsOpen) return result;
			}
			catch (Exception ex)
			{
				result.HasError = true;
				result.Error = new SerialCommandError
				{
					Exception = ex
				};
				result.State = ECommunicationResult.Fail;
			}
			return result;
		}

		private SerialCommandResult Send(string str, int portNumber)
		{
			var result = new SerialCommandResult
			{
				State = ECommunicationResult.Unexecuted
			};
			try
			{
				System.IO.Ports.SerialPort port = null;
				switch (portNumber)
				{
					case 1:
						port = _port1;
						break;
					case 2:
						port = _port2;
						break;
				}
				if (port == null) return result;
				if (!port.IsOpen) return result;
				// WriteLine appends the port's NewLine. The SerialQuestion is published only after
				// the write returns, so a timeout or I/O exception skips it and yields Fail.
				port.WriteLine(str);
				SendMessage(new SerialQuestion
				{
					Sender = port.PortName,
					Message = str
				});
				result.State = ECommunicationResult.Success;
			}
			catch (Exception ex)
			{
				result.HasError = true;
				result.Error = new SerialCommandError
				{
					Exception = ex
				};
				result.State = ECommunicationResult.Fail;
			}
			return result;
		}
		
		private SerialCommandResult DisconnectPort(int portNumber)
		{
			var result = new SerialCommandResult
			{
				State = ECommunicationResult.Unexecuted
			};
			try
			{
				System.IO.Ports.SerialPort port = null;
				switch (portNumber)
				{
					case 1:
						port = _port1;
						break;
					case 2:
						port = _port2;
						break;
				}
				if (port == null) return result;
				if (!port.IsOpen) return result;
				// Detaching before Close keeps handlers matched with Open, so a reopened port does
				// not deliver each read twice.
				port.DataReceived -= SerialPortDataReceived;
				port.Close();
				SendMessage(new SerialResponse
				{
					Sender = port.PortName,
					Message = "Disconnected"
				});
				result.State = ECommunicationResult.Success;
			}
			catch (Exception ex)
			{
				result.HasError = true;
				result.Error = new SerialCommandError
				{
					Exception = ex
				};
				result.State = ECommunicationResult.Fail;
			}
			return result;
		}

		public static void InitializeDownloadMode(EDownloadMode downloadMode)
		{
			// Reading Instance here also creates the shared instance if no command has run yet.
			Instance._downloadMode = downloadMode;
		}
	}
}
