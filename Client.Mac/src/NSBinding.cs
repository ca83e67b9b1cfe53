namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Names of Cocoa bindings the controllers bind by.
	/// </summary>
	public static class NSBinding
	{
		public const string EnabledKey = "enabled";
	}
}
