/*
 * Edits the credentials a Zoho Vault resolver needs: username, password (or ask at use),
 * passphrase, and either a fixed account or a list prompt. The constructor wraps the two secret
 * entries and loads the stored values. SaveInConnection and OnBrowseAccount both start with
 * ValidateCredentials. Browsing initializes the vault with the entered secrets, then lets the user
 * pick an account. The picked account's ID goes straight onto the connection and its name goes
 * into the entry.
 */
using System;
using Client.Utils;
using Client.Views.Controls;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using Action = System.Action;

namespace Client.Views.Connections.CredentialSettings;

/// <summary>
/// Credential settings view for <seealso cref="ZohoVaultCredentialResolverConnectionTypeDescriptor"/>.
/// </summary>
[EditorForTypeDescriptor(typeof(ZohoVaultCredentialResolverConnectionTypeDescriptor))]
public class ZohoVaultCredentialSettingsView : BaseConnectionSettingsView
{
	/// <inheritdoc />
	public ZohoVaultCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) :
	base(connection, connectionEditMode)
	{
		// Each secret gets its own visibility button, which is matched by name to the
		// PasswordEntry built next.
		new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
		new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPassphraseVisibility"));

		txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button) { TouchConnection = Connection };
		txtPassphrase = new PasswordEntry(Builder.GetRawOwnedObject("txtPassphrase"), Builder.GetObject("butPassphraseVisibility") as Button) { TouchConnection = Connection };

		LoadSettings();
	}

	/// <inheritdoc />
	public override bool SaveInConnection(Connection connectionToSave)
	{
		// Shows the first failing field's message and stops.
		if (!ValidateCredentials())
		{
			return false;
		}

		if (!chkPromptList.Active && string.IsNullOrEmpty(txtAccountName.Text))
		{
			UIService.ShowErrorMessage(MsgResources.YouMustSelectAnAccount, false);
			return false;
		}

		// With ask-password on, no password is stored.
		if (chkAskPassword.Active)
		{
			txtPassword.Password = string.Empty;
		}

		// With list prompting on, the account name is cleared and the account ID is blanked on
		// connectionToSave directly.
		if (chkPromptList.Active)
		{
			txtAccountName.Text = string.Empty;
			connectionToSave.Credentials.ZohoVaultAccountID = string.Empty;
		}

		connectionToSave.Credentials.ZohoVaultUsername = txtEmail.Text;
		connectionToSave.Credentials.ZohoVaultPassword = txtPassword.Password;
		connectionToSave.Credentials.ZohoVaultAlwaysPromptForPassword = chkAskPassword.Active;
		connectionToSave.Credentials.ZohoVaultPassphrase = txtPassphrase.Password;
		connectionToSave.Credentials.ZohoVaultAccountName = txtAccountName.Text;
		connectionToSave.Credentials.ZohoVaultAlwaysPromptWithList = chkPromptList.Active;

		return true;
	}

	private void LoadSettings()
	{
		txtEmail.Text = Connection.Credentials.ZohoVaultUsername;
		txtPassword.Password = Connection.Credentials.ZohoVaultPassword;
		chkAskPassword.Active = Connection.Credentials.ZohoVaultAlwaysPromptForPassword;
		txtPassphrase.Password = Connection.Credentials.ZohoVaultPassphrase;
		txtAccountName.Text = Connection.Credentials.ZohoVaultAccountName;
		chkPromptList.Active = Connection.Credentials.ZohoVaultAlwaysPromptWithList;
	}

	/// <summary>
	/// Checks run in order: username, then password (skipped when asking at use), then passphrase;
	/// only the first failure is reported.
	/// </summary>
	private bool ValidateCredentials()
	{
		if (string.IsNullOrEmpty(txtEmail.Text))
		{
			UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired, false);
			return false;
		}

		if (!chkAskPassword.Active && string.IsNullOrEmpty(txtPassword.Password))
		{
			UIService.ShowErrorMessage(MsgResources.ThePasswordIsRequired, false);
			return false;
		}

		if (string.IsNullOrEmpty(txtPassphrase.Password))
		{
			UIService.ShowErrorMessage(MsgResources.ThePassphraseIsRequired, false);
			return false;
		}

		return true;
	}

	private void OnPasswordGenerator(object sender, EventArgs args)
	{
		var password = UIManager.ShowPasswordGenerator(true, null, null);

		// Keeps the existing password when the generator returns null or empty.
		txtPassword.Password = password != null && !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
	}

	private void OnPassphraseGenerator(object sender, EventArgs args)
	{
		var password = UIManager.ShowPasswordGenerator(true, null, null);

		// Same rule as the password generator, applied to the passphrase.
		txtPassphrase.Password = password != null && !string.IsNullOrEmpty(password) ? password : txtPassphrase.Password;
	}

	private void OnAskPasswordToggle(object sender, EventArgs args)
	{
		// Enables the password widgets only while ask-password is off.
		sgPassword.Widgets.ForEach(widget => widget.Sensitive = !chkAskPassword.Active);
	}

	private void OnPromptWithListToggle(object sender, EventArgs args)
	{
		sgAccount.Widgets.ForEach(widget => widget.Sensitive = !chkPromptList.Active);
	}

	private void OnBrowseAccount(object sender, EventArgs args)
	{
		if (!ValidateCredentials())
		{
			return;
		}

		// Uses the stored password unless ask-password is on. In that case a login dialog supplies
		// it, and canceling ends the browse.
		var password = txtPassword.Password;

		if (chkAskPassword.Active)
		{
			IZohoLoginResult loginCredentials = UIService.ShowZohoLogin();
			if (loginCredentials.Cancel)
			{
				return;
			}

			password = loginCredentials.Password;
		}

		// The vault must initialize with these secrets before the selection dialog opens; on
		// failure the browse ends without a message here.
		if (!ZohoVaultService.InitializeVault(txtEmail.Text, password, txtPassphrase.Password))
		{
			return;
		}

		ISelectedZohoVaultEntry result = UIService.ShowSelectZohoVaulEntry(txtEmail.Text, password, txtPassphrase.Password);

		if (result.Canceled)
		{
			return;
		}

		var account = result.Account;

		if (account == null)
		{
			return;
		}

		// The ID is written to the edited connection right away, while the name only reaches it
		// when SaveInConnection runs.
		Connection.Credentials.ZohoVaultAccountID = account.Id;
		txtAccountName.Text = account.Name;
	}


#pragma warning disable 0169, 0649
	#region Gtk Builder
	[Builder.Object] private readonly Entry txtEmail;
	[Builder.Object] private readonly CheckButton chkAskPassword;
	[Builder.Object] private readonly Entry txtAccountName;
	[Builder.Object] private readonly CheckButton chkPromptList;
	[Builder.Object] private readonly SizeGroup sgPassword;
	[Builder.Object] private readonly SizeGroup sgAccount;

	private readonly PasswordEntry txtPassword;
	private readonly PasswordEntry txtPassphrase;
	#endregion
#pragma warning restore 0169, 0649
}
