/*
 * Registered Objective-C view class that a nib can create from a native handle or a coder; it adds
 * no behavior of its own.
 */
using Client;
using Client.Controls;
using System;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("FilterUserInterfacePreferencesView")]
	public class FilterUserInterfacePreferencesView : BaseView
	{
		public FilterUserInterfacePreferencesView(IntPtr handle) : base(handle)
		{
			
		}

		[Export("initWithCoder:")]
		public FilterUserInterfacePreferencesView(NSCoder coder) : base(coder)
		{
		}
	}
}
