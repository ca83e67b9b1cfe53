/*
 * Settings page for linking a Google Drive account. Initialize loads the saved username and
 * refresh token into observable properties. The validate action replaces the token with one from
 * GoogleDriveManager, and the Clear button empties both values. Each RefreshToken write recomputes
 * the status text from the current Email. OnBeforeOKClick writes both values back and saves them.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("GoogleDriveMyAccountSettingsViewController")]
    public class GoogleDriveMyAccountSettingsViewController : BaseViewController
    {
		[Export("email")]
		public string Email
		{
			get { return _email; }
			set 
			{ 
				// WillChangeValue and DidChangeValue wrap the write so bindings on the "email" key
				// pick up the new value.
				WillChangeValue("email");
				_email = value;
				DidChangeValue("email");
			}
		}

		[Export("refreshToken")]
		public string RefreshToken
		{
			get { return _refreshToken; }
			set 
			{ 
				WillChangeValue("refreshToken");
				_refreshToken = value;
				DidChangeValue("refreshToken");

				// Any non-empty token gives the validated message, formatted with the current
				// Email. A null or empty token gives the not-validated message.
				AccountStatus = !string.IsNullOrEmpty(_refreshToken) ?
                    string.Format(Properties.MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, Email) : Properties.MsgResources.TheAccountNotValidatedYet;
			}
		}

		[Export("accountStatus")]
		private string AccountStatus
		{
			get { return _accountStatus; }
			set 
			{ 
				WillChangeValue("accountStatus");
				_accountStatus = value;
				DidChangeValue("accountStatus");
			}
		}
		private string _accountStatus, _email, _refreshToken;

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		private readonly NSButton ButtonClear = new NSButton();
		/// <summary>
		/// Exposes the Clear button, which is built in code, as an extra dialog control. Each read
		/// returns a new array.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls { get { return new [] { ButtonClear }; } }

        public GoogleDriveMyAccountSettingsViewController (IntPtr handle) : base (handle)
        {
        }

		[Export("initWithCoder:")]
		public GoogleDriveMyAccountSettingsViewController(NSCoder coder) : base(coder)
		{
		}

        public GoogleDriveMyAccountSettingsViewController()
            : base("GoogleDriveMyAccountSettingsViewController", NSBundle.MainBundle)
        {
        }

        public new GoogleDriveMyAccountSettingsView View
        {
            get { return (GoogleDriveMyAccountSettingsView) base.View; }
        }

		[Action("butValidateWithGoogleDriveClick:")]
		private void butValidateWithGoogleDriveClick(NSObject sender)
		{
			// Only the token changes here, so the status message uses whichever Email is already
			// set.
			RefreshToken = GoogleDriveManager.ValidateGoogleDriveAccount();
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Runs after base.AwakeFromNib, once the hvHeaderView outlet is connected.
			hvHeaderView.Image = ImageResources.SessionGoogleDriveLarge;
			hvHeaderView.Title = UIResources.FrmGoogleDriveMyAccountSettings_WizardTitle;

			ButtonClear.Title = UIResources.butClear;
			ButtonClear.BezelStyle = NSBezelStyle.Rounded;
			ButtonClear.SetButtonType(NSButtonType.MomentaryPushIn);
			ButtonClear.Activated += (sender, e) =>
			{
				// Both fields are emptied, and the RefreshToken setter then switches the status to
				// the not-validated text.
				Email = string.Empty;
				RefreshToken = string.Empty;
			};
		}

		public override Boolean OnBeforeOKClick()
		{
			// If the base check fails, nothing is written or saved.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			Kernel.DataSourceService.UserSettings.GoogleDriveUsername = Email;
			Kernel.DataSourceService.UserSettings.GoogleDriveRefreshToken = RefreshToken;

			Kernel.DataSourceService.SaveUserSettings();

			return true;
		}

		protected override void Initialize()
        {
			// Email is loaded first because the RefreshToken setter formats the status message
			// with it.
			Email = Kernel.DataSourceService.UserSettings.GoogleDriveUsername;
			RefreshToken = Kernel.DataSourceService.UserSettings.GoogleDriveRefreshToken;
		}

		#region Disposable

		private void ReleaseDesignerOutlets()
		{
			// The outlet is nulled after disposal, so a second call does nothing.
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}

		#endregion
	}
}
