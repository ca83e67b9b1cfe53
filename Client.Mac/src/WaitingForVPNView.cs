/*
 * Registered Cocoa view with just the handle and coder constructors used to create it from native
 * code or a nib.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WaitingForVPNView")]
	public partial class WaitingForVPNView : BaseView
	{
		public WaitingForVPNView(IntPtr handle) :
			base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WaitingForVPNView(NSCoder coder)
			: base(coder)
		{
			
		}
    }
}
