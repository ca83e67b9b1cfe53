namespace SessionLogs
{
	using System;
	using Foundation;

	/// <summary>
	/// View for the password database settings panel; it adds nothing beyond its base.
	/// </summary>
	[Register("PasswordSafeCredentialSettingsView")]
	public sealed class PasswordSafeCredentialSettingsView : SettingsViewBase
	{

		#region Constructors

		// Called when created from unmanaged code
		public PasswordSafeCredentialSettingsView(IntPtr handle) : base(handle)
		{
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public PasswordSafeCredentialSettingsView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
