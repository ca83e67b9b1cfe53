/*
 * Edits the Kaspersky password manager credentials stored on a connection, using GTK widgets
 * loaded from a builder. The constructor copies the connection's stored values into the widgets.
 * SaveInConnection validates the form and writes it into the connection it is given.
 * OnBrowseCredentials collects an email, password and master password, initializes
 * KasperskyManager and lets the user pick an entry, whose IDs are held in two fields until save.
 * The toggle handlers keep each widget's sensitivity in step with its checkbox.
 */
using System;
using System.Linq;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client.Views.Connections.CredentialSettings
{
	[EditorForTypeDescriptor(typeof(KasperskyCredentialResolverConnectionTypeDescriptor))]
	public class KasperskyCredentialSettingsView : BaseConnectionSettingsView
	{
#pragma warning disable 0649, 0169
		/// <summary>
		/// These fields are filled through their builder attribute rather than by assignment in
		/// this class, which is why warnings 0649 and 0169 are suppressed around them.
		/// </summary>
		[Builder.ObjectAttribute] CheckButton chkUseMyAccountSettings;
		[Builder.ObjectAttribute] Entry txtEmail;
		[Builder.ObjectAttribute] Button butPasswordVisibility;
		[Builder.ObjectAttribute] CheckButton chkAskPassword;
		[Builder.ObjectAttribute] Button butMasterPasswordVisibility;
		[Builder.ObjectAttribute] CheckButton chkAskMasterPassword;
		[Builder.ObjectAttribute] Entry txtCredentials;
		[Builder.ObjectAttribute] Button butBrowseCredentials;
		[Builder.ObjectAttribute] CheckButton chkPromptWithList;
		[Builder.ObjectAttribute] PasswordStrength txtPasswordStrength;
#pragma warning restore 0649, 0169

		/// <summary>
		/// Unlike the attribute-bound fields, these wrappers are built in the constructor from raw
		/// builder objects, so they are readonly.
		/// </summary>
		private readonly PasswordEntry txtPassword;
		private readonly PasswordEntry txtMasterPassword;

		/// <summary>
		/// Set by OnBrowseCredentials when an entry is picked, checked and possibly cleared by
		/// SaveInConnection; the text in txtCredentials is only the display name for them.
		/// </summary>
		private string selectedAccountID;
		private string selectedCredentialID;

		public KasperskyCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) :
            base(engine, connection, connectionEditMode)
		{
			new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
			// txtPassword must exist before the strength meter is given it on the next line.
			txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), butPasswordVisibility);
			txtPasswordStrength.PasswordEntry = txtPassword;
			new PasswordVisibilityButton(Builder.GetRawOwnedObject("butMasterPasswordVisibility"));
			txtMasterPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtMasterPassword"), butMasterPasswordVisibility);
			chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;			
			// The stored flag counts only while policy allows it: a stored true with
			// DisableMyAccountSettings set gives an unchecked, hidden box.
			chkUseMyAccountSettings.Active = this.Connection.Credentials.KasperskyUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
			txtEmail.Text = this.Connection.Credentials.KasperskyEmail;
			txtPassword.Password = this.Connection.Credentials.KasperskyPassword;
			chkAskPassword.Active = this.Connection.Credentials.KasperskyAlwaysPromptForPassword;
			txtMasterPassword.Password = this.Connection.Credentials.KasperskyMasterPassword;
			chkAskMasterPassword.Active = this.Connection.Credentials.KasperskyAlwaysPromptForMasterPassword;
			txtCredentials.Text = this.Connection.Credentials.KasperskyAccountName;		
			selectedAccountID = this.Connection.Credentials.KasperskyAccountID;
			selectedCredentialID = this.Connection.Credentials.KasperskyCredentialID;
			chkPromptWithList.Active = this.Connection.Credentials.KasperskyAlwaysPromptWithList;
        }

		public override bool SaveInConnection(Daldevel.RemoteDesktopManager.Business.Connection connectionToSave)
		{
			// The three credential checks apply only when the user's own account settings are not
			// used.
			if (!chkUseMyAccountSettings.Active && string.IsNullOrEmpty(txtEmail.Text))
			{
				UIManager.ShowValidationMessage(MsgResources.TheEmailIsRequired);
				return false;
			}
			// An empty password is accepted when it will be prompted for instead, and the master
			// password follows the same rule.
			if (!chkUseMyAccountSettings.Active && string.IsNullOrEmpty(txtPassword.Password) && !chkAskPassword.Active)
			{
				UIManager.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
				return false;
			}
			if (!chkUseMyAccountSettings.Active && string.IsNullOrEmpty(txtMasterPassword.Password) && !chkAskMasterPassword.Active)
			{
				UIManager.ShowValidationMessage(MsgResources.TheMasterPasswordIsRequired);
				return false;
			}
			// Having no picked entry is an error unless the entry is chosen from a list at connect
			// time; for example, an empty selectedAccountID with chkPromptWithList active passes.
			if (string.IsNullOrEmpty(selectedAccountID) || string.IsNullOrEmpty(selectedCredentialID))
			{
				if (!chkPromptWithList.Active)
				{
					UIManager.ShowErrorMessage(MsgResources.YouMustSelectACredentialEntry);
					return false;
				}
			}

			// Policy is checked again here, so a checked box under a disabling policy still saves
			// false.
			connectionToSave.Credentials.KasperskyUseMyAccountSettings = chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;
			if (connectionToSave.Credentials.KasperskyUseMyAccountSettings)
			{
				// Clean the saved credentials when using my account settings
				txtEmail.Text = string.Empty;
				txtPassword.Password = string.Empty;
				chkAskPassword.Active = false;
				txtMasterPassword.Password = string.Empty;
				chkAskMasterPassword.Active = false;
			}
			// These writes come after the clearing above, so with account settings in use the
			// connection stores an empty email, empty passwords and both prompt flags false.
			connectionToSave.Credentials.KasperskyEmail = txtEmail.Text;
			connectionToSave.Credentials.KasperskyPassword = txtPassword.Password;
			connectionToSave.Credentials.KasperskyAlwaysPromptForPassword = chkAskPassword.Active;
			connectionToSave.Credentials.KasperskyMasterPassword = txtMasterPassword.Password;
			connectionToSave.Credentials.KasperskyAlwaysPromptForMasterPassword = chkAskMasterPassword.Active;
			connectionToSave.Credentials.KasperskyAlwaysPromptWithList = chkPromptWithList.Active;
			if (connectionToSave.Credentials.KasperskyAlwaysPromptWithList)
			{
				// Clean the saved credentials when always PromptWithList is set
				selectedAccountID = string.Empty;
				selectedCredentialID = string.Empty;
				txtCredentials.Text = string.Empty;
			}
			// With prompt-with-list set, the IDs and name saved here are the empty values just
			// assigned.
			connectionToSave.Credentials.KasperskyAccountName = txtCredentials.Text;
			connectionToSave.Credentials.KasperskyAccountID = selectedAccountID;
			connectionToSave.Credentials.KasperskyCredentialID = selectedCredentialID;
			return true;
		}

		/// <summary>
		/// Resolves the login values, prompts where needed, and stops silently on any cancel; only
		/// a failed initialize shows an error.
		/// </summary>
		void OnBrowseCredentials(object sender, EventArgs args)
		{
			// Get all the information from the UI
			string email;
			string password;
			string masterPassword;
			if (chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings)
			{
				// With no email in user settings, the account settings dialog is shown, and
				// browsing stops if it returns false; otherwise the settings are read afterwards.
				if (string.IsNullOrEmpty(DataSourceManager.UserSettings.KasperskyEmail)
					&& !UIService.ShowMyAccountSettings(Engine, MyAccountSettingsType.PasswordManager))
					return;
				email = DataSourceManager.UserSettings.KasperskyEmail;
				password = DataSourceManager.UserSettings.KasperskyPassword;
				masterPassword = DataSourceManager.UserSettings.KasperskyMasterPassword;
			}
			else
			{
				email = txtEmail.Text;
				password = txtPassword.Password;
				masterPassword = txtMasterPassword.Password;
				// A prompted password replaces the typed one, and an empty or cancelled prompt
				// ends the browse.
				if (chkAskPassword.Active)
				{
					password = UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_KasperskyPasswordManager, ImageResources.GetSvgLargeImage(SvgNames.Kaspersky, ImagePaletteType.Custom), null, null, true);
					if (string.IsNullOrEmpty(password))
						return;
				}
				if (chkAskMasterPassword.Active)
				{
					// Same prompt as above, but labelled with the master password label.
					masterPassword = UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_KasperskyPasswordManager, ImageResources.GetSvgLargeImage(SvgNames.Kaspersky, ImagePaletteType.Custom), UIResources.lblMasterPassword, null, true);
					if (string.IsNullOrEmpty(masterPassword))
						return;
				}
			}

			// Try to initialize the Kaspersky Password Manager
			if (!KasperskyManager.Initialize(email, password, masterPassword))
			{
				// The message names the Kaspersky password manager as the source that failed.
				UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_KasperskyPasswordManager));
				return;
			}
			
			// Display the Kaspersky credentials picker dialog 
			ISelectKasperskyPasswordManagerEntryResult result = UIService.ShowSelectKasperskyPasswordManagerEntry();
			// On cancel, the earlier selection and its IDs stay as they were.
			if (result.Canceled)
				return;
			PasswordManagerAccess.Kaspersky.Account selectedAccount = result.SelectedAccount;
			PasswordManagerAccess.Kaspersky.Credentials selectedCredential = result.SelectedCredentials;
			// Save the information and set the text in the UI
			string credentialName = selectedAccount.Name + "\\" + (!String.IsNullOrEmpty(selectedCredential.Name) ? selectedCredential.Name : selectedCredential.Username);
			if (!string.IsNullOrEmpty(selectedAccount.Folder))
				credentialName = selectedAccount.Folder + "\\" + credentialName;
			txtCredentials.Text = credentialName;
			// The IDs are updated only after a successful pick, together with the displayed name.
			selectedAccountID = selectedAccount.Id;
			selectedCredentialID = selectedCredential.Id;
		}

		void OnUseMyAccountSettingsToggle(object sender, EventArgs args)
		{
			// A chained assignment gives all three widgets the same sensitivity.
			txtEmail.Sensitive = 
				chkAskPassword.Sensitive =
				chkAskMasterPassword.Sensitive = !chkUseMyAccountSettings.Active;
			// The password entry and its visibility button are editable only when neither account
			// settings nor always-ask is active; the master password pair follows the same rule.
			txtPassword.Sensitive = butPasswordVisibility.Sensitive = !chkUseMyAccountSettings.Active && !chkAskPassword.Active;
			txtMasterPassword.Sensitive = butMasterPasswordVisibility.Sensitive = !chkUseMyAccountSettings.Active && !chkAskMasterPassword.Active;
		}

		void OnAlwaysAskPasswordToggle(object sender, EventArgs args)
		{
			// Only the always-ask box is considered here, not the account settings box.
			txtPassword.Sensitive = butPasswordVisibility.Sensitive = !chkAskPassword.Active;
		}

		void OnAlwaysAskMasterPasswordToggle(object sender, EventArgs args)
		{
			txtMasterPassword.Sensitive = butMasterPasswordVisibility.Sensitive = !chkAskMasterPassword.Active;
		}

		void OnPromptWithListToggle(object sender, EventArgs args)
		{
			// With prompt-with-list active, the entry field and browse button are disabled, since
			// no fixed entry is kept.
			txtCredentials.Sensitive = butBrowseCredentials.Sensitive = !chkPromptWithList.Active;
		}
	}
}
