/*
 * Registers the CyberArk personal account settings view class under its Objective-C name, with the
 * two constructors Cocoa needs to create it.
 */
using System;
using Client;
using Client.Controls;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("CyberArkMyAccountSettingsView")]
	public class CyberArkMyAccountSettingsView : BaseView
	{
		public CyberArkMyAccountSettingsView(IntPtr handle) : base(handle)
		{
		}

	    [Export("initWithCoder:")]
	    public CyberArkMyAccountSettingsView(NSCoder coder) : base(coder)
	    {
	    }
	}
}
