/*
 * Registers a native view class with the Objective-C runtime for LastPass entry selection; its
 * constructors only pass the handle or coder to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectLastPassEntryView")]
    public class SelectLastPassEntryView : BaseView
	{
		public SelectLastPassEntryView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectLastPassEntryView (NSCoder coder) : base (coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
