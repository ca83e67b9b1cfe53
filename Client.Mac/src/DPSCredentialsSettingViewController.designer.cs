// WARNING
//
// This file has been generated automatically by Xamarin Studio from the outlets and
// actions declared in your storyboard file.
// Manual changes to this file will not be maintained.
//
using Foundation;
using System;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	partial class DPSCredentialsSettingViewController
	{
		[Outlet]
		AppKit.NSButton chk365Authentification { get; set; }

		[Outlet]
		AppKit.NSButton chkAlwaysAskPassword { get; set; }

		[Outlet]
		AppKit.NSButton chkMyAccountSetting { get; set; }

		[Outlet]
		AppKit.NSButton chkWindowsAuthentification { get; set; }

		[Outlet]
		Client.Controls.PasswordQualityView pqvPassword { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

		[Action ("butBrowseCredentials_Click:")]
		partial void butBrowseCredentials_Click (NSObject sender);

		[Action ("butBrowseVault_Click:")]
		partial void butBrowseVault_Click (NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}

			if (chkMyAccountSetting != null) {
				chkMyAccountSetting.Dispose ();
				chkMyAccountSetting = null;
			}

			if (chk365Authentification != null) {
				chk365Authentification.Dispose ();
				chk365Authentification = null;
			}

			if (chkWindowsAuthentification != null) {
				chkWindowsAuthentification.Dispose ();
				chkWindowsAuthentification = null;
			}

			if (chkAlwaysAskPassword != null) {
				chkAlwaysAskPassword.Dispose ();
				chkAlwaysAskPassword = null;
			}

			if (pqvPassword != null) {
				pqvPassword.Dispose ();
				pqvPassword = null;
			}
		}
	}
}
