/*
 * A Gtk settings panel edits how a connection resolves its credentials from a KeePass database.
 * Widgets bound through builder attributes are filled from Connection.Credentials when the view is
 * built, and signal handlers then show, hide or disable groups of controls as the method,
 * always-ask-password and use-my-account-settings options change. OnClickedFindUuid builds a
 * KeePassSettings from either the account settings or the form, opens an entry picker and copies
 * the chosen entry's ID and name back into the form. SaveInConnection validates the form first,
 * then writes the values into the target connection, blanking fields that do not apply to the
 * chosen method or that account settings override.
 */
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Extensions;
using Client.Services;
using Client.Utils;
using static Client.Utils.UI;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Business.Connection;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.Utils;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.CredentialSettings;

[EditorForTypeDescriptor(typeof(KeePassCredentialResolverConnectionTypeDescriptor))]
public class KeePassCredentialSettingsView : BaseConnectionSettingsView
{
    [UI] private readonly Button butFindDatabase;
    [UI] private readonly Button butFindKeyFile;
    [UI] private readonly Button butFindUuid;
    [UI] private readonly Button butRevealPassword;
    [UI] private readonly Button butServerCredentials;


    [UI] private readonly Entry txtDatabase;
    [UI] private readonly Entry txtKeyFile;
    [UI] private readonly Entry txtUuid;

    [UI("txtName")] private readonly Entry txtName;
    /// <summary>
    /// Not filled by the builder attribute: the constructor wraps the raw builder widget of the
    /// same name together with the reveal button.
    /// </summary>
    private readonly PasswordEntry txtPassword;

    [UI] private readonly CheckButton chkUseMyAccountSettings;
    [UI] private readonly CheckButton chkOpenFromURL;
    [UI] private readonly CheckButton chkAlwaysAskPassword;
    [UI] private readonly ListStore methodStore;
    [UI] private readonly ComboBox cbMethod;
    [UI] private readonly ComboBox cbFilteringMode;
    [UI] private readonly ComboBox cbCaseSensitivity;
    [UI] private readonly Label lblPassword;
    [UI] private readonly Label lblUuid;
    [UI] private readonly Label lblName;
    [UI] private readonly Label lblFilteringMode;
    [UI] private readonly Label lblFilteringCaseSentivity;

    /// <summary>
    /// Server username and password live here from load until save; only the server credentials
    /// dialog changes them, and they are written out only when open-from-URL is on.
    /// </summary>
    private string ServerCredentialsUsername { get; set; }
    private string ServerCredentialsPassword { get; set; }

    private DefaultBoolean FilteringCaseSensitive
    {
        get
        {
            // The enum value sits in column 1 of the combo's model, read from the active row.
            cbCaseSensitivity.GetActiveIter(out var iter);
            return (DefaultBoolean)cbCaseSensitivity.Model.GetValue(iter, 1);
        }
    }
    

    private KeePassMethod CurrentMethod
    {
        get
        {
            cbMethod.GetActiveIter(out var iter);
            return (KeePassMethod)cbMethod.Model.GetValue(iter, 1);
        }
    }

    /// <summary>
    /// Fixed to Database, so the database check in CanSaveFromControl always runs and every save
    /// stores Database as the mode.
    /// </summary>
    private KeePassMode CurrentMode => KeePassMode.Database;
    
    private KeePassNameFilteringMode CurrentNameFilteringMode
    {
        get
        {
            cbFilteringMode.GetActiveIter(out var iter);
            return (KeePassNameFilteringMode)cbFilteringMode.Model.GetValue(iter, 1);
        }
    }

