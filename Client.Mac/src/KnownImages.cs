namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Names of the images the management tabs' action bars show: AppKit's standard template images, and the
	/// bundle's role assignment image.
	/// </summary>
	public static class KnownImages
	{
		public const string ToolbarAddName = "NSAddTemplate";
		public const string ToolbarRemoveName = "NSRemoveTemplate";
		public const string ToolbarEditName = "NSActionTemplate";
		public const string ToolbarRefreshName = "NSRefreshTemplate";
		public const string Roles = "userAssignRoleLarge";
	}
}
