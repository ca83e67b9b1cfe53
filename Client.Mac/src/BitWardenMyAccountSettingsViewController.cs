/*
 * Runs a settings dialog for a Bitwarden email and master password. AwakeFromNib loads both values
 * from user settings into key-value-observable properties and binds the password field to
 * MasterPassword. The Clear button is built in code and added to the dialog through
 * AdditionalDialogControls. OnBeforeOKClick validates and saves the values, and Release unhooks
 * the button handler.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Client.Controls;
using Core.Data;
using Core.Environments;
using Foundation;
using RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("BitWardenMyAccountSettingsViewController")]
	public class BitWardenMyAccountSettingsViewController : BaseViewController
	{
		#region Fields

		string _email;
		string _masterPassword;
		/// <summary>
		/// Built in code rather than loaded from the nib, so AwakeFromNib must configure it before
		/// the dialog shows it.
		/// </summary>
		readonly NSButton _clearButton = new NSButton ();

		#endregion
		#region Constructors

		public BitWardenMyAccountSettingsViewController (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public BitWardenMyAccountSettingsViewController (NSCoder coder) : base (coder)
		{
		}
		public BitWardenMyAccountSettingsViewController () : base ("BitWardenMyAccountSettingsView", NSBundle.MainBundle)
		{
		}
		#endregion

		#region Properties

		public override IEnumerable<NSControl> AdditionalDialogControls
			=> new [] { _clearButton };

		public new BitWardenMyAccountSettingsView View
			=> (BitWardenMyAccountSettingsView) base.View;

		[Export ("email")]
		string Email
		{
			get { return _email; }
			set
			{
				// The change notifications let bound controls pick up values set from code, such
				// as the Clear button's empty strings.
				WillChangeValue ("email");
				_email = value;
				DidChangeValue ("email");
			}
		}

		[Export ("masterPassword")]
		string MasterPassword
		{
			get { return _masterPassword; }
			set
			{
				WillChangeValue ("masterPassword");
				_masterPassword = value;
				DidChangeValue ("masterPassword");
			}
		}

		[Outlet]
		HeaderView HeaderView { get; set; }

		[Outlet]
		RDMPasswordView masterPasswordTxt { get; set; }

		#endregion

		#region Methods

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			HeaderView.Title = Properties.UIResources.gbBitwardenMyAccountSettings;
			HeaderView.Image = Managers.ImageResources.DashboardBitwardenLarge;

			_clearButton.Title = Properties.UIResources.butClear;
			_clearButton.BezelStyle = NSBezelStyle.Rounded;
			_clearButton.Bordered = true;
			_clearButton.Font = NSFont.SystemFontOfSize (NSFont.SystemFontSize);
			_clearButton.SetButtonType (NSButtonType.MomentaryPushIn);
			_clearButton.Activated += ClearButton_Activated;

			// Continuous updates push each keystroke into MasterPassword, so OK validation sees
			// the current text even while the field still has focus.
			masterPasswordTxt.TextField.Bind ("Value", this, "masterPassword", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			this.masterPasswordTxt.ShowToggleButton = true;
			this.masterPasswordTxt.ShowOptionButton = false;

			// The null fallbacks keep both properties non-null before validation reads them.
			this.Email = Kernel.DataSourceService.UserSettings.BitwardenUsername ?? string.Empty;
			this.MasterPassword = Kernel.DataSourceService.UserSettings.BitwardenPassword ?? string.Empty;
		}

		public override bool OnBeforeOKClick ()
		{
			if (!base.OnBeforeOKClick ())	return false;

			// Both fields empty is accepted and saves blanks. Only one filled is rejected: email
			// "a@b" with an empty password shows the password-required message, returns false and
			// saves nothing.
			if (!string.IsNullOrEmpty (this.Email) || !string.IsNullOrEmpty (this.MasterPassword))
			{
				if (string.IsNullOrEmpty (this.Email))
				{
					DialogHelper.ShowMessage(Properties.MsgResources.TheEmailIsRequired);
					return false;
				}

				if (string.IsNullOrEmpty (this.MasterPassword))
				{
					DialogHelper.ShowMessage(Properties.MsgResources.ThePasswordIsRequired);
					return false;
				}
			}

			Kernel.DataSourceService.UserSettings.BitwardenUsername = this.Email;
			Kernel.DataSourceService.UserSettings.BitwardenPassword = this.MasterPassword;
			Kernel.DataSourceService.SaveUserSettings ();

			return true;
		}

		public override bool Release ()
		{
			// Unhooking is skipped when the base refuses release, so the handler stays attached.
			if (!base.Release ())	return false;

			_clearButton.Activated -= ClearButton_Activated;

			return true;
		}

		void ClearButton_Activated (object sender, EventArgs e)
		{
			// This only clears the dialog's values; stored settings change only when OK saves
			// them.
			this.Email = string.Empty;
			this.MasterPassword = string.Empty;
		}

		void ReleaseDesignerOutlets ()
		{
			if (HeaderView != null)
			{
				HeaderView.Dispose ();
				HeaderView = null;
			}

			if (masterPasswordTxt != null)
			{
				masterPasswordTxt.Dispose ();
				masterPasswordTxt = null;
			}
		}
		#endregion
	}
}
