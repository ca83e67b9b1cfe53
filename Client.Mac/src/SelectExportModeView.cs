/*
 * Registers a native view class with the Objective-C runtime for export-mode selection; its
 * constructors only pass the handle or coder to BaseView.
 */
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectExportModeView")]
	public class SelectExportModeView : BaseView
	{
		public SelectExportModeView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectExportModeView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
