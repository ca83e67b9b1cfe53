/*
 * Registers a native view class with the Objective-C runtime for 1Password entry selection; its
 * constructors only pass the handle or coder to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectOnePasswordEntryView")]
	public class SelectOnePasswordEntryView : BaseView
	{
		public SelectOnePasswordEntryView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectOnePasswordEntryView (NSCoder coder) : base (coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
