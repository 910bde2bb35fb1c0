/*
 * Base spy implementation in which only the settable properties and the fixed interface type work.
 * Connect, Disconnect, both SendCommand overloads and AddBehavior all throw
 * NotImplementedException. SpyCommon is a concrete subclass that adds no members.
 */
using System;
using System.Collections.Generic;
using NORRILIA.Commands.Communication;
using NORRILIA.Enums;
using NORRILIA.Interfaces.Commands;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Interfaces.Hardware;
using NORRILIA.Interfaces.Hardware.Spy;

namespace NORRILIA.Layers.Hardware.Spy
{
	public abstract class AbstractSpy : ISpy
	{
		#region public properties
		public string Id { get; set; }
		public IEnumerable<ICommand> Commands { get; set; }

		public ICommandResult Connect()
		{
			throw new NotImplementedException();
		}

		public ICommandResult Disconnect()
		{
			throw new NotImplementedException();
		}

		public ICommandResult SendCommand(ICommand command)
		{
			throw new NotImplementedException();
		}

		public ICommandResult SendCommand(string command)
		{
			throw new NotImplementedException();
		}

		public IEnumerable<ICommunicationBehavior> Behaviors { get; set; }
		public void AddBehavior(ICommunicationBehavior behavior)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Not virtual, so every subclass reports SpyCommon.
		/// </summary>
		public EPhysicalInterfaceType InterfaceType
		{
			get { return EPhysicalInterfaceType.SpyCommon; }
		}

		public IEnumerable<IPhysicalParameter> Parameters { get; set; }
		#endregion public properties

		#region constructors
		protected AbstractSpy()
		{
			
		}
		#endregion constructors
	}

	/// <summary>
	/// Adds nothing; it is the instantiable form of AbstractSpy.
	/// </summary>
	public class SpyCommon : AbstractSpy
	{
		public SpyCommon()
		{
		}
	}
}
