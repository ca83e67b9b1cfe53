/*
 * Registers PassPortalTwoFactorView as a BaseView subclass creatable from a native handle or from
 * a nib via initWithCoder:, adding no behaviour.
 */
using AppKit;
using Foundation;
using CoreGraphics;
using System;
using Daldevel.RemoteDesktopManager.Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PassPortalTwoFactorView")]
	public class PassPortalTwoFactorView : BaseView
	{
		public PassPortalTwoFactorView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PassPortalTwoFactorView(NSCoder coder) : base(coder)
		{
		}
	}
}
