/*
 * Registered Cocoa view for the text search row, built from a native handle or nib coder.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SearchItemTextView")]
	public class SearchItemTextView : BaseView
	{

		public SearchItemTextView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public SearchItemTextView (NSCoder coder) : base (coder)
		{
		}
	}
}
