/*
 * Binds a Keeper email and password form, loaded from a GTK builder, to the Keeper fields of
 * DataSourceUserSettings. The base view drives the cycle: LoadSettings fills the controls,
 * CanSaveFromControls validates them, and SaveSettings or ClearSettings writes back. The password
 * entry shares its value with a strength meter, and policy can hide the reveal button.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Gtk.Builder;

namespace Client.Views.MyAccountSettings.Credentials;

public class KeeperMyAccountSettingsView : BaseMyAccountSettingsView
{
    [ObjectAttribute] private readonly Gtk.Entry txtEmail = default;
    [ObjectAttribute] private readonly PasswordStrength txtPasswordStrength = default;
    
    private readonly PasswordEntry txtPassword;

    public KeeperMyAccountSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine)
        : this(BuilderHelper.CreateBuilder(), engine)
    {
    }

    private KeeperMyAccountSettingsView(Gtk.Builder builder, Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine)
        : base(engine, builder.GetRawOwnedObject("KeeperMyAccountSettingsView"))
    {
        // Autoconnect fills the [ObjectAttribute] fields, so it must run before
        // txtPasswordStrength is used below; until then those fields are still their default
        // value.
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        PasswordVisibilityButton butPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility")) { Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings };
        
        // When policy hides the reveal button, null is passed so the entry is not given a
        // visibility toggle.
        txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), butPasswordVisibility.Visible ? butPasswordVisibility : null);

        txtPasswordStrength.PasswordEntry = txtPassword;

        SetControlStates();
    }

    public override bool CanSaveFromControls()
    {
        // Both fields empty counts as valid and means no Keeper credentials. Email without a
        // password is also accepted, but a password without an email is rejected.
        if (string.IsNullOrEmpty(txtEmail.Text) && string.IsNullOrEmpty(txtPassword.Password)) 
            return true;
        if (string.IsNullOrEmpty(txtEmail.Text))
        {
            UIManager.ShowValidationErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheEmailIsRequired, txtEmail);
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

    protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
    {
        // Stores only where the Keeper settings are kept, on the global user settings rather than
        // on the userSettings passed to the other methods.
        DataSourceManager.UserSettings.KeeperSaveLocation = saveLocation;
    }
}
