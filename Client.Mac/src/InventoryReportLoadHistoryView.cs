/*
 * Registers a view with the Objective-C runtime and supplies the handle and coder constructors
 * AppKit needs; it adds no behavior.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("InventoryReportLoadHistoryView")]
	public class InventoryReportLoadHistoryView : Client.BaseView
	{
		public InventoryReportLoadHistoryView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public InventoryReportLoadHistoryView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
