/*
 * Registers the Hyper-V settings view with the Objective-C runtime; it adds nothing beyond
 * BaseView's native construction paths.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("HyperVConnectionSettingsView")]
	public class HyperVConnectionSettingsView : BaseView {
		public HyperVConnectionSettingsView(IntPtr handle) : base (handle) { } 
		
		[Export ("initWithCoder:")]
		public HyperVConnectionSettingsView(NSCoder coder) : base (coder) { }

	}
}
