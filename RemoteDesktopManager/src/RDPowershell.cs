/*
 * PowerShell settings: execution mode, execution policy, input format, mode, remote console
 * connection mode and version, all numbered implicitly from 0.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum PowerShellExecutionMode
	{
		Default,
		Command,
		EncodedCommand,
		Automation,
		External,
		Node,
		ConsoleApplication,
		BetterScriptedMode,
		Undefined,
		LegacyScriptedMode,
		NamedPipe,
		EncodedScript,
		Encoded,
		Runspace,
	}

	public enum PowerShellExecutionPolicy
	{
		/// <summary>
		/// Default (0) is separate from Undefined (6) and Unspecified (7).
		/// </summary>
		Default,
		Unrestricted,
		RemoteSigned,
		AllSigned,
		Restricted,
		Bypass,
		Undefined,
		Unspecified,
	}

	public enum PowerShellInputFormat
	{
		Text,
		XML,
		Undefined,
	}

	public enum PowerShellMode
	{
		Default,
		Module,
		SnapIn,
		PowerShell6Classic,
	}

	public enum PowerShellRemoteConsoleConnectionMode
	{
		ComputerName,
		ConnectionUri,
		VMName,
		VMId,
		ssh,
		Gui,
		OpenSSHClient,
		PSRemoting,
		WSMan,
		Enter,
		EnterVMName,
		EnterVMId,
		Invoke,
		HyperV,
		HyperVGuid,
		PSSession,
		SecureShell,
		IpEndpoint,
		VirtualMachineName,
		VirtualMachineGuid,
		Remote,
		Uri,
		VM,
		VMGUID,
		/// <summary>
		/// SSH aliases ssh, value 4.
		/// </summary>
		SSH = ssh,
	}

	public enum PowerShellVersion
	{
		/// <summary>
		/// V2 (1) and Version2 (2), like PowerShell7 (10) and PowerShell7x (11), are separate
		/// values.
		/// </summary>
		Default,
		V2,
		Version2,
		Version6,
		V7,
		V5,
		Core,
		WinPS70,
		PowerShell,
		PowerShell6,
		PowerShell7,
		PowerShell7x,
	}
}
