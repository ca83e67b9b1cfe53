namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Numbered by position from Default 0 to Undocked 19. Append new modes after Undocked to keep
	/// stored values.
	/// </summary>
	public enum OpenConnectionMode
	{
		Default,
		Console,
		Fullscreen,
		External,
		Embedded,
		PromptCredentialLogon,
		NoVPN,
		ConsolePromptCredentialLogon,
		NoConsole,
		PromptForHost,
		View,
		CopyPassword,
		ViewDashboard,
		ViewPassword,
		NoConsolePromptCredentialLogon,
		Edit,
		Custom,
		ViaJump,
		ExecuteAgainstOpened,
		Undocked
	}

	/// <summary>
	/// Local is 0. Positions run to ConnectionStates 4.
	/// </summary>
	public enum OpenedConnectionSource
	{
		Local,
		Global,
		Hidden,
		VpnGroups,
		ConnectionStates
	}

	/// <summary>
	/// External is 0 here, though in OpenConnectionMode External is 3. The two enums do not share
	/// numbers.
	/// </summary>
	public enum OpenedMode
	{
		External,
		Embedded,
		QuickConnect
	}
}
