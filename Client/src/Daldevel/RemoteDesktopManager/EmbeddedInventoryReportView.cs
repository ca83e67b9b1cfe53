/*
 * A Cocoa view type registered under its own name that can be created from a native handle or
 * unarchived from a nib, with nothing added beyond BaseView.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EmbeddedInventoryReportView")]
	public class EmbeddedInventoryReportView : BaseView
	{
		public EmbeddedInventoryReportView(nint handle) : base(handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public EmbeddedInventoryReportView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
