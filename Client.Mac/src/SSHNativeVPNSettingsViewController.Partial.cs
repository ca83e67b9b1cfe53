/*
 * Native view class for the SSH VPN settings screen, registered under its own name with the handle
 * and decoder constructors.
 */
using Client;
using Foundation;
using System;
using System.CodeDom.Compiler;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SSHNativeVPNSettingsView")]
	public partial class SSHNativeVPNSettingsView : BaseView
	{
		public SSHNativeVPNSettingsView(IntPtr handle) : base(handle)
		{
		}

        [Export("initWithCoder:")]
        public SSHNativeVPNSettingsView(NSCoder coder) : base(coder)
        {
        }

	}
}
