/*
 * Edits one account type's credentials: a user name, a password, an extra value and a
 * keep-in-memory flag. Each value lives in a private field exposed through an exported KVO
 * property. AddAccountSpecificRowsToBox binds UI cells to those key paths, so edits update the
 * fields directly. The overridden load, save and clear hooks copy the fields to and from the
 * ProtonPass members of DataSourceUserSettings, and the save location goes to
 * DataSourceManager.UserSettings. OnBeforeOKClick adds field validation after the base check.
 */
using Foundation;
using AppKit;
using ObjCRuntime;
using Client;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager;

public class ProtonPassMyAccountSettingsViewController : BaseMyAccountSettingsViewController
{
    private string _extraPassword;
    private bool _keepInMemory;
    private string _password;
    private string _username;

    public ProtonPassMyAccountSettingsViewController(NativeHandle handle) : base(handle)
    {
    }

    [System.Runtime.Versioning.SupportedOSPlatform("macos")]
    [Export("initWithCoder:")]
    public ProtonPassMyAccountSettingsViewController(NSCoder coder) : base(coder)
    {
    }

    public ProtonPassMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
    {
    }

    protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.ProtonPass;

    #region Binding Values

    /// <summary>
    /// Bind calls use these lowercase export names as key paths, so renaming an export breaks the
    /// matching binding.
    /// </summary>
    [Export("username")]
    private string Username
    {
        get => _username;
        set
        {
            WillChangeValue("username");
            _username = value;
            DidChangeValue("username");
        }
    }

    [Export("password")]
    private string Password
    {
        get => _password;
        set
        {
            WillChangeValue("password");
            _password = value;
            DidChangeValue("password");
        }
    }

    [Export("extraPassword")]
    private string ExtraPassword
    {
        get => _extraPassword;
        set
        {
            WillChangeValue("extraPassword");
            _extraPassword = value;
            DidChangeValue("extraPassword");
        }
    }

    [Export("keepInMemory")]
    private bool KeepInMemory
    {
        get => _keepInMemory;
        set
        {
            WillChangeValue("keepInMemory");
            _keepInMemory = value;
            DidChangeValue("keepInMemory");
        }
    }

    #endregion

    /// <summary>
    /// Base validation runs first; the field checks, and any error message they show, run only if
    /// it passes.
    /// </summary>
    public override bool OnBeforeOKClick()
    {
        if (!base.OnBeforeOKClick()) return false;
        if (!CanSaveFromControls()) return false;
        return true;
    }

    protected override void AddAccountSpecificRowsToBox(UIBox box)
    {
        // ContinuouslyUpdatesValue pushes each keystroke into the property instead of waiting for
        // editing to end.
        var bindOptions = new BindingOptions() { ContinuouslyUpdatesValue = true };

        var username = new UITextFieldCell(300f);
        username.NativeTextField.Bind("value", this, "username", bindOptions);
        box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 150f, true), username);

        var password = new UIPasswordViewCell(Engine, 300f);
        password.NativePasswordView.TextField.Bind("value", this, "password", bindOptions);
        // The negate transformer disables the password field while KeepInMemory is true, so
        // checking the box greys the field out.
        password.NativePasswordView.Bind("enabled", this, "keepInMemory", new BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
        password.NativePasswordView.ShowToggleButton = true;
        password.NativePasswordView.ShowOptionButton = false;
        box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 150f, true), password);

        var keepInMemory = new UICheckBoxCell(UIResources.lblKeepInMemory, 200f);
        keepInMemory.NativeButton.Bind("value", this, "keepInMemory", null);
        box.CreateCheckboxRow(new UISpaceCell(150f), keepInMemory);

        var extraPassword = new UITextFieldCell(300f);
        extraPassword.NativeTextField.Bind("value", this, "extraPassword", bindOptions);
        box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 150f, true), extraPassword);
    }

    protected override void ClearFields()
    {
        Username = string.Empty;
        Password = string.Empty;
        ExtraPassword = string.Empty;
    }

    protected override void ClearSettings(DataSourceUserSettings userSettings)
    {
        userSettings.ProtonPassUsername = string.Empty;
        userSettings.ProtonPassPassword = string.Empty;
        userSettings.ProtonPassExtraPassword = string.Empty;
        userSettings.ProtonPassKeepPasswordInMemory = false;
    }

    /// <summary>
    /// Assigns through the property setters so bound controls receive change notifications and show
    /// the loaded values.
    /// </summary>
    protected override void LoadSettings(DataSourceUserSettings userSettings)
    {
        Username = userSettings.ProtonPassUsername;
        Password = userSettings.ProtonPassPassword;
        ExtraPassword = userSettings.ProtonPassExtraPassword;
        KeepInMemory = userSettings.ProtonPassKeepPasswordInMemory;
    }

    /// <summary>
    /// The save location is read from and written to DataSourceManager.UserSettings, not the
    /// userSettings instance passed to the other hooks.
    /// </summary>
    protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
    {
        return DataSourceManager.UserSettings.ProtonPassSaveLocation;
    }

    protected override void SaveSettings(DataSourceUserSettings userSettings)
    {
        userSettings.ProtonPassUsername = Username;
        userSettings.ProtonPassPassword = Password;
        userSettings.ProtonPassExtraPassword = ExtraPassword;
        userSettings.ProtonPassKeepPasswordInMemory = KeepInMemory;
    }

    protected override void SaveSettingsGeneral()
    {
        DataSourceManager.UserSettings.ProtonPassSaveLocation = saveLocation;
    }

    /// <summary>
    /// User name is always required; the password is required only when KeepInMemory is off,
    /// matching the field being disabled when it is on. For example, Username "bob" with an empty
    /// Password passes only if KeepInMemory is true.
    /// </summary>
    bool CanSaveFromControls()
    {
        if (string.IsNullOrEmpty(Username))
        {
            UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired, null, null);
            return false;
        }

        if (string.IsNullOrEmpty(Password) && !KeepInMemory)
        {
            UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired, null, null);
            return false;
        }

        return true;
    }
}
