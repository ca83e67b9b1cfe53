/*
 * Edits Passwordstate credentials in one of three modes: Default, Custom (username, domain and
 * password typed in), or Linked (an existing credential entry from the current engine). Two combo
 * boxes are backed by list stores in which column 0 holds display text and column 1 the value. The
 * CurrentCredentialMode and SelectedCredentialID properties read and set these stores.
 * LoadSettings restores only the fields of the saved mode, and SaveSettings blanks the fields that
 * belong to the other modes. OnBrowse offers another way to pick the linked credential.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using static Gtk.Builder;

namespace Client.Views.MyAccountSettings.Credentials;

public class PasswordStateMyAccountSettingsView : BaseMyAccountSettingsView
{
    /// <summary>
    /// Column indexes shared by storeCredentialsMode and storeCredential: text shown to the user,
    /// then the enum value or Connection object.
    /// </summary>
    private const int COMBO_BOX_NAME = 0;
    private const int COMBO_BOX_VALUE = 1;

    [ObjectAttribute] private readonly Gtk.ComboBox cbCredentialsMode = default;
    [ObjectAttribute] private readonly Gtk.ListStore storeCredentialsMode = default;
    [ObjectAttribute] private readonly Entry txtUsername = default;
    [ObjectAttribute] private readonly Entry txtDomain = default;
    [ObjectAttribute] private readonly Gtk.ComboBox cbCredential = default;
    [ObjectAttribute] private readonly Gtk.ListStore storeCredential = default;
    [ObjectAttribute] private readonly Gtk.SizeGroup sgCustom = default;
    [ObjectAttribute] private readonly Gtk.SizeGroup sgLinked = default;
    [ObjectAttribute] private readonly PasswordStrength txtPasswordStrength = default;
    
    private readonly PasswordEntry txtPassword;

    public PasswordStateMyAccountSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine)
        : this(BuilderHelper.CreateBuilder(), engine)
    {
    }

    private PasswordStateMyAccountSettingsView(Gtk.Builder builder, Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine)
        : base(engine, builder.GetRawOwnedObject("PasswordStateMyAccountSettingsView"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        PasswordVisibilityButton butPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility")) { Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings };
        
        txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), butPasswordVisibility.Visible ? butPasswordVisibility : null);

        txtPasswordStrength.PasswordEntry = txtPassword;

        // Each credential entry is added as a row holding its full name for display and the
        // Connection itself. SelectedCredentialID later reads the ID from that object.
        foreach (Connection credentialEntry in EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries)
        {
            storeCredential.AppendValues(credentialEntry.GetNameFull(Engine), credentialEntry);
        }

        CredentialMode[] comboBoxValues = [CredentialMode.Default, CredentialMode.Custom, CredentialMode.Linked];
        // The mode combo is offered exactly these three modes, with Default preselected, before
        // SetControlStates runs.
        cbCredentialsMode.PopulateLocalizedFromList(comboBoxValues, credential => credential == CredentialMode.Default);
        
        SetControlStates();
    }

    private CredentialMode CurrentCredentialMode
    {
        get
        {
            // With no active row the mode is None, which matches no case in SaveSettings or
            // CanSaveFromControls.
            if (!cbCredentialsMode.GetActiveIter(out TreeIter iter))
                return CredentialMode.None;
            return (CredentialMode)storeCredentialsMode.GetValue(iter, COMBO_BOX_VALUE);
        }
    }
    
    private string SelectedCredentialID
    {
        get
        {
            if (!cbCredential.GetActiveIter(out TreeIter iter))
                return null;
            // Returns null either when nothing is selected or when the row's value is not a
            // Connection, so callers only need a null check.
            if (storeCredential.GetValue(iter, COMBO_BOX_VALUE) is not Connection connection)
                return null;
            return connection.ID.ToString();
        }
        set
        {
            // Clears the selection first, so an ID that matches no row, such as an empty string or
            // a deleted entry, leaves nothing selected instead of the previous choice.
            cbCredential.Active = -1;
            storeCredential.Foreach((_, _, iter) =>
            {
                if (storeCredential.GetValue(iter, COMBO_BOX_VALUE) is not Connection connection)
                    return false;
                if (connection.ID.ToString() != value)
                    return false;
                cbCredential.SetActiveIter(iter);
                // Returning true stops Foreach at the first matching row. Returning false
                // continues the walk.
                return true;
            });
        }
    }

    public override bool CanSaveFromControls()
    {
        // Only Linked mode needs validation. If the stored ID matched no entry on load, the getter
        // yields null and saving is blocked with a warning.
        if (CurrentCredentialMode == CredentialMode.Linked && string.IsNullOrWhiteSpace(SelectedCredentialID))
        {
            UIManager.ShowWarningMessage(MsgResources.CredentialIsRequired);
            return false;
        }

        return true;
    }

    public override void ClearCredentials()
    {
        cbCredentialsMode.SelectValue(CredentialMode.Default, -1);
        txtUsername.Text = string.Empty;
        txtDomain.Text = string.Empty;
        txtPassword.Password = string.Empty;
    }

    protected override void ClearSettings(DataSourceUserSettings userSettings)
    {
        userSettings.PasswordstateCredentialMode = CredentialMode.Default;
        userSettings.PasswordstateUsername = string.Empty;
        userSettings.PasswordstateDomain = string.Empty;
        userSettings.PasswordstatePassword = string.Empty;
        userSettings.PasswordstateCredentialID = string.Empty;
    }

    protected override void LoadSettings(DataSourceUserSettings userSettings)
    {
        cbCredentialsMode.SelectValue(userSettings.PasswordstateCredentialMode, -1);
        // Default mode loads no extra fields, so the username, domain, password and credential
        // controls keep whatever they already show.
        switch (userSettings.PasswordstateCredentialMode)
        {
            case CredentialMode.Custom:
                txtUsername.Text = userSettings.PasswordstateUsername;
                txtDomain.Text = userSettings.PasswordstateDomain;
                txtPassword.Password = userSettings.PasswordstatePassword;
                break;

            case CredentialMode.Linked:
                SelectedCredentialID = userSettings.PasswordstateCredentialID;
                break;
        }
    }

    protected override void SaveSettings(DataSourceUserSettings userSettings)
    {
        userSettings.PasswordstateCredentialMode = CurrentCredentialMode;
        // Each mode clears the fields of the other modes, so only one mode's data is ever
        // persisted. For example, switching from Custom to Linked erases the saved username,
        // domain and password.
        switch (userSettings.PasswordstateCredentialMode)
        {
            case CredentialMode.Default:
                userSettings.PasswordstateUsername = string.Empty;
                userSettings.PasswordstateDomain = string.Empty;
                userSettings.PasswordstatePassword = string.Empty;
                userSettings.PasswordstateCredentialID = string.Empty;
                break;

            case CredentialMode.Custom:
                userSettings.PasswordstateUsername = txtUsername.Text;
                userSettings.PasswordstateDomain = txtDomain.Text;
                userSettings.PasswordstatePassword = txtPassword.Password;
                userSettings.PasswordstateCredentialID = string.Empty;
                break;

            case CredentialMode.Linked:
                userSettings.PasswordstateCredentialID = SelectedCredentialID;
                userSettings.PasswordstateUsername = string.Empty;
                userSettings.PasswordstateDomain = string.Empty;
                userSettings.PasswordstatePassword = string.Empty;
                break;
        }
    }

    protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
    {
        DataSourceManager.UserSettings.PasswordstateSaveLocation = saveLocation;
    }

    private void OnBrowse(object sender, EventArgs args)
    {
        // A null result, such as a cancelled browse, leaves the current selection unchanged.
        Connection credentialEntry = ActionManager.BrowseCredentials(Engine);
        if (credentialEntry is null)
            return;
        SelectedCredentialID = credentialEntry.ID.ToString();
    }

    /// <summary>
    /// Refreshes control states whenever the mode combo changes, so the Custom or Linked widgets
    /// follow the chosen mode.
    /// </summary>
    private void OnCredentialsModeChange(object sender, EventArgs args)
    {
        SetControlStates();
    }
}
