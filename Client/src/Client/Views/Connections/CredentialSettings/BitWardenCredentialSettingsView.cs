/*
 * Edits the Bitwarden credential settings of a connection. The constructor wraps the secret and
 * master password entries, ties widgets to the host combo and check boxes through WidgetGroup
 * instances, then calls LoadSettings to copy the stored credentials into the form.
 * SaveInConnection runs CanSave first and only then writes host mode, custom URL, API key fields,
 * master password and the chosen entry back into the connection. OnBrowseCredentials gathers
 * client id, secret and master password either from the user's account settings or from the form,
 * initializes BitwardenManager with them and lets the user pick an entry, whose name goes into the
 * form and whose id goes straight onto the edited connection.
 */
using System;
using Client.Services;
using Client.Views.Connections.CredentialSettings;
using Client.Views.Controls;
using Client.Views.Dialogs;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Pages;
using Daldevel.RemoteDesktopManager.Presentation.Models;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using GLib;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business.SecretServers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Action = System.Action;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Presentation;

namespace Client.Views.Connections.CredentialSettings
{
	[EditorForTypeDescriptor(typeof(BitwardenCredentialResolverConnectionTypeDescriptor))]
	public class BitWardenCredentialSettingsView : BaseConnectionSettingsView
	{
		private readonly Connection connection;

#pragma warning disable CS0649
		[Builder.Object] private readonly ComboBox cbHost;
		[Builder.Object] private readonly ListStore storeHost;
		[Builder.Object] private readonly Entry txtUrl;
		[Builder.Object] private readonly CheckButton chkUseMyAccountSettings;
		[Builder.Object] private readonly Label lblClientId;
		[Builder.Object] private readonly Entry txtClientId;
		[Builder.Object] private readonly Label lblClientSecret;
		[Builder.Object] private readonly Label lblUrl;
		[Builder.Object] private readonly Label lblMasterPassword;
		[Builder.Object] private readonly Button butSecretVisibility;
		[Builder.Object] private readonly Button butPasswordVisibility;
		[Builder.Object] private readonly CheckButton chkAskPassword;
		[Builder.Object] private readonly Entry txtCredentials;
		[Builder.Object] private readonly Button butBrowseCredentials;
		[Builder.Object] private readonly CheckButton chkPromptWithList;
		[Builder.Object] private readonly Grid mainGrid;
		[Builder.Object] private readonly PasswordStrength txtPasswordStrength;
#pragma warning restore CS0649

		private readonly PasswordEntry txtClientSecret;
		private readonly PasswordEntry txtMasterPassword;

		private string selectedAccountId;
		
		public BitWardenCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
		{
			this.connection = connection;

			WidgetUtils.EnableAutoRowSensitivity(mainGrid);

			// The master password entry wraps the raw builder object together with a visibility
			// button built on butPasswordVisibility's handle, and TouchConnection links it to the
			// edited connection.
			txtMasterPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtMasterPassword"), new PasswordVisibilityButton(butPasswordVisibility.OwnedHandle))
			{
				TouchConnection = Connection
			};

			// The strength meter is given the entry here, so this line has to come after
			// txtMasterPassword is created.
			txtPasswordStrength.PasswordEntry = txtMasterPassword;

			txtClientSecret = new PasswordEntry(Builder.GetRawOwnedObject("txtClientSecret"), new PasswordVisibilityButton(butSecretVisibility.OwnedHandle))
			{
				TouchConnection = Connection
			};

			// Toggle URL field visibility based on ComboBox value
			var _ = new WidgetGroup(txtUrl, lblUrl)
			{
				ChangeVisibilityOnToggle = true,
				ChangeSensitivityOnToggle = false,
				Condition = () => cbHost.GetSelectedValue<BitwardenHostMode>()! == BitwardenHostMode.Custom,
				MainToggleWidget = cbHost
			};

			// Ties the API key fields and the prompt check box to chkUseMyAccountSettings with
			// InverseValue set, so they follow the opposite of that check box's state.
			var _2 = new WidgetGroup(txtClientId, chkAskPassword, txtMasterPassword, txtClientSecret)
			{
				InverseValue = true,
				MainToggleWidget = chkUseMyAccountSettings
			};

			var _3 = new WidgetGroup(txtCredentials)
			{
				InverseValue = true,
				MainToggleWidget = chkPromptWithList
			};

			// When the data source disables shared passwords, no group is tied to chkAskPassword
			// and the master password entry is simply made insensitive.
			if (!ConnectionManager.DataSourceSettings.DisableSharedPassword)
			{
				var _1 = new WidgetGroup(txtMasterPassword)
				{
					InverseValue = true,
					MainToggleWidget = chkAskPassword
				};
			}
			else
			{
				txtMasterPassword.Sensitive = false;
			}

			// The same policy flag is checked again in LoadSettings, SaveInConnection and
			// OnBrowseCredentials, so a hidden check box never counts as active.
			chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;

			// Must run last: it sets Password on txtClientSecret and txtMasterPassword, which are
			// null until the lines above create them.
			LoadSettings();
		}

