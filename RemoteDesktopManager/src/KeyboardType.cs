namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The physical layout of the Mac keyboard. ANSI is the layout FreeRDP's scancodes follow; on ISO keyboards
	/// the section and grave keys trade codes.
	/// </summary>
	public enum KeyboardType
	{
		ANSI,
		ISO,
	}
}
