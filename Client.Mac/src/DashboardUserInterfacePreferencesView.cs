/*
 * Native AppKit view registered with the Objective-C runtime under its class name, with the
 * native-handle and initWithCoder: constructors that nib loading needs.
 */
using System;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DashboardUserInterfacePreferencesView")]
	public class DashboardUserInterfacePreferencesView : BaseView
	{
		public DashboardUserInterfacePreferencesView(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DashboardUserInterfacePreferencesView(NSCoder coder)
			: base(coder)
		{
		}
	}
}
