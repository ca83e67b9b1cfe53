/*
 * Registers a view type with the handle and initWithCoder constructors that the native runtime
 * uses, and it has no outlets to release.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("UserInfoView")]
    public class UserInfoView : BaseView
	{
		public UserInfoView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public UserInfoView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
