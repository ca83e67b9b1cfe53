/*
 * View class registered for the SSH Private Key tab. It adds nothing beyond its base view and its
 * required constructors.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SshTunnelPrivateKeyTabView")]
	public class SshTunnelPrivateKeyTabView : Client.BaseView
	{
		public SshTunnelPrivateKeyTabView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SshTunnelPrivateKeyTabView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
