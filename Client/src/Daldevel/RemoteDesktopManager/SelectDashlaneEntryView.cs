/*
 * Registers the Dashlane entry selection view with the Objective-C runtime; it only passes native
 * construction to BaseView.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectDashlaneEntryView")]
	public class SelectDashlaneEntryView : BaseView {
		public SelectDashlaneEntryView(IntPtr handle) : base (handle) { } 
		
		[Export ("initWithCoder:")]
		public SelectDashlaneEntryView(NSCoder coder) : base (coder) { }

	}
}
