/*
 * Registers a natively constructible view class for the advanced tab that adds nothing to BaseView
 * beyond the handle and coder constructors.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AppleRemoteDesktopAdvancedTabView")]
	public class AppleRemoteDesktopAdvancedTabView : BaseView
	{
		public AppleRemoteDesktopAdvancedTabView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public AppleRemoteDesktopAdvancedTabView(NSCoder coder) : base(coder)
		{
		}
	}


}
