/*
 * Registers this view class with the Objective-C runtime so it can be created from native code or
 * unarchived from a nib.
 */
using System;
using Client;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AppleRemoteDesktopGeneralTabView")]
	public partial class AppleRemoteDesktopGeneralTabView : BaseView
	{
		public AppleRemoteDesktopGeneralTabView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public AppleRemoteDesktopGeneralTabView(NSCoder coder) : base(coder)
		{
			
		}
	}
}
