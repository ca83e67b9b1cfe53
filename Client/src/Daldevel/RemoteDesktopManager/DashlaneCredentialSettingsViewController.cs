/*
 * Edits the Dashlane credential settings of a connection in a macOS settings panel. When the nib
 * loads, the password and UKI fields are bound to the connection model, so edits flow into the
 * credentials as the user types. The browse action picks credentials from the user's own account
 * settings or from the entry, opens the vault, and writes the chosen account back into the model.
 * The generate action fills the UKI from the entered username and password. On OK, the mandatory
 * fields are checked, and values that the chosen mode makes unused are cleared before saving.
 */
using System;
using System.Windows.Forms;

using Client;
using Client.Controls;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DotNetFramework;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Shared.Embedded;

using Foundation;
using AppKit;
using PasswordManagerAccess;
using PasswordManagerAccess.Dashlane;



namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(DashlaneCredentialResolverConnectionTypeDescriptor))]
	[Register("DashlaneCredentialSettingsViewController")]
	public class DashlaneCredentialSettingsViewController : BaseSettingsViewController
	{
		#region Constructors

		public DashlaneCredentialSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DashlaneCredentialSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public DashlaneCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "DashlaneCredentialSettingsViewController", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Properties
		new public DashlaneCredentialSettingsView View => (DashlaneCredentialSettingsView)base.View;

		[Outlet]
		RDMPasswordView pvPassword { get; set; }

		[Outlet]
		RDMPasswordView pvUKI { get; set; }
		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			// Both fields are bound the same way: the text continuously updates the credential
			// key, and the field is hidden while the server password policy is not in use, because
			// the negate transformer inverts the flag.
			this.pvPassword.ShowOptionButton = true;
			this.pvPassword.ShowToggleButton = true;
			this.pvPassword.TextField.Bind("value", this.ConnectionModel.Credentials, "dashlanePassword", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			this.pvPassword.Bind("enabled", this, "DaldevelServerPasswordPolicyList");
			this.pvPassword.Bind("SelectItem", this, "DaldevelServerPasswordPolicyName");
			this.pvPassword.Bind("hidden", this.ConnectionModel.Credentials, "UseDaldevelServerPasswordPolicy", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			this.pvPassword.Bind("address", this.ConnectionModel, "address");

			this.pvUKI.ShowOptionButton = true;
			this.pvUKI.ShowToggleButton = true;
			this.pvUKI.TextField.Bind("value", this.ConnectionModel.Credentials, "DashlaneUKI", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			this.pvUKI.Bind("enabled", this, "DaldevelServerPasswordPolicyList");
			this.pvUKI.Bind("SelectItem", this, "DaldevelServerPasswordPolicyName");
			this.pvUKI.Bind("hidden", this.ConnectionModel.Credentials, "UseDaldevelServerPasswordPolicy", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			this.pvUKI.Bind("address", this.ConnectionModel, "address");
		}

		/// <summary>
		/// Returns false to keep the dialog open. Validation only applies when the credential type
		/// is Dashlane.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (this.ConnectionModel.Connection.Credentials.CredentialType != CredentialResolverConnectionType.Dashlane)
			{
				return true;
			}

			// Validate that Dashlane mandatory fields are filled
			if (!this.ConnectionModel.Credentials.DashlaneUseMyAccountSettings)
			{
				if (this.ConnectionEditMode != ConnectionEditMode.Local_Shared)
				{
					if (String.IsNullOrEmpty(this.ConnectionModel.Credentials.DashlaneUsername))
					{
						Kernel.UIService.ShowValidationMessage(MsgResources.RequiredDashlaneUsername);
						return false;
					}
				}
			}

			// The entry name is required unless the user is prompted with the list each time,
			// because without the list the name is what identifies the entry.
			if (this.ConnectionEditMode != ConnectionEditMode.Local_Shared)
			{
				if (!this.ConnectionModel.Credentials.DashlaneAlwaysPromptWithList)
				{
					if (String.IsNullOrEmpty(this.ConnectionModel.Credentials.DashlaneAccountName))
					{
						Kernel.UIService.ShowValidationMessage(MsgResources.RequiredDashlaneEntryName);
						return false;
					}
				}
			}

			// When a list prompt is used, any previously stored account name and ID are discarded
			// so that no fixed entry remains.
			if (this.ConnectionModel.Connection.Credentials.DashlaneAlwaysPromptWithList)
			{
				this.ConnectionModel.Connection.Credentials.DashlaneAccountName = String.Empty;
				this.ConnectionModel.Connection.Credentials.DashlaneAccountID = String.Empty;
			}

			// With "my account settings", the entry's own login, password and UKI are cleared, so
			// only the user's settings supply them.
			if (this.ConnectionModel.Credentials.DashlaneUseMyAccountSettings)
			{
				this.ConnectionModel.Credentials.DashlaneUsername = string.Empty;
				this.ConnectionModel.Credentials.DashlanePassword = string.Empty;
				this.ConnectionModel.Credentials.DashlaneUKI = string.Empty;
			}

			return true;
		}

		[Action("butBrowseDashlaneAccountsClick:")]
		void butBrowseDashlaneAccountsClick(NSObject sender)
		{
			string username;
			string password;
			string UKI = string.Empty;


			if (this.ConnectionModel.Credentials.DashlaneUseMyAccountSettings)
			{
				if (String.IsNullOrEmpty(DataSourceManager.UserSettings.DashlaneUsername) || String.IsNullOrEmpty(DataSourceManager.UserSettings.DashlanePassword) || String.IsNullOrEmpty(DataSourceManager.UserSettings.DashlaneUki))
				{
					if (!Kernel.UIService.ShowDashlaneMyAccountSettings())
					{
						return;
					}
				}
				username = DataSourceManager.UserSettings.DashlaneUsername;
				password = DataSourceManager.UserSettings.DashlanePassword;
				UKI = DataSourceManager.UserSettings.DashlaneUki;
			}
			else
			{
				username = this.ConnectionModel.Credentials.DashlaneUsername;
				password = this.ConnectionModel.Credentials.DashlanePassword;
				UKI = this.ConnectionModel.Credentials.DashlaneUKI;
			}

			try
			{
				// With no stored UKI, a device ID is derived from the username and password before
				// the vault is opened.
				if (string.IsNullOrEmpty(UKI))
				{
					UKI = DashlaneHelper.GetDeviceID(username, password);
				}
				var vault = PasswordManagerAccess.Dashlane.Vault.Open(username, password, UKI, new Daldevel.RemoteDesktopManager.Business.DashlaneUI());
				var browsedAccount = DashlaneHelper.BrowseVault(vault);
				// A null result means the user picked nothing, so the stored account stays
				// unchanged.
				if (browsedAccount == null)
				{
					return;
				}
				this.ConnectionModel.Credentials.DashlaneAccountID = browsedAccount.Id;
				this.ConnectionModel.Credentials.DashlaneAccountName = browsedAccount.Name;
				// The UKI used is saved on the entry, including one that was just derived.
				this.ConnectionModel.Credentials.DashlaneUKI = UKI;
			}
			catch (Exception ex)
			{
				var dialogResult = UIManager.ShowErrorMessage(MsgResources.AnUnknownErrorOccuredPleaseCheckTheApplicationLogsForMoreInformation);
				LogManager.LogError(ex.Message);
			}
		}

		[Action("GenerateDeviceID_Click:")]
		void GenerateDeviceID_Click(NSObject sender)
		{
			string username = this.ConnectionModel.Credentials.DashlaneUsername;
			string password = this.ConnectionModel.Credentials.DashlanePassword;

			this.ConnectionModel.Credentials.DashlaneUKI = DashlaneHelper.GetDeviceID(username, password);
		}

		/// <summary>
		/// Disposes each outlet that is still set and nulls it, so a repeated call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (pvUKI != null)
			{
				pvUKI.Dispose();
				pvUKI = null;
			}
		}
		#endregion
	}
}
