/*
 * Registers a native view type with the Objective-C runtime and passes both handle and archive
 * construction straight to the base view.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DashlaneValidationCodeView")]
	public class DashlaneValidationCodeView : Client.BaseView
	{
		public DashlaneValidationCodeView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DashlaneValidationCodeView (NSCoder coder) : base (coder)
		{
		}
	}
}
