/*
 * Edits Bitwarden account settings within the shared my-account settings screen by overriding the
 * hooks of BaseMyAccountSettingsViewController. Four KVO-compliant properties hold the client ID,
 * client secret, master password and always-ask flag. AddAccountSpecificRowsToBox binds native
 * controls to them by key, so user edits flow into the fields and changes made in code flow back
 * to the controls. LoadSettings and SaveSettings copy these properties from and to a
 * DataSourceUserSettings, while LoadSettingsGeneral and SaveSettingsGeneral move the Bitwarden
 * save location through DataSourceManager.UserSettings using the inherited saveLocation field.
 */
using System;

using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

using Foundation;

using ObjCRuntime;
namespace Client;

public class BitWardenMyAccountSettingsViewController : BaseMyAccountSettingsViewController
{
	private Boolean alwaysAskForPassword;

	private String clientId;

	private String clientSecret;

	private String masterPassword;

	public BitWardenMyAccountSettingsViewController(NativeHandle handle) : base(handle)
	{

	}

	[Export("initWithCoder:")]
	public BitWardenMyAccountSettingsViewController(NSCoder coder) : base(coder)
	{
	}

	public BitWardenMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
	{
	}

	protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.BitWarden;

	/// <summary>
	/// Each setter wraps the assignment in WillChangeValue and DidChangeValue on its exported key.
	/// Writing the backing field directly would skip the notification and leave bound controls
	/// showing the old value.
	/// </summary>
	[Export("alwaysAskForPassword")]
	private Boolean AlwaysAskForPassword
	{
		get { return this.alwaysAskForPassword; }
		set
		{
			this.WillChangeValue("alwaysAskForPassword");
			this.alwaysAskForPassword = value;
			this.DidChangeValue("alwaysAskForPassword");
		}
	}

	[Export("clientId")]
	private String ClientId
	{
		get { return this.clientId; }
		set
		{
			this.WillChangeValue("clientId");
			this.clientId = value;
			this.DidChangeValue("clientId");
		}
	}

	[Export("clientSecret")]
	private String ClientSecret
	{
		get { return this.clientSecret; }
		set
		{
			this.WillChangeValue("clientSecret");
			this.clientSecret = value;
			this.DidChangeValue("clientSecret");
		}
	}

	[Export("masterPassword")]
	private String MasterPassword
	{
		get { return this.masterPassword; }
		set
		{
			this.WillChangeValue("masterPassword");
			this.masterPassword = value;
			this.DidChangeValue("masterPassword");
		}
	}

	protected override void AddAccountSpecificRowsToBox(UIBox box)
	{
		// ContinuouslyUpdatesValue pushes every keystroke into the bound property instead of
		// waiting for the field to end editing.
		var defaultBindingOptions = new BindingOptions { ContinuouslyUpdatesValue = true };

		var clientIdTextField = new UITextFieldCell(300f);
		clientIdTextField.NativeTextField.Bind("value", this, "clientId", defaultBindingOptions);

		box.CreateStandardRow(
			new UILabelCell(UIResources.lblClientId, 150f, true),
			clientIdTextField
		);

		var clientSecretTextField = new UIPasswordViewCell(this.Engine, 300f);
		clientSecretTextField.NativePasswordView.TextField.Bind("value", this, "clientSecret", defaultBindingOptions);
		clientSecretTextField.NativePasswordView.ShowToggleButton = true;
		clientSecretTextField.NativePasswordView.ShowOptionButton = false;

		box.CreateStandardRow(
			new UILabelCell(UIResources.lblClientSecret, 150f, true),
			clientSecretTextField
		);

		var masterPasswordTextField = new UIPasswordViewCell(this.Engine, 300f);
		masterPasswordTextField.NativePasswordView.TextField.Bind("value", this, "masterPassword", defaultBindingOptions);
		// The negate transformer flips the flag, so the master password field is enabled only
		// while alwaysAskForPassword is false; checking the box greys it out.
		masterPasswordTextField.NativePasswordView.TextField.Bind("enabled", this, "alwaysAskForPassword", new BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
		masterPasswordTextField.NativePasswordView.ShowToggleButton = true;
		masterPasswordTextField.NativePasswordView.ShowOptionButton = false;

		box.CreateStandardRow(
			new UILabelCell(UIResources.lblMasterPassword, 150f, true),
			masterPasswordTextField
		);

		// This local shadows the field of the same name. The binding goes through the exported
		// key, so each click lands in the AlwaysAskForPassword setter.
		var alwaysAskForPassword = new UICheckBoxCell(UIResources.lblAlwaysAskPassword);
		alwaysAskForPassword.NativeButton.Bind("value", this, "alwaysAskForPassword");

		box.CreateCheckboxRow(
		   new UISpaceCell(150f),
		   alwaysAskForPassword
	   );
	}

	/// <summary>
	/// Resets through the setters so the bound controls clear as well; stored settings are cleared
	/// separately by ClearSettings.
	/// </summary>
	protected override void ClearFields()
	{
		this.ClientId = String.Empty;
		this.ClientSecret = String.Empty;
		this.MasterPassword = String.Empty;
		this.AlwaysAskForPassword = false;
	}

	/// <summary>
	/// Blanks the four Bitwarden values in the given settings object. The authentication mode and
	/// username are not touched here, unlike in SaveSettings.
	/// </summary>
	protected override void ClearSettings(DataSourceUserSettings userSettings)
	{
		userSettings.BitwardenClientID = String.Empty;
		userSettings.BitwardenClientSecret = String.Empty;
		userSettings.BitwardenPassword = String.Empty;
		userSettings.BitwardenAlwaysAskPassword = false;
	}

	protected override void LoadSettings(DataSourceUserSettings userSettings)
	{
		this.MasterPassword = userSettings.BitwardenPassword;
		this.ClientId = userSettings.BitwardenClientID;
		this.ClientSecret = userSettings.BitwardenClientSecret;
		this.AlwaysAskForPassword = userSettings.BitwardenAlwaysAskPassword;
	}

	protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
	{
		return DataSourceManager.UserSettings.BitwardenSaveLocation;
	}

	protected override void SaveSettings(DataSourceUserSettings userSettings)
	{
		// Before the form is copied, the authentication mode is reset to Unknown and the username
		// is emptied. A saved object therefore carries only the client ID, client secret and
		// master password from this form.
		userSettings.BitwardenAuthenticationMode = BitwardenAuthenticationMode.Unknown;
		userSettings.BitwardenUsername = string.Empty;
		userSettings.BitwardenPassword = this.MasterPassword;
		userSettings.BitwardenClientID = this.ClientId;
		userSettings.BitwardenClientSecret = this.ClientSecret;
		userSettings.BitwardenAlwaysAskPassword = this.AlwaysAskForPassword;
	}

	protected override void SaveSettingsGeneral()
	{
		// Writes the inherited saveLocation field back to the Bitwarden save location that
		// LoadSettingsGeneral reads.
		DataSourceManager.UserSettings.BitwardenSaveLocation = saveLocation;
	}
}
