/*
 * Edits the PassPortal account settings: the view has an email field and a master-password field,
 * each bound with continuous updates to a property that raises key-value notifications.
 * LoadSettings and SaveSettings map Email to PassPortalUsername and Password to
 * PassPortalPassword, and the save location is kept in the shared DataSourceManager.UserSettings.
 */
using AppKit;
using Colors = Daldevel.MacOS.Colors;
using Constants = Daldevel.MacOS.Constants;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Core.File;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Models;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using Utils;

namespace Client
{
	public class PassPortalMyAccountSettingsViewController : BaseMyAccountSettingsViewController
	{
		string email;
		string password;

		#region Constructor
		public PassPortalMyAccountSettingsViewController(NativeHandle handle) : base(handle)
		{
			
		}

		[Export("initWithCoder:")]
		public PassPortalMyAccountSettingsViewController(NSCoder coder) : base(coder)
		{
			
		}

		public PassPortalMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
		{

		}
		#endregion

		protected override MyAccountSettingsType MyAccountSettingsType { get => MyAccountSettingsType.PassPortal; }

		#region Properties
		/// <summary>
		/// Bound to the email text field. The setter notifies observers so the field refreshes when
		/// the value is set in code.
		/// </summary>
		[Export("email")]
		string Email
		{
			get
			{
				return email;
			}
			set
			{
				WillChangeValue("email");
				email = value;
				DidChangeValue("email");
			}
		}

		[Export("password")]
		string Password
		{
			get
			{
				return password;
			}
			set
			{
				WillChangeValue("password");
				password = value;
				DidChangeValue("password");
			}
		}
		#endregion

		protected override void AddAccountSpecificRowsToBox(UIBox box)
		{
			// Continuous updates send each keystroke to the bound property.
			BindingOptions bindingOptions = new BindingOptions() { ContinuouslyUpdatesValue = true };

			#region Email
			UITextFieldCell emailCell = new UITextFieldCell(300);
			// The key paths "self.email" and "email" name the same property, because self resolves
			// to this controller.
			emailCell.NativeTextField.Bind("value", this, "self.email", bindingOptions);
			box.CreateStandardRow(new UIGrid.UICell[] {
				new UIGrid.UILabelCell(UIResources.lblEmail, 150, true),
				emailCell
			});
			#endregion

			#region Password
			// This password view keeps its default button settings, unlike the other account
			// views, which change them explicitly.
			UIPasswordViewCell passwordCell = new UIPasswordViewCell(Engine, 300);
			passwordCell.NativePasswordView.TextField.Bind("value", this, "password", bindingOptions);
			box.CreateStandardRow(new UIGrid.UICell[] {
				new UIGrid.UILabelCell(UIResources.lblMasterPassword, 150, true),
				passwordCell
			});
			#endregion
		}

		protected override void ClearFields()
		{
			Email = string.Empty;
			Password = string.Empty;
		}

		protected override void ClearSettings(DataSourceUserSettings userSettings)
		{
			userSettings.PassPortalUsername = string.Empty;
			userSettings.PassPortalPassword = string.Empty;
		}

		/// <summary>
		/// The email is stored in the PassPortal username setting, so the two names refer to the
		/// same value.
		/// </summary>
		protected override void LoadSettings(DataSourceUserSettings userSettings)
		{
			Email = userSettings.PassPortalUsername;
			Password = userSettings.PassPortalPassword;
		}

		/// <summary>
		/// The save location is read from and written to the shared user settings, not the object
		/// passed to LoadSettings and SaveSettings.
		/// </summary>
		protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
		{
			return DataSourceManager.UserSettings.PassPortalSaveLocation;
		}

		protected override void SaveSettings(DataSourceUserSettings userSettings)
		{
			userSettings.PassPortalUsername = Email;
			userSettings.PassPortalPassword = Password;
		}

		protected override void SaveSettingsGeneral()
		{
			DataSourceManager.UserSettings.PassPortalSaveLocation = saveLocation;
		}
	}
}
