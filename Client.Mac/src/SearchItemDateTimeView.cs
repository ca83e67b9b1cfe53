/*
 * Registered Cocoa view for the date search row; both constructors only forward the native handle
 * or coder.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SearchItemDateTimeView")]
	public class SearchItemDateTimeView : BaseView
	{

		public SearchItemDateTimeView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public SearchItemDateTimeView (NSCoder coder) : base (coder)
		{
		}
	}
}
