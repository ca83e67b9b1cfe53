/*
 * Edits Centrify account credentials, a username and a password, within the shared my-account
 * settings screen. Two KVO-compliant properties are bound to a text field and a password view
 * built in AddAccountSpecificRowsToBox. The load, save and clear overrides copy those values to
 * and from DataSourceUserSettings, and the general overrides move the Centrify save location
 * through DataSourceManager.UserSettings.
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

public class CentrifyMyAccountSettingsViewController : BaseMyAccountSettingsViewController
{
	String centrifyPassword;
	String centrifyUsername;

	public CentrifyMyAccountSettingsViewController(NativeHandle handle) : base(handle)
	{

	}

	[Export("initWithCoder:")]
	public CentrifyMyAccountSettingsViewController(NSCoder coder) : base(coder)
	{
	}

	public CentrifyMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
	{
	}

	[Export("centrifyPassword")]
	public String CentrifyPassword
	{
		get { return this.centrifyPassword; }
		set
		{
			this.WillChangeValue("centrifyPassword");
			this.centrifyPassword = value;
			this.DidChangeValue("centrifyPassword");
		}
	}

	/// <summary>
	/// The KVO key is username while the backing field is centrifyUsername; bindings and change
	/// notifications must use the key string.
	/// </summary>
	[Export("username")]
	public String Username
	{
		get { return this.centrifyUsername; }
		set
		{
			this.WillChangeValue("username");
			this.centrifyUsername = value;
			this.DidChangeValue("username");
		}
	}

	protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.Centrify;

	protected override void AddAccountSpecificRowsToBox(UIBox box)
	{
		// ContinuouslyUpdatesValue writes every keystroke into the bound property, so a save reads
		// the current text even while a field is still being edited.
		var bindingDefaultOptions = new BindingOptions { ContinuouslyUpdatesValue = true };

		var userNameTextField = new UITextFieldCell(300f);
		userNameTextField.NativeTextField.Bind("value", this, "username", bindingDefaultOptions);

		box.CreateStandardRow(
			new UILabelCell(UIResources.lblUserName, 150f, true),
			userNameTextField
		);

		var passwordTextField = new UIPasswordViewCell(this.Engine, 300f);
		passwordTextField.NativePasswordView.TextField.Bind("value", this, "centrifyPassword", bindingDefaultOptions);
		passwordTextField.NativePasswordView.ShowToggleButton = true;
		passwordTextField.NativePasswordView.ShowOptionButton = false;

		box.CreateStandardRow(
			new UILabelCell(UIResources.lblPassword, 150f, true),
			passwordTextField
		);
	}

	/// <summary>
	/// Clears through the setters so the bound controls refresh; the persisted values are cleared
	/// separately by ClearSettings.
	/// </summary>
	protected override void ClearFields()
	{
		this.Username = String.Empty;
		this.CentrifyPassword = String.Empty;
	}

	protected override void ClearSettings(DataSourceUserSettings userSettings)
	{
		userSettings.CentrifyUsername = String.Empty;
		userSettings.CentrifyPassword = String.Empty;
	}

	protected override void LoadSettings(DataSourceUserSettings userSettings)
	{
		this.Username = userSettings.CentrifyUsername;
		this.centrifyPassword = userSettings.CentrifyPassword;
	}

	protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
	{
		return DataSourceManager.UserSettings.CentrifySaveLocation;
	}

	protected override void SaveSettings(DataSourceUserSettings userSettings)
	{
		userSettings.CentrifyUsername = Username;
		userSettings.CentrifyPassword = CentrifyPassword;
	}

	protected override void SaveSettingsGeneral()
	{
		// Stores the inherited saveLocation field as the Centrify save location, the same value
		// LoadSettingsGeneral returns.
		DataSourceManager.UserSettings.CentrifySaveLocation = saveLocation;
	}
}
