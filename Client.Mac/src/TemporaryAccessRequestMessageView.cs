/*
 * Declares an AppKit view class registered with the Objective-C runtime by name, adding nothing
 * beyond forwarding both native constructors to BaseView.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TemporaryAccessRequestMessageView")]
	public class TemporaryAccessRequestMessageView : BaseView
	{
		#region Constructors

		public TemporaryAccessRequestMessageView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public TemporaryAccessRequestMessageView(NSCoder coder) : base(coder) { }

		#endregion
	}
}
