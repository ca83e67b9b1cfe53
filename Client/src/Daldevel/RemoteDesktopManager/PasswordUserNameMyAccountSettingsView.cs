/*
 * Backs the view of the password dialog with only a native-handle constructor and a coder
 * constructor, both forwarding to BaseView.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PasswordUserNameMyAccountSettingsView")]
	public class PasswordUserNameMyAccountSettingsView : BaseView
	{
		public PasswordUserNameMyAccountSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public PasswordUserNameMyAccountSettingsView (NSCoder coder) : base (coder)
		{
		}

	}
}
