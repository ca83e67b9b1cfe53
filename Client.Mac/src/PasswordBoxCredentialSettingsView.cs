/*
 * Native view for the password box credential settings panel, registered with the Objective-C
 * runtime so the nib can create it. It holds no outlets, so its outlet release method has nothing
 * to dispose.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PasswordBoxCredentialSettingsView")]
	public class PasswordBoxCredentialSettingsView : BaseView
	{
		public PasswordBoxCredentialSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public PasswordBoxCredentialSettingsView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
