/*
 * Edits the Azure Key Vault settings stored in a connection's credentials: vault URL, tenant,
 * client ID and secret, username, secret name and two flags. LoadSettings fills the controls from
 * the connection once, at construction. SaveInConnection validates the form, clears the fields
 * that the flags make irrelevant, then writes everything back. OnBrowseSecret takes the client
 * credentials either from the form or from the user's account settings, then opens a picker that
 * fills the secret name. The two toggle handlers enable or disable every widget in one size group,
 * according to their check box.
 */
using System;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Views.Connections.CredentialSettings
{
	[EditorForTypeDescriptor(typeof(AzureKeyVaultCredentialResolverConnectionTypeDescriptor))]
	public class AzureKeyVaultCredentialSettingsView : BaseConnectionSettingsView
	{
		[Builder.Object]
		private readonly Gtk.CheckButton chkUseAccountSettings;
		[Builder.Object]
		private readonly Gtk.Entry txtUrl;
		[Builder.Object]
		private readonly Gtk.Entry txtTenantId;
		[Builder.Object]
		private readonly Gtk.Entry txtClientId;
		[Builder.Object]
		private readonly Gtk.Entry txtUsername;
		[Builder.Object]
		private readonly Gtk.Entry txtSecret;
		[Builder.Object]
		private readonly Gtk.CheckButton chkPromptList;
		[Builder.Object]
		private readonly Gtk.SizeGroup sgAccountSettings;
		[Builder.Object]
		private readonly Gtk.SizeGroup sgSecret;
		/// <summary>
		/// Wraps the raw secret widget and pairs it with the butVisibility button taken from the
		/// builder.
		/// </summary>
		private readonly PasswordEntry txtClientSecret;

		public AzureKeyVaultCredentialSettingsView(ConnectionEngine engine, Connection connection, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, GetGladeFilePath())
		{
			var butVisibility = new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butVisibility"));
			this.txtClientSecret = new PasswordEntry(this.Builder.GetRawOwnedObject("txtClientSecret"), this.Builder.GetObject("butVisibility") as Gtk.Button) { TouchConnection = this.Connection };
			LoadSettings();
		}

		public override bool SaveInConnection(Connection connectionToSave)
		{
			// Client ID and client secret are required only when account settings are not used,
			// and the secret name only when the list prompt is off. The checks run in order, and
			// the first one that fails shows its message and makes the method return false.
			if (!chkUseAccountSettings.Active && string.IsNullOrEmpty(txtClientId.Text))
			{
				UIManager.ShowErrorMessage(MsgResources.TheClientIdIsRequired);
				return false;
			}
			if (!chkUseAccountSettings.Active && string.IsNullOrEmpty(txtClientSecret.Password))
			{
				UIManager.ShowErrorMessage(MsgResources.TheClientSecretIsRequired);
				return false;
			}
			if (!chkPromptList.Active && String.IsNullOrWhiteSpace(txtSecret.Text))
			{
				UIManager.ShowErrorMessage(MsgResources.TheSecretIsRequired);
				return false;
			}
			// Clearing runs after validation and before the values are copied. A list-prompt
			// connection therefore stores an empty secret name, and an account-settings connection
			// stores an empty client ID and secret. These clears also change what the form shows.
			if(chkPromptList.Active)
			{
				txtSecret.Text = String.Empty;
			}
			if(chkUseAccountSettings.Active)
			{
				this.txtClientId.Text = String.Empty;
				this.txtClientSecret.Password = String.Empty;
			}

			connectionToSave.Credentials.AzureKeyVaultUseMyAccountSettings = chkUseAccountSettings.Active;
			connectionToSave.Credentials.AzureKeyVaultURL = txtUrl.Text;
			connectionToSave.Credentials.AzureKeyVaultTenantID = txtTenantId.Text;
			connectionToSave.Credentials.AzureKeyVaultClientID = txtClientId.Text;
			connectionToSave.Credentials.AzureKeyVaultClientSecret = txtClientSecret.Password;
			connectionToSave.Credentials.AzureKeyVaultUsername = txtUsername.Text;
			connectionToSave.Credentials.AzureKeyVaultSecretName = txtSecret.Text;
			connectionToSave.Credentials.AzureKeyVaultAlwaysPromptWithList = chkPromptList.Active;

			return true;
		}

		private void LoadSettings()
		{
			chkUseAccountSettings.Active = Connection.Credentials.AzureKeyVaultUseMyAccountSettings;
			txtUrl.Text = Connection.Credentials.AzureKeyVaultURL;
			txtTenantId.Text = Connection.Credentials.AzureKeyVaultTenantID;
			txtClientId.Text = Connection.Credentials.AzureKeyVaultClientID;
			txtClientSecret.Password = Connection.Credentials.AzureKeyVaultClientSecret;
			txtUsername.Text = Connection.Credentials.AzureKeyVaultUsername;
			txtSecret.Text = Connection.Credentials.AzureKeyVaultSecretName;
			chkPromptList.Active = Connection.Credentials.AzureKeyVaultAlwaysPromptWithList;
		}


		private void OnBrowseSecret(object sender, EventArgs args)
		{
			string url = txtUrl.Text;
			string tenantId = txtTenantId.Text;
			string clientId = txtClientId.Text;
			string clientSecret = txtClientSecret.Password;

			// With account settings on, the form's client ID and secret are replaced. If either
			// stored value is empty, the My Account dialog opens, and a false result ends browsing
			// with no message.
			if (chkUseAccountSettings.Active)
			{
				if (string.IsNullOrEmpty(DataSourceService.UserSettings.AzureKeyVaultClientID) || string.IsNullOrEmpty(DataSourceService.UserSettings.AzureKeyVaultClientSecret))
				{
					if (!UIManager.ShowMyAccountSettings(MyAccountSettingsType.AzureKeyVault, Engine))
					{
						return;
					}
				}

				// The client ID and secret are read from DataSourceManager.UserSettings, after any
				// dialog shown above has closed.
				clientId = DataSourceManager.UserSettings.AzureKeyVaultClientID;
				clientSecret = DataSourceManager.UserSettings.AzureKeyVaultClientSecret;
			}

			// URL, client ID and secret are checked in that order, on the values after any
			// replacement. The tenant ID is passed on unchecked, even when it is empty.
			if (string.IsNullOrEmpty(url))
			{
				UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
				return;
			}

			if (string.IsNullOrEmpty(clientId))
			{
				UIManager.ShowErrorMessage(MsgResources.TheClientIdIsRequired);
				return;
			}

			if (string.IsNullOrEmpty(clientSecret))
			{
				UIManager.ShowErrorMessage(MsgResources.TheClientSecretIsRequired);
				return;
			}

			var result = UIService.ShowSelectAzureKeyVaultEntry(url, tenantId, clientId, clientSecret);

			// A cancel, or a result with no selected item, leaves the secret name as it was.
			if(result.Canceled || result.SelectedItem == null)
			{
				return;
			}

			txtSecret.Text = result.SelectedItem.Name;

		}

		private void OnUseAccountSettings(object sender, EventArgs args)
		{
			// Each widget in the account-settings size group is disabled while the check box is on
			// and enabled when it is off.
			sgAccountSettings.Widgets.ForEach((Widget widget) =>
			{
				widget.Sensitive = !chkUseAccountSettings.Active;
			});
		}

		private void OnPromptWithListToggle(object sender, EventArgs args)
		{
			// Same rule for the secret size group: its widgets are disabled while the list prompt
			// is on.
			sgSecret.Widgets.ForEach((Widget widget) =>
			{
				widget.Sensitive = !chkPromptList.Active;
			});
		}
	}
}
