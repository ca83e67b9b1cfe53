/*
 * Lets the user edit the Bitwarden email and master password stored in the user settings.
 * AwakeFromNib loads the stored values into two key-value-observable properties, and the password
 * field is bound in code to one of them. The clear button, created in code and handed to the base
 * dialog, blanks both values. OnBeforeOKClick accepts them only when both are set or both are
 * empty, then writes them back and saves. Release unhooks the clear button's handler.
 */
using AppKit;
using Foundation;
using System;
using System.Collections.Generic;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	public partial class BitWardenMyAccountSettingsViewController : Client.BaseViewController
	{
		/// <summary>
		/// Built in code rather than in the nib, so its look and handler are set up in
		/// AwakeFromNib.
		/// </summary>
		private readonly NSButton clearButton = new NSButton();

		public BitWardenMyAccountSettingsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public BitWardenMyAccountSettingsViewController (NSCoder coder) : base (coder)
		{
		}
		
		public BitWardenMyAccountSettingsViewController () : base ("BitWardenMyAccountSettingsViewController", NSBundle.MainBundle)
		{
			
		}
		
		/// <summary>
		/// Each read returns a new array that holds only the clear button.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				return new NSControl[] { clearButton };
			}
		}

		public new BitWardenMyAccountSettingsView View
		{
			get { return (BitWardenMyAccountSettingsView)base.View; }
		}
		
		/// <summary>
		/// The Will/DidChangeValue pair around the assignment notifies key-value observers of
		/// "email", so assignments from code reach any control bound to that key.
		/// </summary>
		[Export("email")]
		private string EmailTxt
		{
			get
			{
				return _email;
			}
			set
			{
				WillChangeValue("email");
				_email = value;
				DidChangeValue("email");
			}
		}
		private string _email;

		/// <summary>
		/// Exported as "masterPassword", the key that the password text field binds to in
		/// AwakeFromNib.
		/// </summary>
		[Export("masterPassword")]
		private string MasterPasswordTxt
		{
			get
			{
				return _masterPassword;
			}
			set
			{
				WillChangeValue("masterPassword");
				_masterPassword = value;
				DidChangeValue("masterPassword");
			}
		}
		private string _masterPassword;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		    
			HeaderView.Title = UIResources.gbBitwardenMyAccountSettings;
			HeaderView.Image = Daldevel.RemoteDesktopManager.Managers.ImageResources.DashboardBitwardenLarge;

			clearButton.Title = UIResources.butClear;
			clearButton.BezelStyle = NSBezelStyle.Rounded;
			clearButton.Bordered = true;
			clearButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			clearButton.SetButtonType(NSButtonType.MomentaryPushIn);
			clearButton.Activated += ClearButton_OnActivated;

			// ContinuouslyUpdatesValue pushes each keystroke into MasterPasswordTxt instead of
			// waiting for editing to end, so OK validation reads the current text.
			masterPasswordTxt.TextField.Bind("value", this, "masterPassword", new NSObjectExtensions.BindingOptions()
			{
				ContinuouslyUpdatesValue = true,
			});
			masterPasswordTxt.ShowToggleButton = true;
			masterPasswordTxt.ShowOptionButton = false;

			// A null stored value becomes an empty string, so a value that was never set is
			// validated and saved the same way as a cleared one.
			EmailTxt = Kernel.DataSourceService.UserSettings.BitwardenUsername ?? string.Empty;
			MasterPasswordTxt = Kernel.DataSourceService.UserSettings.BitwardenPassword ?? string.Empty;
		}

		public override bool OnBeforeOKClick()
		{
			if(!base.OnBeforeOKClick()) return false;
			
			var atleastOneValueIsNotNull = !string.IsNullOrEmpty(EmailTxt) || !string.IsNullOrEmpty(MasterPasswordTxt);
            
			if (atleastOneValueIsNotNull)
			{
				if (string.IsNullOrEmpty(EmailTxt))
				{
					var response = UIManager.ShowErrorMessage(MsgResources.TheEmailIsRequired);
					return false;
				}
				if(string.IsNullOrEmpty(MasterPasswordTxt))
				{
					var response = UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
					return false;
				}
			}

			// Reached only when both values are filled or both are empty; empty strings are stored
			// as they are.
			Kernel.DataSourceService.UserSettings.BitwardenUsername = EmailTxt;
			Kernel.DataSourceService.UserSettings.BitwardenPassword = MasterPasswordTxt;

			Kernel.DataSourceService.SaveUserSettings();
			
			return true;
		}

		public override bool Release()
		{
			// The handler is unhooked only when the base release succeeds.
			if (!base.Release()) return false;
			
			clearButton.Activated -= ClearButton_OnActivated;
			
			return true;
		}

		/// <summary>
		/// Assigns through the properties so the bound password field is blanked too; nothing is
		/// stored until OK succeeds.
		/// </summary>
		private void ClearButton_OnActivated(object sender, EventArgs e)
		{
			EmailTxt = string.Empty;
			MasterPasswordTxt = string.Empty;
		}
	}
}
