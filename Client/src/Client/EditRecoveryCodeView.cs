/*
 * Gives the EditRecoveryCodeView nib a registered view class that can be built from a native
 * handle or an archive.
 */
using System;
using AppKit;
using Foundation;

namespace Client
{
	[Register ("EditRecoveryCodeView")]
	public class EditRecoveryCodeView : BaseView
    {
		public EditRecoveryCodeView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public EditRecoveryCodeView (NSCoder coder) : base (coder)
		{
		}
	}
}
