#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("ConnectionSecuritySettingsView")]
	public class ConnectionSecuritySettingsView : Client.BaseView
	{
		public ConnectionSecuritySettingsView (System.IntPtr handle) : base (handle)
		{
		}

		[Foundation.Export ("initWithCoder:")]
		public ConnectionSecuritySettingsView (Foundation.NSCoder coder) : base (coder)
		{
		}

	}
}
#pragma warning restore 1591