		/// <summary>
		/// Returns false without writing anything to the connection when CanSave rejects the form.
		/// </summary>
		public override bool SaveInConnection(Connection connectionToSave)
		{
			if (!CanSave())
				return false;

			connectionToSave.Credentials.BitwardenHostMode = cbHost.GetSelectedValue<BitwardenHostMode>();
			// The URL is kept only for the Custom mode, so switching from Custom to another mode
			// clears the stored URL on the next save.
			connectionToSave.Credentials.BitwardenCustomUrl = connectionToSave.Credentials.BitwardenHostMode == BitwardenHostMode.Custom ? txtUrl.Text : string.Empty;

			connectionToSave.Credentials.BitwardenUseMyAccountSettings = chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;

			// With account settings in use, the form fields are cleared first, so the lines below
			// store an empty client id, secret and password and a false prompt flag.
			if (connectionToSave.Credentials.BitwardenUseMyAccountSettings)
			{
				txtClientId.Text = string.Empty;
				txtClientSecret.Password = string.Empty;
				txtMasterPassword.Password = string.Empty;
				chkAskPassword.Active = false;
			}

			connectionToSave.Credentials.BitwardenClientID = txtClientId.Text;
			connectionToSave.Credentials.BitwardenClientSecret = txtClientSecret.Password;
			connectionToSave.Credentials.BitwardenAlwaysPromptForPassword = chkAskPassword.Active;
			// The password is stored only when the user is not asked for it on each use; otherwise
			// an empty string is saved.
			connectionToSave.Credentials.BitwardenPassword = !chkAskPassword.Active ? txtMasterPassword.Password : string.Empty;
			connectionToSave.Credentials.BitwardenAlwaysPromptWithList = chkPromptWithList.Active;

			// With prompting from the list, both the stored entry id and the entry name are
			// cleared.
			if (connectionToSave.Credentials.BitwardenAlwaysPromptWithList)
			{
				connectionToSave.Credentials.BitwardenAccountId = string.Empty;
				txtCredentials.Text = string.Empty;
			}

			connectionToSave.Credentials.BitwardenAccountName = txtCredentials.Text;

			return true;
		}

		private void LoadSettings()
		{
			var connection = Connection;

			// Fills the combo with the localized host modes and selects the one matching the
			// stored mode.
			cbHost.PopulateLocalized<BitwardenHostMode>(mode => mode == connection.Credentials.BitwardenHostMode);

			txtUrl.Text = connection.Credentials.BitwardenCustomUrl;
			chkUseMyAccountSettings.Active = connection.Credentials.BitwardenUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
			txtClientId.Text = connection.Credentials.BitwardenClientID;
			txtClientSecret.Password = connection.Credentials.BitwardenClientSecret;
			txtMasterPassword.Password = connection.Credentials.BitwardenPassword;
			chkAskPassword.Active = connection.Credentials.BitwardenAlwaysPromptForPassword;
			chkPromptWithList.Active = connection.Credentials.BitwardenAlwaysPromptWithList;
			txtCredentials.Text = connection.Credentials.BitwardenAccountName;
			selectedAccountId = connection.Credentials.BitwardenAccountId;
		}

