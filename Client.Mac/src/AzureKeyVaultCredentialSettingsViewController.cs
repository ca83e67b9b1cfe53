/*
 * Edits an Azure Key Vault credential entry held in ConnectionModel.Credentials. AwakeFromNib
 * binds the client secret field to that model. The browse action finds the client ID and secret,
 * either in the user's own account settings or in the entry, and lets the user pick a secret whose
 * name is stored on the entry. OnBeforeOKClick runs the base checks, then checks the fields and
 * blanks the ones that the chosen mode does not keep before the dialog accepts.
 */
namespace Daldevel.RemoteDesktopManager {
	using AppKit;
	using Client;
	using Core;
	
	using Foundation;
	
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Properties;
	using Microsoft.Azure.KeyVault.Models;

	public partial class AzureKeyVaultCredentialSettingsViewController : BaseSettingsViewController
	{
		partial void butBrowse_Click(NSObject sender)
		{
			var url = ConnectionModel.Credentials.AzureKeyVaultURL;
			var clientID = string.Empty;
			var clientSecret = string.Empty;

			// In account settings mode, an empty stored ID or secret opens the account settings
			// dialog first, and a false result from it stops browsing. The ID and secret are then
			// read again from the user settings, so values just saved in that dialog are used.
			if (ConnectionModel.Credentials.AzureKeyVaultUseMyAccountSettings)
			{
				if (string.IsNullOrEmpty(Kernel.DataSourceService.UserSettings.AzureKeyVaultClientID) || string.IsNullOrEmpty(Kernel.DataSourceService.UserSettings.AzureKeyVaultClientSecret))
				{
					if (!Kernel.UIService.ShowAzureKeyVaultMyAccountSettings())
						return;
				}

				clientID = Kernel.DataSourceService.UserSettings.AzureKeyVaultClientID;
				clientSecret = Kernel.DataSourceService.UserSettings.AzureKeyVaultClientSecret;
			}
			else
			{
				clientID = ConnectionModel.Credentials.AzureKeyVaultClientID;
				clientSecret = ConnectionModel.Credentials.AzureKeyVaultClientSecret;
			}
			
			// The tenant ID always comes from the entry, even in account settings mode.
			var result = Kernel.UIService.ShowSelectAzureKeyVaultEntry(url, ConnectionModel.Credentials.AzureKeyVaultTenantID, clientID, clientSecret);

			// Cancelling or picking nothing leaves the stored secret name as it was.
			if (result.Canceled || result.SelectedItem == null)
				return;

			var secret = result.SelectedItem;
			ConnectionModel.Credentials.AzureKeyVaultSecretName = secret.Name;
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// ContinuouslyUpdatesValue pushes each keystroke into the model, not only the value
			// present when editing ends.
			pvClientSecret.TextField.Bind("value", ConnectionModel.Credentials, nameof(Client.Scaffolds.CredentialsConnectionModel.AzureKeyVaultClientSecret), new NSObjectExtensions.BindingOptions(){ ContinuouslyUpdatesValue = true });

			// The second binding ties the field's enabled state to the negated "use my account
			// settings" flag, so the entry's own client secret is editable only while that flag is off.
			pvClientSecret.TextField.Bind("enabled", ConnectionModel.Credentials, nameof(Client.Scaffolds.CredentialsConnectionModel.AzureKeyVaultUseMyAccountSettings), new NSObjectExtensions.BindingOptions(){ ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

			pvClientSecret.ShowToggleButton = true;
			pvClientSecret.ShowOptionButton = false;
		}

		public override bool OnBeforeOKClick()
		{
			// If the base checks fail, this method shows no message of its own and stops.
			if (!base.OnBeforeOKClick())
				return false;

			// URL, client ID and client secret are required only when the entry uses its own
			// settings; in account settings mode, empty values pass these checks.
			if (string.IsNullOrEmpty(ConnectionModel.Credentials.AzureKeyVaultURL))
			{
				if (!ConnectionModel.Credentials.AzureKeyVaultUseMyAccountSettings)
				{
					MessageBox.Show(MsgResources.TheUrlIsRequired, null, null);
					return false;
				}
			}
			
			if (string.IsNullOrEmpty(ConnectionModel.Credentials.AzureKeyVaultClientID))
			{
				if (!ConnectionModel.Credentials.AzureKeyVaultUseMyAccountSettings)
				{
					MessageBox.Show(MsgResources.TheClientIdIsRequired, null, null);
					return false;
				}
			}

			if (string.IsNullOrEmpty(ConnectionModel.Credentials.AzureKeyVaultClientSecret))
			{
				if (!ConnectionModel.Credentials.AzureKeyVaultUseMyAccountSettings)
				{
					MessageBox.Show(MsgResources.TheClientSecretIsRequired, null, null);
					return false;
				}
			}

			// A whitespace-only secret name counts as missing, but a missing name is allowed when
			// the list prompt option is on.
			if (string.IsNullOrWhiteSpace(ConnectionModel.Credentials.AzureKeyVaultSecretName))
			{
				if (!ConnectionModel.Credentials.AzureKeyVaultAlwaysPromptWithList)
				{
					MessageBox.Show(MsgResources.TheSecretIsRequired, null, null);
					return false;
				}
			}

			// In prompt mode no fixed secret name is kept, so a name picked by browsing is cleared
			// on OK.
			if (ConnectionModel.Credentials.AzureKeyVaultAlwaysPromptWithList)
			{
				ConnectionModel.Credentials.AzureKeyVaultSecretName = string.Empty;
			}

			// In account settings mode the entry's own ID, secret and URL are blanked, so the
			// entry keeps none of them.
			if (ConnectionModel.Credentials.AzureKeyVaultUseMyAccountSettings)
			{
				ConnectionModel.Credentials.AzureKeyVaultClientID = string.Empty;
				ConnectionModel.Credentials.AzureKeyVaultClientSecret = string.Empty;
				ConnectionModel.Credentials.AzureKeyVaultURL = string.Empty;
			}

			return true;
		}
	}
}
