/*
 * Registers the inventory report options view with the Objective-C runtime; it only passes native
 * construction to BaseView.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("InventoryReportOptionsView")]
	public class InventoryReportOptionsView : BaseView {
		public InventoryReportOptionsView(IntPtr handle) : base (handle) { } 
		
		[Export ("initWithCoder:")] 
		public InventoryReportOptionsView(NSCoder coder) : base (coder) { }

	}
}
