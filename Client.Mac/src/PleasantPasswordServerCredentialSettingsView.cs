/*
 * Declares a Cocoa view registered under its XIB name, with only the constructors the runtime uses
 * to build it, and its outlet disposal does nothing.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PleasantPasswordServerCredentialSettingsView")]
	public class PleasantPasswordServerCredentialSettingsView : Client.BaseView
	{
		public PleasantPasswordServerCredentialSettingsView (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public PleasantPasswordServerCredentialSettingsView (NSCoder coder) : base (coder)
		{
		}

		private void DisposeOutlets()
		{
		}
	}
}
