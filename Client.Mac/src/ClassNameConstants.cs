namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The names the views and their nibs are registered under, as the view controllers load them.
	/// </summary>
	public static class ClassNameConstants
	{
		public const string ConnectionContactView = nameof(ConnectionContactView);

		public const string ConnectionDataEntryView = nameof(ConnectionDataEntryView);
	}

	/// <summary>
	/// The names of the view controllers whose nib carries the controller's own name.
	/// </summary>
	public static class GeneratedClassNames
	{
		public const string PlayListManagerViewController = nameof(PlayListManagerViewController);
	}

	/// <summary>
	/// The names of the views whose nib the view controllers load by the view's name.
	/// </summary>
	public static class EnumUIText
	{
		public const string DashboardSmartFolderView = nameof(DashboardSmartFolderView);
	}
}
