/*
 * PuTTY application and protocol choices; Ssh and telnet alias SSH (1) and Telnet (2).
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum PuttyApplication
	{
		Putty,
		PLink,
		Configured,
		Kitty
	}

	public enum PuttyProtocolType
	{
		Default,
		SSH,
		Telnet,
		RLogin,
		RAW,
		Serial,
		mosh,
		Auto,
		Local,
		Ssh = SSH,
		telnet = Telnet,
	}
}
