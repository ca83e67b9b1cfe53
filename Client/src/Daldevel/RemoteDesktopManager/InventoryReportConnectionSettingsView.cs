/*
 * Registers the inventory report settings view with the Objective-C runtime; it only passes both
 * native construction paths to BaseView.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("InventoryReportConnectionSettingsView")]
	public class InventoryReportConnectionSettingsView : BaseView {
		public InventoryReportConnectionSettingsView(IntPtr handle) : base (handle) { } 
		
		[Export ("initWithCoder:")]
		public InventoryReportConnectionSettingsView(NSCoder coder) : base (coder) { }

	}
}
