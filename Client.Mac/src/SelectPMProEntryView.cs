/*
 * View for the entry picker; its two constructors pass the native handle or coder straight to the
 * base view.
 */
using System;
using AppKit;
using Client;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectPMProEntryView")]
	public class SelectPMProEntryView : BaseView
	{
		public SelectPMProEntryView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectPMProEntryView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
