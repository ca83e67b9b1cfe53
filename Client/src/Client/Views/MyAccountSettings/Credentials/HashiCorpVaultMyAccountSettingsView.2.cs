/*
 * Edits the HashiCorp Vault credentials in the user's account settings. It switches between a
 * token-only layout and a username, password and mount path layout, depending on the chosen
 * authentication method. CurrentAuthenticationMethod decides the layout in SetControlStates, which
 * runs at construction and on each combo change. The same property also drives validation and
 * saving, so all three agree on which fields count. SaveSettings writes only the fields of the
 * active layout and blanks the others.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using HashiCorpVaultAuthenticationMethod = Daldevel.RemoteDesktopManager.Business.HashiCorpVaultAuthenticationMethod;

namespace Client.Views.MyAccountSettings.Credentials;

public class HashiCorpVaultMyAccountSettingsView : BaseMyAccountSettingsView
{
	/// <summary>
	/// Index of the list store column that holds each combo row's
	/// HashiCorpVaultAuthenticationMethod value. CurrentAuthenticationMethod casts that column
	/// directly, so the store must keep the enum there.
	/// </summary>
	private const int COMBOBOX_COLUMN_VALUE = 1;

#pragma warning disable 649, 169

	[Builder.Object] private readonly Label lblAuthenticationMethod;

	[Builder.Object] private readonly Label lblToken;

	[Builder.Object] private readonly Label lblUsername;

	[Builder.Object] private readonly Label lblPassword;

	[Builder.Object] private readonly Label lblMountPath;

	[Builder.Object] private readonly Button butRevealToken;

	[Builder.Object] private readonly Button butRevealPassword;

	[Builder.Object] private readonly Entry txtUsername;

	[Builder.Object] private readonly Entry txtMountPath;

	[Builder.Object] private readonly ComboBox cbAuthenticationMethod;

	[Builder.Object] private readonly ListStore storeAuthenticationMethod;

#pragma warning restore

	private readonly PasswordEntry txtPassword;

	private readonly PasswordEntry txtToken;

	public HashiCorpVaultMyAccountSettingsView() : this(BuilderHelper.CreateBuilder())
	{
	}

	private HashiCorpVaultMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject(nameof(HashiCorpVaultMyAccountSettingsView)))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);

		// Autoconnect has already run, so these builder objects exist. Each secret entry is paired
		// with its own reveal button, and SetControlStates later decides whether the buttons show.
		txtPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)), new PasswordVisibilityButton(builder.GetRawOwnedObject(nameof(butRevealPassword))));
		txtToken = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtToken)), new PasswordVisibilityButton(builder.GetRawOwnedObject(nameof(butRevealToken))));

		SetControlStates();
	}

	/// <summary>
	/// With no active combo row this falls back to HashiCorpVaultHelper, so a view with nothing
	/// selected shows the token layout and saves as token authentication.
	/// </summary>
	private HashiCorpVaultAuthenticationMethod CurrentAuthenticationMethod
	{
		get
		{
			if (!cbAuthenticationMethod.GetActiveIter(out var iter))
			{
				return HashiCorpVaultAuthenticationMethod.HashiCorpVaultHelper;
			}

			return (HashiCorpVaultAuthenticationMethod)storeAuthenticationMethod.GetValue(iter, COMBOBOX_COLUMN_VALUE);
		}
	}

	/// <summary>
	/// Only UserPassword, LDAP and AppRole are validated. Leaving both username and password empty
	/// passes. One filled without the other fails: for example, username "ops" with no password
	/// shows the password-required message. Token and mount path are never checked.
	/// </summary>
	public override bool CanSaveFromControls()
	{
		if (!IsCredentialsVisible() || (string.IsNullOrEmpty(txtUsername.Text) && string.IsNullOrEmpty(txtPassword.Password)))
		{
			return true;
		}

		if (string.IsNullOrEmpty(txtUsername.Text))
		{
			UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, txtUsername);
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
		txtUsername.Text = string.Empty;
		txtPassword.Password = string.Empty;
		txtToken.Password = string.Empty;
		txtMountPath.Text = string.Empty;
	}

	/// <summary>
	/// isToken holds only for HashiCorpVaultHelper, and every other method gets the username,
	/// password and mount path layout. Reveal buttons are also hidden when policy disables
	/// revealing passwords in account settings.
	/// </summary>
	public override void SetControlStates()
	{
		bool isToken = CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.HashiCorpVaultHelper;
		lblToken.Visible = isToken;
		txtToken.Visible = isToken;

		butRevealToken.Visible = isToken && !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings;

		lblUsername.Visible = !isToken;
		lblPassword.Visible = !isToken;
		txtUsername.Visible = !isToken;
		txtPassword.Visible = !isToken;
		txtMountPath.Visible = !isToken;
		lblMountPath.Visible = !isToken;

		butRevealPassword.Visible = !isToken && !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings;
	}

	protected override void ClearSettings(DataSourceUserSettings userSettings)
	{
		userSettings.HashiCorpVaultAuthenticationMethod = HashiCorpVaultAuthenticationMethod.HashiCorpVaultHelper;
		userSettings.HashiCorpVaultUsername = string.Empty;
		userSettings.HashiCorpVaultPassword = string.Empty;
		userSettings.HashiCorpVaultToken = string.Empty;
		userSettings.HashiCorpVaultMountPoint = string.Empty;
	}

	/// <summary>
	/// Unused fields are saved as empty strings, so switching from username/password to token
	/// clears the stored password.
	/// </summary>
	protected override void SaveSettings(DataSourceUserSettings userSettings)
	{
		bool isToken = CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.HashiCorpVaultHelper;

		userSettings.HashiCorpVaultAuthenticationMethod = CurrentAuthenticationMethod;
		userSettings.HashiCorpVaultUsername = isToken ? string.Empty : txtUsername.Text;
		userSettings.HashiCorpVaultPassword = isToken ? string.Empty : txtPassword.Password;
		userSettings.HashiCorpVaultMountPoint = isToken ? string.Empty : txtMountPath.Text;
		userSettings.HashiCorpVaultToken = isToken ? txtToken.Password : string.Empty;
	}

	protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
	{
		DataSourceManager.UserSettings.HashiCorpVaultSaveLocation = saveLocation;
	}

	/// <summary>
	/// True only for the three methods that take a username and password. Every other value skips
	/// credential validation.
	/// </summary>
	private bool IsCredentialsVisible()
	{
		switch (CurrentAuthenticationMethod)
		{
			case HashiCorpVaultAuthenticationMethod.UserPassword:
			case HashiCorpVaultAuthenticationMethod.LDAP:
			case HashiCorpVaultAuthenticationMethod.AppRole:
				return true;
		}

		return false;
	}

	private void OnAuthenticationMethodChanged(object sender, System.EventArgs args)
	{
		SetControlStates();
	}
}
