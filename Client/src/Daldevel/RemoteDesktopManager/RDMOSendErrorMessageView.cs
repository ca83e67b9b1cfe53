/*
 * Registers the view class for the error message nib, with the two constructors Cocoa uses to
 * recreate it.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOSendErrorMessageView")]
	public class RDMOSendErrorMessageView : BaseView
	{
		public RDMOSendErrorMessageView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMOSendErrorMessageView(Foundation.NSCoder coder) : base(coder)
		{
		}
	}
}
