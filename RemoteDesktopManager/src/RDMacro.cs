/*
 * Macro, script and tool enums: execution mode, category and visibility, each implicitly numbered
 * from 0.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum MacroExecutionMode
	{
		Default,
		Local,
		RDMAgent
	}

	public enum MacroScriptToolCategory
	{
		Macro,
		Script,
		Tool,
		Programming,
		PowerShell,
	}

	/// <summary>
	/// Visibility values run 0 to 19; Default is 0, and Hidden (2) differs from Dissimulated (15).
	/// </summary>
	public enum MacroScriptToolVisibility
	{
		Default,
		Always,
		Hidden,
		WindowsOnly,
		MacOnly,
		LinuxOnly,
		WindowsOrMac,
		MENU_AND_SHORTCUT_AND_RIBBON,
		Session,
		Visible,
		Unknown,
		VisibleWindows,
		VisibleMac,
		VisibleLinux,
		VisibleMacWindows,
		Dissimulated,
		Submenu,
		Toolbar,
		DataSourceGroupHidden,
		EntryHidden,
	}
}
