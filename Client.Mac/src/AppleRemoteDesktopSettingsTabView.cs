/*
 * Registers the settings tab's view class with the Objective-C runtime for creation from native
 * code or a nib archive.
 */
using System;
using Client;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AppleRemoteDesktopSettingsTabView")]
	public class AppleRemoteDesktopSettingsTabView : BaseView
	{
		public AppleRemoteDesktopSettingsTabView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public AppleRemoteDesktopSettingsTabView(NSCoder coder) : base(coder)
		{
			
		}
	}
}
