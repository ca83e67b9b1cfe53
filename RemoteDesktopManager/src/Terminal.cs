/*
 * Cursor, option-key and protocol types for terminal settings, each enum starting at 0.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum ITermCursorType
	{
		Box,
		Underline,
		Bar,
	}

	public enum ITermOptionKeyType
	{
		Normal = 0,
		Meta,
		Esc,
	}

	public enum ITermProtocolType
	{
		Command = 0,
		SSH = 1,
		Telnet = 2,
		Serial = 3
	}
}
