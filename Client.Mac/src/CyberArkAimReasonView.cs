/*
 * Registers the CyberArk AIM reason view class under its Objective-C name, with the two
 * constructors Cocoa uses to create it.
 */
using System;
using Client;
using Client.Controls;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("CyberArkAimReasonView")]
	public class CyberArkAimReasonView : BaseView
	{
		public CyberArkAimReasonView(IntPtr handle) : base(handle)
		{
		}

        [Export("initWithCoder:")]
	    public CyberArkAimReasonView(NSCoder coder) : base(coder)
	    {
	    }
	}
}
