namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Default is 0. Automation is 3.
	/// </summary>
	public enum PowerShellExecutionMode
	{
		Default,
		Command,
		EncodedCommand,
		Automation
	}

	/// <summary>
	/// Default is 0 and Undefined is 6. They are separate values.
	/// </summary>
	public enum PowerShellExecutionPolicy
	{
		Default,
		Unrestricted,
		RemoteSigned,
		AllSigned,
		Restricted,
		Bypass,
		Undefined
	}

	/// <summary>
	/// Text is 0.
	/// </summary>
	public enum PowerShellInputFormat
	{
		Text,
		XML
	}

	/// <summary>
	/// Default is 0.
	/// </summary>
	public enum PowerShellMode
	{
		Default,
		Module,
		SnapIn
	}

	/// <summary>
	/// ComputerName is 0. VMId is 3.
	/// </summary>
	public enum PowerShellRemoteConsoleConnectionMode
	{
		ComputerName,
		ConnectionUri,
		VMName,
		VMId
	}

	/// <summary>
	/// Default is 0. V2 is 1.
	/// </summary>
	public enum PowerShellVersion
	{
		Default,
		V2
	}
}
