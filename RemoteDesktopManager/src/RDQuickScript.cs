/*
 * Quick script action state flags and script types.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Flags]
	public enum QuickScriptActionState
	{
		None,
		Available,
		/// <summary>
		/// Execute is Available | 2, which is 3, the same as Hidden | Disabled.
		/// </summary>
		Execute = Available | 2,
		Hidden = 1,
		Disabled = 2,
		Terminal = 4,
		Authorized = 8,
	}

	public enum QuickScriptType
	{
		Run,
		CommandLine,
		PowerShell,
		ScriptsTools,
		Message
	}
}
