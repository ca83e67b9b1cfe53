/*
 * Edits 1Password account settings in two modes, chosen by a login-method combo box: username,
 * password and secret key, or a service account token. Two size groups hold the widgets for each
 * mode, and SetControlStates shows only the group for the selected method. The keep-in-memory
 * check box greys out the password controls and causes an empty password to be saved.
 * SetControlStates also shows a Clear button while an in-memory field exists. The handlers at the
 * end reach it when controls change.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using static Gtk.Builder;

namespace Client.Views.MyAccountSettings.Credentials;

public class OnePasswordMyAccountSettingsView : BaseMyAccountSettingsView
{
    [ObjectAttribute] private readonly Gtk.Button butClear = default;
    [ObjectAttribute] private readonly Gtk.Button butRevealPassword = default;
    [ObjectAttribute] private readonly Gtk.CheckButton chkKeepInMemory = default;
    [ObjectAttribute] private readonly Gtk.ComboBox cbLoginMethod = default;
    [ObjectAttribute] private readonly Gtk.Entry txtUsername = default;
    [ObjectAttribute] private readonly Gtk.Label lblEmail = default;
    [ObjectAttribute] private readonly Gtk.Label lblSecretKey = default;
    [ObjectAttribute] private readonly Gtk.Label lblPassword = default;
    [ObjectAttribute] private readonly Gtk.SizeGroup sgDefault = default;
    [ObjectAttribute] private readonly Gtk.SizeGroup sgServiceAccount = default;
    [ObjectAttribute] private readonly PasswordStrength txtPasswordStrength = default;
    
    private readonly PasswordEntry txtSecretKey;
    private readonly PasswordEntry txtPassword;
    private readonly PasswordEntry txtServiceAccountToken;

    public OnePasswordMyAccountSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine)
        : this(BuilderHelper.CreateBuilder(), engine)
    {
    }

    private OnePasswordMyAccountSettingsView(Gtk.Builder builder, Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine)
        : base(engine, builder.GetRawOwnedObject("OnePasswordMyAccountSettingsView"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        // Each secret field gets its own reveal button. Policy later affects only the password's
        // button, through Sensitive, not Visible.
        txtSecretKey = new PasswordEntry(builder.GetRawOwnedObject("txtSecretKey"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealSecretKey")));
        txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPassword")));
        txtPasswordStrength.PasswordEntry = txtPassword;
        txtServiceAccountToken = new PasswordEntry(builder.GetRawOwnedObject("txtServiceAccountToken"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealToken")));

        butRevealPassword.Sensitive = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings;

        SetControlStates();
    }

    public override bool CanSaveFromControls()
    {
        // Username, password and secret key all empty with keep-in-memory off means nothing to
        // validate, so saving is allowed.
        if (string.IsNullOrEmpty(txtUsername.Text) && string.IsNullOrEmpty(txtPassword.Password) && string.IsNullOrEmpty(txtSecretKey.Password) && !chkKeepInMemory.Active)
            return true;

        if (string.IsNullOrEmpty(txtUsername.Text))
        {
            UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheUserNameIsRequired);
            return false;
        }

        // With keep-in-memory on, the password may be empty. For example, username "a", secret key
        // "k" and the box ticked passes validation.
        if (string.IsNullOrEmpty(txtPassword.Password) && !chkKeepInMemory.Active)
        {
            UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.ThePasswordIsRequired);
            return false;
        }

        // These checks don't look at the login method, so the secret key is still required when
        // the service-account method is selected and any username field is filled.
        if (string.IsNullOrEmpty(txtSecretKey.Password))
        {
            UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheSecretKeyIsRequired);
            return false;
        }
            
        return true;
    }

    public override void ClearCredentials()
    {
        txtUsername.Text = string.Empty;
        txtPassword.Password = string.Empty;
        txtSecretKey.Password = string.Empty;
        chkKeepInMemory.Active = false;
        txtServiceAccountToken.Password = string.Empty;
        // Resets the combo to the default method and then refreshes visibility so the
        // username/password widgets reappear.
        cbLoginMethod.SelectValue(OnePasswordLoginMethod.UsernameAndPassword);
        SetControlStates();
    }

    public override void SetControlStates()
    {
        OnePasswordLoginMethod loginMethod = cbLoginMethod.GetSelectedValue<OnePasswordLoginMethod>();

        // Every widget in a size group is toggled, so adding a control to the right group in the
        // builder file is enough to have it follow the selected login method.
        sgDefault.Widgets.ForEach(widget => widget.Visible = loginMethod == OnePasswordLoginMethod.UsernameAndPassword);
        sgServiceAccount.Widgets.ForEach(widget => widget.Visible = loginMethod == OnePasswordLoginMethod.ServiceAccount);
        
        lblPassword.Sensitive = !chkKeepInMemory.Active;
        txtPassword.Sensitive = !chkKeepInMemory.Active;
        // The reveal button is enabled only if both the password is editable and policy allows
        // revealing.
        butRevealPassword.Sensitive = !chkKeepInMemory.Active && !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings;
        txtPasswordStrength.Sensitive = !chkKeepInMemory.Active;

        // Uses the same key string as OnClear. The button is shown only while that field exists,
        // so after OnClear removes it the button hides again.
        butClear.Visible = InMemoryFieldManager.InMemoryFieldExists("CD1047AF-3306-4A9D-9FA3-04259F0AC6CE");
    }

    protected override void ClearSettings(DataSourceUserSettings userSettings)
    {
        userSettings.OnePasswordLoginMethod = OnePasswordLoginMethod.UsernameAndPassword;
        userSettings.OnePasswordUsername = string.Empty;
        userSettings.OnePasswordPassword = string.Empty;
        userSettings.OnePasswordSecretKey = string.Empty;
        userSettings.OnePasswordKeepPasswordInMemory = false;
        userSettings.OnePasswordServiceAccountToken = string.Empty;
    }

    protected override void LoadSettings(DataSourceUserSettings userSettings)
    {
        txtUsername.Text = userSettings.OnePasswordUsername;
        txtPassword.Password = userSettings.OnePasswordPassword;
        txtSecretKey.Password = userSettings.OnePasswordSecretKey;
        chkKeepInMemory.Active = userSettings.OnePasswordKeepPasswordInMemory;

        // Fills the combo with the localized enum values and selects the one equal to the saved
        // login method. It runs after chkKeepInMemory is set, but control states are not refreshed
        // here.
        cbLoginMethod.PopulateLocalized<OnePasswordLoginMethod>(loginMethod => loginMethod == userSettings.OnePasswordLoginMethod);
        
        txtServiceAccountToken.Password = userSettings.OnePasswordServiceAccountToken;

    }

    protected override void SaveSettings(DataSourceUserSettings userSettings)
    {
        // The username is trimmed on save, but the password, secret key and token are stored
        // exactly as typed.
        userSettings.OnePasswordUsername = txtUsername.Text.Trim();
        // When kept in memory, the password is deliberately not persisted. The box state is saved
        // alongside it, so the next load shows an empty, disabled password field.
        userSettings.OnePasswordPassword = chkKeepInMemory.Active ? string.Empty : txtPassword.Password;
        userSettings.OnePasswordSecretKey = txtSecretKey.Password;
        userSettings.OnePasswordKeepPasswordInMemory = chkKeepInMemory.Active;
        userSettings.OnePasswordLoginMethod = cbLoginMethod.GetSelectedValue<OnePasswordLoginMethod>();
        userSettings.OnePasswordServiceAccountToken = txtServiceAccountToken.Password;
    }

    protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
    {
        DataSourceManager.UserSettings.OnePasswordSaveLocation = saveLocation;
    }

    private void OnClear(object sender, EventArgs args)
    {
        // Removes the in-memory value, then re-evaluates control states, which hides this button.
        InMemoryFieldManager.ClearInMemoryField("CD1047AF-3306-4A9D-9FA3-04259F0AC6CE");
        SetControlStates();
    }

    /// <summary>
    /// Overload with an event-handler signature that simply refreshes control states when the
    /// builder's signals fire.
    /// </summary>
    private void SetControlStates(object sender, EventArgs args)
    {
        SetControlStates();
    }
}
