namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// X key symbols the VNC view sends by name; written from its caller.
	/// </summary>
	public static class KeyCodeGetter
	{
		public const uint KEY_Alt_L = 0xFFE9;
	}
}
