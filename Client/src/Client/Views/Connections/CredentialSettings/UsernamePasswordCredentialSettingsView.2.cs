/*
 * Edits plain credentials (user name, domain, password, mnemonic password, always-ask flag) plus
 * one-time-password settings placed in an embedded OTPSettingsView. The constructor wraps the
 * password widgets, loads the stored values, then seeds the OTP view from the connection.
 * SaveInConnection copies everything back. When the OTP view reports a linked credential ID, the
 * local OTP fields are reset instead of copied.
 */
using System;
using Client.Interfaces;
using Client.Views.Controls;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Action = System.Action;

namespace Client.Views.Connections.CredentialSettings;

/// <summary>
/// Credential settings view for <seealso cref="DefaultCredentialResolverConnectionTypeDescriptor"/>.
/// </summary>
[EditorForTypeDescriptor(typeof(DefaultCredentialResolverConnectionTypeDescriptor))]
public class UsernamePasswordCredentialSettingsView : BaseConnectionSettingsView
{
	/// <inheritdoc />
	public UsernamePasswordCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) :
	base(connection, connectionEditMode)
	{
		new PasswordVisibilityButton(Builder.GetRawOwnedObject("butHidePassword"));
		// Wraps the native entry together with the visibility button so both act on the same
		// password field.
		txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butHidePassword") as Button) { TouchConnection = Connection };
		passwordStrength = new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordStrength"));

		// Loading happens before the OTP view is built; it also applies the always-ask state to
		// widget sensitivity.
		this.LoadSettings(connection);

		otpSettingsView = new OTPSettingsView(Connection);
		otpSettingsView.IsPrivate = Connection.IsPrivate;
		otpSettingsView.OTPAccount = Connection.Credentials.OTPQRCodeAccountName;
		otpSettingsView.OTPApplication = Connection.Credentials.OTPQRCodeApplicationName;
		otpSettingsView.OTPCodeSize = Connection.Credentials.OTPCodeSize;
		otpSettingsView.OTPHashAlgorithm = Connection.Credentials.OTPHashAlgorithm;
		otpSettingsView.OTPKey = Connection.Credentials.OTPKey;
		otpSettingsView.OTPTimeStep = Connection.Credentials.OTPTimeStep;
		otpSettingsView.OTPRecoveryCodes = Connection.MetaInformation.OTPRecoveryCodes;

		boxOTP.Add(otpSettingsView);
	}

	/// <inheritdoc />
	public override bool SaveInConnection(Connection connectionToSave)
	{
		connectionToSave.Credentials.UserName = txtUsername.Text;
		connectionToSave.Credentials.Domain = txtDomain.Text;
		connectionToSave.Credentials.Password = txtPassword.Password;
		connectionToSave.Credentials.MnemonicPassword = txtMnemonicPassword.Text;
		connectionToSave.Credentials.PromptForPassword = chkAlwaysAskPassword.Active;

		// A linked OTP credential replaces local OTP data. Account, application and key are
		// cleared and the rest set to defaults: 30-second step, six digits, SHA1. Recovery codes
		// are left as they were.
		if (!string.IsNullOrEmpty(otpSettingsView.OTPCredentialId))
		{
			connectionToSave.Credentials.OTPQRCodeAccountName = string.Empty;
			connectionToSave.Credentials.OTPQRCodeApplicationName = string.Empty;
			connectionToSave.Credentials.OTPKey = string.Empty;
			connectionToSave.Credentials.OTPTimeStep = 30;
			connectionToSave.Credentials.OTPCodeSize = OTPCodeSize.SixDigits;
			connectionToSave.Credentials.OTPHashAlgorithm = OTPHashAlgorithm.SHA1;
		}
		else
		{
			connectionToSave.Credentials.OTPQRCodeAccountName = otpSettingsView.OTPAccount;
			connectionToSave.Credentials.OTPQRCodeApplicationName = otpSettingsView.OTPApplication;
			// Spaces are removed from the key, so "ABCD EFGH" is saved as "ABCDEFGH".
			connectionToSave.Credentials.OTPKey = otpSettingsView.OTPKey.Replace(" ", string.Empty);
			connectionToSave.Credentials.OTPTimeStep = otpSettingsView.OTPTimeStep;
			connectionToSave.Credentials.OTPCodeSize = otpSettingsView.OTPCodeSize;
			connectionToSave.Credentials.OTPHashAlgorithm = otpSettingsView.OTPHashAlgorithm;
			connectionToSave.MetaInformation.OTPRecoveryCodes = otpSettingsView.OTPRecoveryCodes;
		}

		return true;
	}

	private void LoadSettings(Connection connection)
	{
		txtUsername.Text = connection.Credentials.UserName;
		txtDomain.Text = connection.Credentials.Domain;
		txtPassword.Password = connection.Credentials.Password;
		txtMnemonicPassword.Text = connection.Credentials.MnemonicPassword;
		chkAlwaysAskPassword.Active = connection.Credentials.PromptForPassword;
		// Called directly so sensitivity matches the loaded checkbox.
		OnAlwaysAskPassword(this, EventArgs.Empty);
	}

#pragma warning disable 0169, 0649

	#region Gtk Builder

	private readonly PasswordEntry txtPassword;
	[Builder.Object] private readonly Box boxOTP;
	[Builder.Object] private readonly Button butHidePassword;
	[Builder.Object] private readonly Button butPasswordGenerator;
	[Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
	[Builder.Object] private readonly Entry txtDomain;
	[Builder.Object] private readonly Entry txtUsername;
	[Builder.Object] private readonly Entry txtMnemonicPassword;
	private readonly PasswordStrengthEntry passwordStrength;

	#endregion

#pragma warning restore 0169, 0649

	private void ShowPasswordGenerator(object sender, EventArgs args)
	{
		var password = UIManager.ShowPasswordGenerator(true, null, null);

		// A null or empty result from the generator leaves the current password unchanged.
		txtPassword.Password = password != null && !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
	}

	private void OnAlwaysAskPassword(object sender, EventArgs args)
	{
		// With always-ask on, the password entry, its visibility button and the generator are
		// disabled together.
		butHidePassword.Sensitive = !chkAlwaysAskPassword.Active;
		butPasswordGenerator.Sensitive = !chkAlwaysAskPassword.Active;
		txtPassword.Sensitive = !chkAlwaysAskPassword.Active;
	}

	private void OnPasswordChanged(object sender, EventArgs args)
	{
		// Recomputes the strength indicator on each change of the password text.
		passwordStrength.SetPasswordStrength(txtPassword.Password);
	}

	#region FIELDS
	private readonly OTPSettingsView otpSettingsView;
	#endregion
}
