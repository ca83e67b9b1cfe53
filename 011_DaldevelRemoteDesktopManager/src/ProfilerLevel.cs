using System;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// One bit per level, from 1 to 64, so levels combine with |. There is no 0 member, so an empty
	/// set has no name.
	/// </summary>
	[Flags]
	public enum ProfilerLevel
	{
		Debug = 1,
		SQL = 2,
		Web = 4,
		RemoteTools = 8,
		Remote = 16,
		Other = 32,
		Controls = 64
	}
}
