namespace Daldevel.RemoteDesktopManager
{
	// Register a view in the nib so that it can be instantiated in code
	[Foundation.Register("SSHNativeVPNSettingsView")]
	public class SSHNativeVPNSettingsView : global::Client.BaseView
	{
		// System
		public SSHNativeVPNSettingsView(System.IntPtr handle) : base(handle) { }
		
		/// <summary>
		/// Lets the view be rebuilt from a nib archive; the handle constructor covers the case
		/// where the native object already exists.
		/// </summary>
		[Foundation.Export("initWithCoder:")]
		public SSHNativeVPNSettingsView(Foundation.NSCoder coder) : base(coder) { }
	}
}
