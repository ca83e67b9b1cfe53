namespace SessionLogs
{
	using Foundation;
	using System;


	/// <summary>
	/// View for the repository connection settings panel; it adds nothing beyond its base.
	/// </summary>
	[Register("RepositoryConnectionSettingsView")]
	public sealed class RepositoryConnectionSettingsView : SettingsViewBase
	{
		#region Constructors

		// Called when created from unmanaged code
		public RepositoryConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public RepositoryConnectionSettingsView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