		/// <summary>
		/// Checks the form in order and stops at the first missing value, showing its message; when
		/// account settings are used only the final entry check applies.
		/// </summary>
		private bool CanSave()
		{
			if (!chkUseMyAccountSettings.Active)
			{
				if (string.IsNullOrEmpty(txtClientId.Text))
				{
					UIManager.ShowValidationErrorMessage(MsgResources.TheClientIdIsRequired, txtClientId);
					return false;
				}

				if (string.IsNullOrEmpty(txtClientSecret.Password))
				{
					UIManager.ShowValidationErrorMessage(MsgResources.TheClientSecretIsRequired, txtClientSecret);
					return false;
				}

				// An empty master password is accepted only when the user will be asked for it.
				if (string.IsNullOrEmpty(txtMasterPassword.Password) && !chkAskPassword.Active)
				{
					UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, txtMasterPassword);
					return false;
				}
			}

			// An entry name is required unless the entry is picked from the list each time.
			if (string.IsNullOrEmpty(txtCredentials.Text) && !chkPromptWithList.Active)
			{
				UIManager.ShowErrorMessage(MsgResources.YouMustSelectABitwardenCredentialEntry);
				return false;
			}

			return true;
		}

		private void OnBrowseCredentials(object sender, EventArgs args)
		{
			string cid;
			string csc;
			string masterPassword;

			// Uses the same policy-guarded test as SaveInConnection to decide where the API
			// credentials come from.
			bool isCredentialProvidedFromParentPosture = (chkUseMyAccountSettings.Active && !(PolicyManager.Policy.DisableMyAccountSettings));

			if (isCredentialProvidedFromParentPosture)
			{
				// Opens My Account settings when the user settings lack a username in
				// UsernamePassword mode, or a client id in ApiKey or Vault mode; closing that
				// dialog with false aborts the browse, otherwise the values are read again below.
				if ((DataSourceManager.UserSettings.BitwardenAuthenticationMode == BitwardenAuthenticationMode.UsernamePassword && string.IsNullOrEmpty(DataSourceManager.UserSettings.BitwardenUsername)) ||
					((DataSourceManager.UserSettings.BitwardenAuthenticationMode == BitwardenAuthenticationMode.ApiKey || DataSourceManager.UserSettings.BitwardenAuthenticationMode == BitwardenAuthenticationMode.Vault) && string.IsNullOrEmpty(DataSourceManager.UserSettings.BitwardenClientID)))
				{
					//We need to prompt credential since we dont have any in Password Management posture.
					if (!UIService.ShowMyAccountSettings(Engine, MyAccountSettingsType.PasswordManagers))
					{
						return;
					}
				}

				cid = DataSourceManager.UserSettings.BitwardenClientID;
				csc = DataSourceManager.UserSettings.BitwardenClientSecret;
				masterPassword = DataSourceManager.UserSettings.BitwardenPassword;
			}
			else
			{
				masterPassword = txtMasterPassword.Password;
				cid = txtClientId.Text;
				csc = txtClientSecret.Password;
				
				// The prompted password replaces anything typed in the form, and an empty or
				// cancelled prompt aborts the browse.
				if (chkAskPassword.Active)
				{
					masterPassword = UIService.ShowLoginPassword(StaticResources.Bitwarden, ImageResources.GetSvgLargeImage(SvgNames.Bitwarden), null, null, true);
					if (string.IsNullOrEmpty(masterPassword))
						return;
				}
			}

			var hostMode = cbHost.GetSelectedValue<BitwardenHostMode>();

			// The custom URL is passed only for the Custom host mode; if initialization fails an
			// error is shown and no selection dialog opens.
			if (!BitwardenManager.InitializeAPIKey(cid, csc, masterPassword,
				hostMode == BitwardenHostMode.Custom
					? txtUrl.Text
					: string.Empty, false))
			{
				UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_Bitwarden));
				return;
			}

			var dialog = UIService.ShowSelectBitwardenEntry();

			// A cancelled dialog or one with no selected account leaves the form and the
			// connection unchanged.
			if (dialog.Canceled || dialog.SelectedAccount == null)
				return;

			txtCredentials.Text = dialog.SelectedAccount.Name;
			// The id is written onto Connection right away rather than in SaveInConnection, which
			// keeps it unless prompting with the list clears it.
			Connection.Credentials.BitwardenAccountId = dialog.SelectedAccount.Id;
		}

		/// <summary>
		/// Same test as the condition of the URL widget group in the constructor.
		/// </summary>
		private bool IsCustomHost()
		{
			return cbHost.GetSelectedValue<BitwardenHostMode>() == BitwardenHostMode.Custom;
		}
	}
}
