/*
 * Registers SelectPassPortalPasswordView as a BaseView subclass creatable from a native handle or
 * from a nib via initWithCoder:, adding no behaviour.
 */
using AppKit;
using Foundation;
using CoreGraphics;
using System;
using Daldevel.RemoteDesktopManager.Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectPassPortalPasswordView")]
	public class SelectPassPortalPasswordView : BaseView
	{
		public SelectPassPortalPasswordView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectPassPortalPasswordView(NSCoder coder) : base(coder)
		{
		}
	}
}
