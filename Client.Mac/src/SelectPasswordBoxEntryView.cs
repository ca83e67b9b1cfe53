/*
 * Native view for the password box entry picker, registered with the Objective-C runtime so the
 * nib can create it. It has no outlets of its own to release.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectPasswordBoxEntryView")]
	public class SelectPasswordBoxEntryView : BaseView
	{
		public SelectPasswordBoxEntryView(IntPtr handle)
			: base(handle)
		{   
		}

		[Export("initWithCoder:")]
		public SelectPasswordBoxEntryView(NSCoder coder)
			: base(coder)
		{   
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
