/*
 * Native view type for the SSH tunnel general tab; it adds only native constructors and an empty
 * outlet release method to BaseView.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.Utils.Mac;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SshTunnelGeneralTabView")]
	public class SshTunnelGeneralTabView : BaseView
	{
		public SshTunnelGeneralTabView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SshTunnelGeneralTabView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
