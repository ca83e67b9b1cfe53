/*
 * Registered Cocoa view holding only the handle and coder constructors that let it be created from
 * native code or a nib file.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("VPNAutocloseConfirmationView")]
	public partial class VPNAutocloseConfirmationView : BaseView
	{
		public VPNAutocloseConfirmationView(IntPtr handle) :
			base(handle)
		{
		}

		[Export("initWithCoder:")]
		public VPNAutocloseConfirmationView(NSCoder coder)
			: base(coder)
		{
			
		}
    }
}
