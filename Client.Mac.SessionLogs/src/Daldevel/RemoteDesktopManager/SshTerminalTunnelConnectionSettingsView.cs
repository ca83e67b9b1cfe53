/*
 * Registers a BaseView subclass under its own name and gives it the two constructors used when it
 * is created from native code or from a nib.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SshTerminalTunnelConnectionSettingsView")]
	public class SshTerminalTunnelConnectionSettingsView : BaseView
	{
		public SshTerminalTunnelConnectionSettingsView(IntPtr handle) : base(handle)
		{ }

		[Export("initWithCoder:")]
		public SshTerminalTunnelConnectionSettingsView(NSCoder coder) : base(coder)
		{ }

		void ReleaseDesignerOutlets()
		{
		}
	}
}
