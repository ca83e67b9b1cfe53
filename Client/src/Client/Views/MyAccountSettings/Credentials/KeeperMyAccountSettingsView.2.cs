/*
 * Edits the Keeper email and password in the user's account settings. The email entry is loaded
 * from and saved to KeeperUsername. The password goes through a PasswordEntry with a strength
 * indicator bound to it, and its reveal button is left off under the reveal-disabling policy.
 * Validation accepts both fields empty and otherwise requires both.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.MyAccountSettings.Credentials;

public class KeeperMyAccountSettingsView : BaseMyAccountSettingsView
{
#pragma warning disable 649, 169

	[Builder.Object] private readonly Entry txtEmail;

#pragma warning restore

	private readonly PasswordEntry txtPassword;

	public KeeperMyAccountSettingsView() : this(BuilderHelper.CreateBuilder())
	{
	}

	private KeeperMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject(nameof(KeeperMyAccountSettingsView)))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);

		var butPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject(nameof(butPasswordVisibility)))
		{
			Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings
		};
		// When policy hides the reveal button, null is passed so the entry gets no reveal button.
		txtPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)), butPasswordVisibility.Visible ? butPasswordVisibility : null);
		new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);

		SetControlStates();
	}

	/// <summary>
	/// Email is checked first. A password typed without an email fails with the email-required
	/// message, and an email without a password fails with the password-required one.
	/// </summary>
	public override bool CanSaveFromControls()
	{
		if (string.IsNullOrEmpty(txtEmail.Text) && string.IsNullOrEmpty(txtPassword.Password))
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

		return true;
	}

	public override void ClearCredentials()
	{
		txtEmail.Text = string.Empty;
		txtPassword.Password = string.Empty;
	}

	protected override void ClearSettings(DataSourceUserSettings userSettings)
	{
		userSettings.KeeperUsername = string.Empty;
		userSettings.KeeperPassword = string.Empty;
	}

	protected override void LoadSettings(DataSourceUserSettings userSettings)
	{
		txtEmail.Text = userSettings.KeeperUsername;
		txtPassword.Password = userSettings.KeeperPassword;
	}

	protected override void SaveSettings(DataSourceUserSettings userSettings)
	{
		userSettings.KeeperUsername = txtEmail.Text;
		userSettings.KeeperPassword = txtPassword.Password;
	}

	/// <summary>
	/// Stores the save location on the shared DataSourceManager.UserSettings, not on the object
	/// SaveSettings received.
	/// </summary>
	protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
	{
		DataSourceManager.UserSettings.KeeperSaveLocation = saveLocation;
	}
}
