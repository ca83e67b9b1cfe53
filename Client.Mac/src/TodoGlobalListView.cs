/*
 * Declares an AppKit view, registered with the Objective-C runtime, that adds nothing beyond
 * BaseView.
 */
using System;

using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("TodoGlobalListView")]
	public class TodoGlobalListView : BaseView
	{
		public TodoGlobalListView (IntPtr handle) : base (handle)
		{
			
		}

		/// <summary>
		/// Exported so nib or storyboard unarchiving can construct this view.
		/// </summary>
		[Export ("initWithCoder:")]
		public TodoGlobalListView (NSCoder coder) : base (coder)
		{

		}
	}
}
