/*
 * Edits the Kaspersky email, password and master password in the user's account settings. The
 * constructor wraps the two secret widgets in PasswordEntry controls and ties a strength indicator
 * to the account password. A reveal button is attached only when policy allows revealing.
 * Validation accepts three empty fields; otherwise each field must be filled. Two generator
 * handlers fill either secret from the password generator dialog.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Views.MyAccountSettings.Credentials;

public class KasperskyMyAccountSettingsView : BaseMyAccountSettingsView
{
#pragma warning disable 649, 169

	[Builder.Object] private readonly Entry txtEmail;

#pragma warning restore

	private readonly PasswordEntry txtPassword;
	private readonly PasswordEntry txtMasterPassword;

	public KasperskyMyAccountSettingsView() : this(BuilderHelper.CreateBuilder())
	{
	}

	private KasperskyMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject(nameof(KasperskyMyAccountSettingsView)))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);

		// The button is hidden under the reveal-disabling policy, and in that case null is passed
		// to PasswordEntry instead of the button.
		var butPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject(nameof(butPasswordVisibility)))
		{
			Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings
		};

		txtPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)), butPasswordVisibility.Visible ? butPasswordVisibility : null);
		// Binds the builder object named txtPasswordVisibility to the account password entry as
		// its strength indicator. The instance is not kept in a field.
		new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordVisibility"), txtPassword);

		var butMasterPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject(nameof(butMasterPasswordVisibility)))
		{
			Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings
		};
		txtMasterPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtMasterPassword)), butMasterPasswordVisibility.Visible ? butMasterPasswordVisibility : null);

		SetControlStates();
	}

	/// <summary>
	/// Fields are checked in the order email, password, master password, and only the first missing
	/// one is reported. For example, email and password filled with an empty master password fails
	/// with the master-password message.
	/// </summary>
	public override bool CanSaveFromControls()
	{
		if (string.IsNullOrEmpty(txtEmail.Text) && string.IsNullOrEmpty(txtPassword.Password) && string.IsNullOrEmpty(txtMasterPassword.Password))
		{
			return true;
		}

		if (string.IsNullOrEmpty(txtEmail.Text))
		{
			UIManager.ShowValidationErrorMessage(MsgResources.TheEmailIsRequired, txtEmail);
			return false;
		}

		if (string.IsNullOrEmpty(txtPassword.Password))
		{
			UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, txtPassword);
			return false;
		}

		if (string.IsNullOrEmpty(txtMasterPassword.Password))
		{
			UIManager.ShowValidationErrorMessage(MsgResources.TheMasterPasswordIsRequired, txtMasterPassword);
			return false;
		}

		return true;
	}

	public override void ClearCredentials()
	{
		txtEmail.Text = string.Empty;
		txtPassword.Password = string.Empty;
		txtMasterPassword.Password = string.Empty;
	}

	protected override void ClearSettings(DataSourceUserSettings userSettings)
	{
		userSettings.KasperskyEmail = string.Empty;
		userSettings.KasperskyPassword = string.Empty;
		userSettings.KasperskyMasterPassword = string.Empty;
	}

	protected override void LoadSettings(DataSourceUserSettings userSettings)
	{
		txtEmail.Text = userSettings.KasperskyEmail;
		txtPassword.Password = userSettings.KasperskyPassword;
		txtMasterPassword.Password = userSettings.KasperskyMasterPassword;
	}

	protected override void SaveSettings(DataSourceUserSettings userSettings)
	{
		userSettings.KasperskyEmail = txtEmail.Text;
		userSettings.KasperskyPassword = txtPassword.Password;
		userSettings.KasperskyMasterPassword = txtMasterPassword.Password;
	}

	protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
	{
		DataSourceManager.UserSettings.KasperskySaveLocation = saveLocation;
	}

	/// <summary>
	/// An empty or null generator result leaves the current password unchanged.
	/// </summary>
	private void OnPasswordGenerator(object sender, EventArgs args)
	{
		string result = UIManager.ShowPasswordGenerator(true, null, null);

		if (!string.IsNullOrEmpty(result))
		{
			txtPassword.Password = result;
		}
	}

	/// <summary>
	/// Same flow as OnPasswordGenerator, but the result goes to the master password.
	/// </summary>
	private void OnMasterPasswordGenerator(object sender, EventArgs args)
	{
		string result = UIManager.ShowPasswordGenerator(true, null, null);

		if (!string.IsNullOrEmpty(result))
		{
			txtMasterPassword.Password = result;
		}
	}
}
