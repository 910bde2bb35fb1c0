/*
 * A static tools class that declares no members.
 */
namespace NORRILIA.Tools
{
	public static class EnumTools
	{
	}
}
