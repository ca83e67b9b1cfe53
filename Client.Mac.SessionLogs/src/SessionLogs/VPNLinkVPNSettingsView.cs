namespace SessionLogs
{
	using System;
	using Foundation;

	/// <summary>
	/// View for the VPN link settings panel; it adds nothing beyond its base.
	/// </summary>
	[Register("VPNLinkVPNSettingsView")]
	public sealed class VPNLinkVPNSettingsView : SettingsViewBase
	{
		#region Constructors

		// Called when created from unmanaged code
		public VPNLinkVPNSettingsView(IntPtr handle) : base(handle)
		{
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public VPNLinkVPNSettingsView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
