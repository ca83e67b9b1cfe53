/*
 * Declares a view class registered with the Objective-C runtime, so a nib can create it from a
 * native handle or from a decoding coder.
 */
using Foundation;
using AppKit;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RoyalTSImportPasswordView")]
	public class RoyalTSImportPasswordView : Client.BaseView
	{
		public RoyalTSImportPasswordView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public RoyalTSImportPasswordView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
