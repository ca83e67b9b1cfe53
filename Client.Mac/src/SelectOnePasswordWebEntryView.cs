/*
 * Registered Objective-C view class that a nib can create from a native handle or a coder; it has
 * no behavior of its own.
 */
using System;
using Client;
using Foundation;
using AppKit;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectOnePasswordWebEntryView")]
	public class SelectOnePasswordWebEntryView : BaseView
	{
		public SelectOnePasswordWebEntryView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SelectOnePasswordWebEntryView (NSCoder coder) : base (coder)
		{
		}
	}
}
