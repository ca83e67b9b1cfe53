/*
 * Registers the view class for the CyberArk AIM personal account settings screen under its
 * Objective-C name, with only the constructors Cocoa needs.
 */
using System;
using Client;
using Client.Controls;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("CyberArkAimMyAccountSettingsView")]
	public class CyberArkAimMyAccountSettingsView : BaseView
	{
		public CyberArkAimMyAccountSettingsView(IntPtr handle) : base(handle)
		{
		}

        [Export("initWithCoder:")]
	    public CyberArkAimMyAccountSettingsView(NSCoder coder) : base(coder)
	    {
	    }
	}
}
