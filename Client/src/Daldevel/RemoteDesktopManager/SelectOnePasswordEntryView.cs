/*
 * Registered Cocoa view that the entry-selection nib instantiates; its two constructors pass the
 * native handle or archive straight to the base view without further setup.
 */
using System;

using Foundation;
using AppKit;
using PassMan.Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectOnePasswordEntryView")]
	public class SelectOnePasswordEntryView : BaseView
	{
		public SelectOnePasswordEntryView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SelectOnePasswordEntryView (NSCoder coder) : base (coder)
		{
		}
	}
}
