/*
 * Gives the RecoveryCodesView nib a registered view class that can be built from a native handle
 * or an archive.
 */
using System;
using AppKit;
using Foundation;

namespace Client
{
	[Register ("RecoveryCodesView")]
	public class RecoveryCodesView : BaseView
    {
		public RecoveryCodesView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RecoveryCodesView (NSCoder coder) : base (coder)
		{
		}
    }
}
