/*
 * Registers a view with the Objective-C runtime that can be built from a native handle or a nib
 * coder, and has no outlets.
 */
using System;

using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AppleKeychainCredentialSettingsView")]
	public class AppleKeychainCredentialSettingsView : BaseView
	{
		public AppleKeychainCredentialSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AppleKeychainCredentialSettingsView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
