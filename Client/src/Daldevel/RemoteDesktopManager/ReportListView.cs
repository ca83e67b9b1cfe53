/*
 * Empty view registered for the report list nib, whose constructors only forward to the base view.
 */
using System;
using Foundation;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ReportListView")]
	public class ReportListView : Client.BaseView
	{
		public ReportListView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ReportListView(NSCoder coder) : base(coder)
		{
		}

		private new void ReleaseDesignerOutlets()
		{
		}
	}
}
