/*
 * Nib-backed root view of the proxy-tunnel VPN settings pane; it provides only the native-handle
 * and coder constructors.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ProxyTunnelVPNSettingsView")]
	public class ProxyTunnelVPNSettingsView : Client.BaseView
	{
		public ProxyTunnelVPNSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ProxyTunnelVPNSettingsView(NSCoder coder)
			: base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
