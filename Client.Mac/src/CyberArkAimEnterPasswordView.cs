/*
 * Registers the CyberArk AIM password prompt view under its Objective-C name, with the two
 * constructors Cocoa uses to create it.
 */
using System;
using Client;
using Client.Controls;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("CyberArkAimEnterPasswordView")]
    public class CyberArkAimEnterPasswordView : BaseView
	{
		public CyberArkAimEnterPasswordView(IntPtr handle) : base(handle)
		{
		}

        [Export("initWithCoder:")]
	    public CyberArkAimEnterPasswordView(NSCoder coder) : base(coder)
	    {
	    }
	}
}
