/*
 * Edits the current user's Secret Server user name, domain and password. Each value sits in a
 * private field behind an exported property whose change notifications keep its bound control in
 * step. The overrides copy the three values between these properties and DataSourceUserSettings,
 * and keep the save location separately in DataSourceManager.UserSettings. The form rows appear in
 * the order user name, domain, password.
 */
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client
{
	public class SecretServerMyAccountSettingViewController : BaseMyAccountSettingsViewController
	{
		private string secretServerDomain;
		private string secretServerPassword;
		private string secretServerUserName;

		public SecretServerMyAccountSettingViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SecretServerMyAccountSettingViewController(NSCoder coder) : base(coder)
		{
		}

		public SecretServerMyAccountSettingViewController(ConnectionEngine engine) : base(engine)
		{
		}

		protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.SecretServer;

		/// <summary>
		/// The exported key must match the "secretServerDomain" string used in Bind. The
		/// notifications refresh the field whenever code assigns the property.
		/// </summary>
		[Export("secretServerDomain")]
		private string SecretServerDomain
		{
			get => secretServerDomain;
			set
			{
				WillChangeValue("secretServerDomain");
				secretServerDomain = value;
				DidChangeValue("secretServerDomain");
			}
		}

		[Export("secretServerPassword")]
		private string SecretServerPassword
		{
			get => secretServerPassword;
			set
			{
				WillChangeValue("secretServerPassword");
				secretServerPassword = value;
				DidChangeValue("secretServerPassword");
			}
		}

		[Export("secretServerUserName")]
		private string SecretServerUserName
		{
			get => secretServerUserName;
			set
			{
				WillChangeValue("secretServerUserName");
				secretServerUserName = value;
				DidChangeValue("secretServerUserName");
			}
		}

		protected override void AddAccountSpecificRowsToBox(UIBox box)
		{
			// Continuous updates send each keystroke to the property at once instead of waiting
			// for editing to end.
			var bindingOptions = new BindingOptions {ContinuouslyUpdatesValue = true};
			
			var txtSecretServerUserNName = new UITextFieldCell(300.0f);
			txtSecretServerUserNName.NativeTextField.Bind("value", this, "secretServerUserName", bindingOptions);
			
			box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 150.0f), txtSecretServerUserNName);
			
			var txtSecretServerDomain = new UITextFieldCell(300.0f);
			txtSecretServerDomain.NativeTextField.Bind("value", this, "secretServerDomain", bindingOptions);
			
			box.CreateStandardRow(new UILabelCell(UIResources.lblDomain, 150.0f), txtSecretServerDomain);

			// The password is masked in a password view; its toggle can reveal it and the options
			// button is hidden.
			var txtSecretServerPassword = new UIPasswordViewCell(Engine, 300.0f);
			txtSecretServerPassword.NativePasswordView.TextField.Bind("value", this, "secretServerPassword", bindingOptions);
			txtSecretServerPassword.NativePasswordView.ShowToggleButton = true;
			txtSecretServerPassword.NativePasswordView.ShowOptionButton = false;
			
			box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 150.0f), txtSecretServerPassword);
		}

		/// <summary>
		/// Resets only the form; the stored values are cleared by ClearSettings.
		/// </summary>
		protected override void ClearFields()
		{
			SecretServerUserName = string.Empty;
			SecretServerDomain = string.Empty;
			SecretServerPassword = string.Empty;
		}

		protected override void ClearSettings(DataSourceUserSettings userSettings)
		{
			userSettings.SecretServerUsername = string.Empty;
			userSettings.SecretServerDomain = string.Empty;
			userSettings.SecretServerPassword = string.Empty ;
		}

		protected override void LoadSettings(DataSourceUserSettings userSettings)
		{
			// The settings property is spelled SecretServerUsername, while the local property is
			// SecretServerUserName; both hold the user name.
			SecretServerUserName = userSettings.SecretServerUsername;
			SecretServerDomain = userSettings.SecretServerDomain;
			SecretServerPassword = userSettings.SecretServerPassword;
		}

		protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
		{
			return DataSourceManager.UserSettings.SecretServerSaveLocation;
		}

		/// <summary>
		/// Writes all three properties back to the same settings members that LoadSettings reads.
		/// </summary>
		protected override void SaveSettings(DataSourceUserSettings userSettings)
		{
			userSettings.SecretServerUsername = SecretServerUserName;
			userSettings.SecretServerDomain = SecretServerDomain;
			userSettings.SecretServerPassword = SecretServerPassword;
		}

		protected override void SaveSettingsGeneral()
		{
			// Stores the inherited saveLocation in the property that LoadSettingsGeneral reads
			// back.
			DataSourceManager.UserSettings.SecretServerSaveLocation = saveLocation;
		}
	}
}
