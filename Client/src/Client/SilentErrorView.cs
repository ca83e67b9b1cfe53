/*
 * Gives the SilentErrorView nib a registered view class that can be built from a native handle or
 * an archive.
 */
using System;
using AppKit;
using Foundation;

namespace Client
{
	[Register ("SilentErrorView")]
	public class SilentErrorView : BaseView
    {
		public SilentErrorView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SilentErrorView (NSCoder coder) : base (coder)
		{
		}
	}
}
