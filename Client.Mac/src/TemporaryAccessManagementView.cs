/*
 * Declares an AppKit view class, registered with the Objective-C runtime by name, that only
 * forwards its native construction paths to BaseView.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TemporaryAccessManagementView")]
	public class TemporaryAccessManagementView : BaseView
	{
		#region Constructors

		public TemporaryAccessManagementView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public TemporaryAccessManagementView(NSCoder coder) : base(coder) { }

		#endregion
	}
}
