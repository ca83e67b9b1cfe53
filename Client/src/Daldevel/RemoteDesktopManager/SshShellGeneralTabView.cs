/*
 * View class registered for the SSH shell General tab. It adds nothing beyond its base view and
 * its two required constructors.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SshShellGeneralTabView")]
	public class SshShellGeneralTabView : Client.BaseView
	{
		public SshShellGeneralTabView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SshShellGeneralTabView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