    // ReSharper disable once SuggestBaseTypeForParameter
    public KeePassCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        new PasswordVisibilityButton(Builder.GetRawOwnedObject(nameof(butRevealPassword)));
        // Must be assigned before SetControlStates runs, since that sets txtPassword.Password.
        txtPassword = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtPassword)), butRevealPassword);
        SetControlStates();
    }

    /// <summary>
    /// Returns the first selected filename, or null when the panel yields none; the result is read
    /// right after ShowOpenPanel returns, so only a callback run before that return can set it.
    /// </summary>
    private string OpenFileBrowser(string ext)
    {
        string selectedFile = null;

        UIManager.ShowOpenPanel(new[] { ext }, false, filenames =>
        {
            if (filenames.IsNullOrEmpty())
            {
                return;
            }

            selectedFile = filenames[0];
        });

        return selectedFile;
    }

    private void SetControlStates()
    {
        // Each combo is filled with its enum values and the predicate selects the stored one; this
        // must precede the text fields, because CurrentMethod reads cbMethod's active row.
        cbMethod.PopulateLocalized<KeePassMethod>((value) => value == Connection.Credentials.KeePassMethod);
        cbFilteringMode.PopulateLocalized<KeePassNameFilteringMode>((value) => value == Connection.Credentials.KeePassNameFilteringMode);
        cbCaseSensitivity.PopulateLocalized<DefaultBoolean>((value) => value == Connection.Credentials.KeePassNameFilteringCaseSensitive);

        txtDatabase.Text = Connection.Credentials.KeepassDatabase;
        txtPassword.Password = Connection.Credentials.KeePassPassword;
        txtKeyFile.Text = Connection.Credentials.KeepassKeyfile;
        // txtName serves both methods: with NameFiltering it holds the filter text, otherwise the
        // stored entry name.
        txtName.Text = CurrentMethod == KeePassMethod.NameFiltering ? Connection.Credentials.KeepassFilter : Connection.Credentials.KeepassName;
        txtUuid.Text = CurrentMethod == KeePassMethod.Uuid ? Connection.Credentials.KeepassUuid : string.Empty;

        chkUseMyAccountSettings.Active = Connection.Credentials.KeePassUseMyAccountSettings;
        chkAlwaysAskPassword.Active = Connection.Credentials.KeePassAlwaysAskPassword;
        // The server credentials button is shown only when the stored connection opens its
        // database from a URL.
        chkOpenFromURL.Active = butServerCredentials.Visible = Connection.Credentials.KeepassOpenFromUrl;

        ServerCredentialsPassword = Connection.Credentials.KeepassServerPassword;
        ServerCredentialsUsername = Connection.Credentials.KeepassServerUsername;
    }

    private bool CanSaveFromControl()
    {
        // Templates and default settings skip every check, so incomplete KeePass settings can be
        // saved there.
        if (IsTemplateOrDefaultSettingsMode)
        {
            return true;
        }

        if (CurrentMode == KeePassMode.Database)
        {
            if (!chkUseMyAccountSettings.Active && string.IsNullOrEmpty(txtDatabase.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ADatabaseFileMustBeSelected, txtDatabase);
                return false;
            }
        }

        // The Uuid method is checked through txtName, which is read-only in that method and set
        // together with txtUuid by OnClickedFindUuid.
        if (CurrentMethod == KeePassMethod.Uuid && string.IsNullOrEmpty(txtName.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.AKeePassEntryMustBeSelectedAndValidated);
            return false;
        }

        if (CurrentMethod == KeePassMethod.NameFiltering && string.IsNullOrEmpty(txtName.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.ANameMustBeEnteredForTheNameFilteringMethod);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns false without touching connectionToSave when validation fails; otherwise every
    /// KeePass credential field is overwritten.
    /// </summary>
    public override bool SaveInConnection(Connection connectionToSave)
    {
        if (!CanSaveFromControl())
        {
            return false;
        }

        connectionToSave.Credentials.KeePassMode = CurrentMode;
        connectionToSave.Credentials.KeePassMethod = CurrentMethod;
        connectionToSave.Credentials.KeePassUseMyAccountSettings = chkUseMyAccountSettings.Active;
        // With account settings on, the local database, password and key file are saved empty, and
        // open-from-URL and always-ask are forced false.
        connectionToSave.Credentials.KeepassDatabase = chkUseMyAccountSettings.Active ? string.Empty : txtDatabase.Text;
        connectionToSave.Credentials.KeePassPassword = chkUseMyAccountSettings.Active ? string.Empty : txtPassword.Password;
        connectionToSave.Credentials.KeepassKeyfile = chkUseMyAccountSettings.Active ? string.Empty : txtKeyFile.Text;
        connectionToSave.Credentials.KeepassOpenFromUrl = !chkUseMyAccountSettings.Active && chkOpenFromURL.Active;
        connectionToSave.Credentials.KeePassAlwaysAskPassword = !chkUseMyAccountSettings.Active && chkAlwaysAskPassword.Active;
        // Fields of the unused method are reset: for example, with NameFiltering the UUID and name
        // are saved empty, while with Uuid the filter is empty, the filtering mode is Contains and
        // case sensitivity is Default.
        connectionToSave.Credentials.KeepassUuid = CurrentMethod == KeePassMethod.Uuid ? txtUuid.Text : string.Empty;
        connectionToSave.Credentials.KeepassName = CurrentMethod == KeePassMethod.Uuid ? txtName.Text : string.Empty;
        connectionToSave.Credentials.KeePassNameFilteringMode = CurrentMethod == KeePassMethod.NameFiltering ? CurrentNameFilteringMode : KeePassNameFilteringMode.Contains;
        connectionToSave.Credentials.KeepassFilter = CurrentMethod == KeePassMethod.NameFiltering ? txtName.Text : string.Empty;
        connectionToSave.Credentials.KeePassNameFilteringCaseSensitive = CurrentMethod == KeePassMethod.NameFiltering ? FilteringCaseSensitive : DefaultBoolean.Default;

        // Uses the value just computed, so account settings also clear the server credentials.
        if (connectionToSave.Credentials.KeepassOpenFromUrl)
        {
            connectionToSave.Credentials.KeepassServerPassword = ServerCredentialsPassword;
            connectionToSave.Credentials.KeepassServerUsername = ServerCredentialsUsername;
        }
        else
        {
            connectionToSave.Credentials.KeepassServerPassword = connectionToSave.Credentials.KeepassServerUsername = string.Empty;
        }

        return true;
    }

    private void OnClickedFindDatabase(object sender, System.EventArgs args)
    {
        // A null result from the file browser keeps the current text.
        txtDatabase.Text = OpenFileBrowser("kdbx") ?? txtDatabase.Text;
    }

    private void OnClickedFindKeyFile(object sender, System.EventArgs args)
    {
        // The key file browser uses "*" as its extension, while the database browser passes
        // "kdbx".
        txtKeyFile.Text = OpenFileBrowser("*") ?? txtKeyFile.Text;
    }

    /// <summary>
    /// Only hides the password controls; the typed password stays in txtPassword and is still
    /// saved.
    /// </summary>
    private void OnToggledAlwaysAskPassword(object sender, System.EventArgs args)
    {
        txtPassword.Visible = !chkAlwaysAskPassword.Active;
        butRevealPassword.Visible = !chkAlwaysAskPassword.Active;
        lblPassword.Visible = !chkAlwaysAskPassword.Active;
    }

    /// <summary>
    /// Switching method reloads txtName and, for Uuid, txtUuid from the stored connection rather
    /// than from the form.
    /// </summary>
    private void OnMethodChanged(object sender, System.EventArgs args)
    {
        var method = CurrentMethod;

        switch (method)
        {
            case KeePassMethod.Uuid:
                // Switching method reloads txtName and txtUuid from the stored connection, so text
                // typed or picked since is lost.
                txtName.Text = Connection.Credentials.KeepassName;
                txtUuid.Text = Connection.Credentials.KeepassUuid;
                lblUuid.Visible = txtUuid.Visible = butFindUuid.Visible = lblName.Visible = txtName.Visible = true;
                lblFilteringMode.Visible = cbFilteringMode.Visible = false;
                // In Uuid mode the name is not editable, since it comes from the entry picker
                // along with the UUID.
                txtName.IsEditable = lblFilteringCaseSentivity.Visible = cbCaseSensitivity.Visible = false;
                break;
            case KeePassMethod.NameFiltering:
                txtName.Text = Connection.Credentials.KeepassFilter;
                lblUuid.Visible = txtUuid.Visible = butFindUuid.Visible = false;
                lblFilteringMode.Visible = cbFilteringMode.Visible = lblName.Visible = txtName.Visible = txtName.IsEditable = cbCaseSensitivity.Visible = lblFilteringCaseSentivity.Visible = true;
                break;
            // Undefined hides every name and UUID control; a method with no case here leaves
            // visibility as it was.
            case KeePassMethod.Undefined:
                lblUuid.Visible = txtUuid.Visible = butFindUuid.Visible = false;
                lblFilteringMode.Visible = cbFilteringMode.Visible = lblName.Visible = txtName.Visible = txtName.IsEditable = cbCaseSensitivity.Visible = lblFilteringCaseSentivity.Visible = false;
                break;
        }
    }

    /// <summary>
    /// Opens the KeePass entry picker with settings taken either from the account settings or from
    /// the form, and on success fills txtUuid and txtName.
    /// </summary>
    private void OnClickedFindUuid(object sender, System.EventArgs args)
    {
        KeePassSettings accountSettings;

        if (chkUseMyAccountSettings.Active)
        {
            var userSettings = MyAccountSettingsManager.GetUserSettings(Engine, Engine.Context.UserSettings.KeePassSaveLocation);

            // With no account database filename set, the account settings dialog is opened; if it
            // returns false the lookup stops.
            if (string.IsNullOrEmpty(userSettings.KeePassFilename) && !Kernel.UIService.ShowMyAccountSettings(Engine, MyAccountSettingsType.KeePass))
            {
                return;
            }

            // Read again so that changes made in the dialog just shown are used.
            userSettings = MyAccountSettingsManager.GetUserSettings(Engine, Engine.Context.UserSettings.KeePassSaveLocation);

            accountSettings = new KeePassSettings()
            {
                Database = VariableManager.ExpandVariables(userSettings.KeePassFilename),
                Keyfile = VariableManager.ExpandVariables(userSettings.KeePassKeyfile),
                ServerPassword = userSettings.KeePassServerPassword,
                ServerUsername = userSettings.KeePassServerUsername,
                Password = userSettings.KeePassPassword,
                OpenFromUrl = userSettings.KeePassOpenFromUrl
            };
        }
        else
        {
            var password = txtPassword.Password;

            // With always-ask on, the stored password is replaced by a prompted one; an empty or
            // cancelled prompt ends the lookup.
            if (chkAlwaysAskPassword.Active)
            {
                var passwordAsk = Kernel.UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_KeePass, ImageResources.GetSvgLargeImage(SvgNames.Keepass), null, null, true);

                if (string.IsNullOrEmpty(passwordAsk))
                {
                    return;
                }

                password = passwordAsk;
            }

            accountSettings = new KeePassSettings()
            {
                Database = VariableManager.ExpandVariables(txtDatabase.Text),
                Keyfile = VariableManager.ExpandVariables(txtKeyFile.Text),
                ServerPassword = ServerCredentialsPassword,
                ServerUsername = ServerCredentialsUsername,
                Password = password,
                OpenFromUrl = chkOpenFromURL.Active
            };
        }

        var selected = Kernel.UIService.ShowSelectKeePassEntry(accountSettings);

        // Cancelling or returning no entry leaves both fields unchanged.
        if (selected.Canceled || selected.KeePassAccount == null)
        {
            return;
        }

        txtUuid.Text = selected.KeePassAccount.ID;
        txtName.Text = selected.KeePassAccount.Name;
    }

    private void OnToggledUseMyAccountSettings(object sender, System.EventArgs args)
    {
        // Despite the name, this value drives Sensitive, not Visible: the local database controls
        // are greyed out while account settings are used.
        var visibility = !chkUseMyAccountSettings.Active;

        txtDatabase.Sensitive =
            butFindDatabase.Sensitive =
            txtPassword.Sensitive =
            chkAlwaysAskPassword.Sensitive =
            butRevealPassword.Sensitive =
            txtKeyFile.Sensitive =
            butFindKeyFile.Sensitive =
            chkOpenFromURL.Sensitive =
            butServerCredentials.Sensitive = visibility;
    }

    private void OnToggledOpenFromUrl(object sender, System.EventArgs args)
    {
        // Only shows or hides the button; stored server credentials are kept until save decides
        // whether to write them.
        butServerCredentials.Visible = chkOpenFromURL.Active;
    }

    private void OnClickedServerCredentials(object sender, System.EventArgs args)
    {
        // The dialog is prefilled with the current server credentials; cancelling keeps them, and
        // accepted values are held only in the properties until SaveInConnection.
        var login = Kernel.UIService.ShowLoginUsernamePassword(Engine, ServerCredentialsUsername, ServerCredentialsPassword, UIResources.lblCredentials, ImageResources.GetSvgLargeImage(SvgNames.Keepass));

        if (login.Cancel)
        {
            return;
        }

        ServerCredentialsPassword = login.Password;
        ServerCredentialsUsername = login.UserName;
    }
}
