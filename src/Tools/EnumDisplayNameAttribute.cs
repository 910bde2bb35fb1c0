/*
 * An attribute carrying a display name, which is set through the constructor and can be read or
 * replaced through Name.
 */
using System;

namespace NORRILIA.Tools
{
	public class EnumDisplayNameAttribute : Attribute
	{
		#region constructors
		public EnumDisplayNameAttribute(string name)
		{
			Name = name;
		}
		#endregion constructors
		
		#region properties
		public string Name { get; set; }
		#endregion properties
	}
}
