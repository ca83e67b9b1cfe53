/*
 * Drives a Gtk editor for a Dropbox connection data source, filling its widgets from a
 * DropBoxConnectionDataSource and writing them back on Save. Before loading, the constructor reads
 * Dropbox's local info.json to offer synced folder paths, so that a stored LocalPath can match one
 * of them. The selected mode decides which widgets SetControlStates shows: Email mode uses account
 * validation, other modes use a local folder whose full file path is rebuilt as the user types.
 * The userToken and refreshToken fields hold the validation result between the validate or clear
 * handlers and Save, which copies them to the data source.
 */
using System;

using Gtk;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Newtonsoft.Json.Linq;

using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;

namespace Client.Views.DataSources;

public class DropboxConnectionView : BgalvoTecSourceView
{
    /// <summary>
    /// Combo box model columns: LocalPath looks up and matches entries by the name column.
    /// </summary>
    private const int COMBOBOX_COLUMN_NAME = 0;
    private const int COMBOBOX_COLUMN_VALUE = 1;

    [UI] private readonly Notebook notebook = null;
    [UI] private readonly Image imgGeneral = null;
    [UI] private readonly Box boxValidation = null;
    [UI] private readonly Label lblEmail = null;
    [UI] private readonly Label lblStatus = null;
    [UI] private readonly Label lblAccountStatus = null;
    [UI] private readonly Label lblLocalPath = null;
    [UI] private readonly Label lblFullLocalPath = null;
    [UI] private readonly Label lblMasterKey = null;
    [UI] private readonly Entry txtName = null;
    [UI] private readonly Entry txtEmail = null;
    [UI] private readonly Entry txtFullLocalPath = null;
    [UI] private readonly Entry txtDropBoxDirectory = null;
    [UI] private readonly Entry txtFilename = null;
    [UI] private readonly ComboBox cbDropBoxMode = null;
    [UI] private readonly ComboBox cbLocalPath = null;
    [UI] private readonly CheckButton ckbAlwaysAskMasterKey = null;
    [UI] private readonly CheckButton ckbCompressDatabaseFile = null;
    [UI] private readonly Button btnValidateDropBox = null;
    [UI] private readonly Button butClearValidation = null;
    /// <summary>
    /// Not bound through the UI attribute; the constructor wraps the raw builder object, so this is
    /// set even when the constructor returns early.
    /// </summary>
    private readonly PasswordEntry txtMasterKey = null;
    [UI] private readonly Image imgAdvanced = null;
    [UI] private readonly CheckButton chkUseCurrentDropBoxSessionIfAvailable = null;
    [UI] private readonly CheckButton chkAlwaysAskForConfirmation = null;
    [UI] private readonly CheckButton ckbDisableRevealPassword = null;
    [UI] private readonly CheckButton ckbAllowOfflineMode = null;
    [UI] private readonly SpinButton sbAutoRefresh = null;
    [UI] private readonly Button btnManageCache = null;

    /// <summary>
    /// Working copies of the Dropbox tokens, loaded from the data source, replaced by validation,
    /// nulled by clearing and written back in Save unless always-ask-for-confirmation is checked.
    /// </summary>
    private string userToken;
    private string refreshToken;

    /// <summary>
    /// If the base leaves ConnectionDataSource null, the view returns before translating and
    /// loading, so no field is filled; the master key entry is still made, as the check box
    /// handlers use it.
    /// </summary>
    public DropboxConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly) : base(dataSource)
    {
        this.txtMasterKey = new PasswordEntry(Builder.GetRawOwnedObject("txtMasterKey"));

        if (ConnectionDataSource == null)
        {
            return;
        }

        this.Translate();

        if (isReadOnly)
        {
            this.SetReadOnly();
        }

        // Local paths must be listed before LoadDataSource sets LocalPath, otherwise a stored path
        // that Dropbox reports would not be found and would be appended again as a separate entry.
        this.LoadLocalPaths();
        this.LoadDataSource(dataSource);
    }

    private DropboxMode DropboxMode => this.cbDropBoxMode.GetSelectedValue<DropboxMode>();

    private string LocalPath
    {
        // No selection yields an empty string rather than null, so callers can pass it straight to
        // string checks and Path.Combine.
        get => this.cbLocalPath.GetSelectedValue<string>() ?? string.Empty;
        set
        {
            // Null or empty clears the selection by setting Active to -1 instead of adding a blank
            // entry.
            if (string.IsNullOrEmpty(value))
            {
                this.cbLocalPath.Active = -1;
                return;
            }

            if (!this.cbLocalPath.SelectValue(value, COMBOBOX_COLUMN_NAME))
            {
                // The value is maybe not in the list, so go with the given value
                this.cbLocalPath.SetActiveIter(this.cbLocalPath.AppendValues(value));
            }
        }
    }

    #region BgalvoTecSourceView

    public override void Save()
    {
        base.Save();

        // Nothing but the base fields is saved when the source is not a Dropbox one.
        if (this.ConnectionDataSource is not DropBoxConnectionDataSource dataSource)
        {
            return;
        }

        // Validation screen
        if (!this.chkAlwaysAskForConfirmation.Active)
        {
            dataSource.UserToken = this.userToken;
            dataSource.RefreshToken = this.refreshToken;
        }
        else
        {
            // When confirmation is always asked, no credentials are kept, so any token from an
            // earlier validation is dropped along with the user secret.
            dataSource.UserToken = string.Empty;
            dataSource.UserSecret = string.Empty;
            dataSource.RefreshToken = string.Empty;
        }

        var dropBoxMode = this.DropboxMode;

        // General
        dataSource.Mode = dropBoxMode;
        dataSource.Name = this.txtName.Text;
        dataSource.FileName = this.txtFilename.Text;
        dataSource.Directory = this.txtDropBoxDirectory.Text;
        // Only the field of the selected mode is kept; the other is stored empty, e.g. in Email
        // mode LocalPath is saved as an empty string even if a folder is still selected.
        dataSource.LocalPath = dropBoxMode == DropboxMode.LocalPath ? this.LocalPath : string.Empty;
        dataSource.Email = dropBoxMode == DropboxMode.Email ? this.txtEmail.Text : string.Empty;
        dataSource.AutoRefreshInterval = (int) this.sbAutoRefresh.Value;
        dataSource.AlwaysAskForPassword = this.chkAlwaysAskForConfirmation.Active;
        dataSource.OfflineMode = this.ckbAllowOfflineMode.Active ? OfflineMode.Enabled : OfflineMode.Disabled;
        dataSource.DisableRevealPassword = this.ckbDisableRevealPassword.Active;

        // Advanced
        dataSource.UseCurrentDropBoxSession = this.chkUseCurrentDropBoxSessionIfAvailable.Active;
        dataSource.CompressContent = this.ckbCompressDatabaseFile.Active;
        dataSource.PromptForMasterKeyPassword = this.ckbAlwaysAskMasterKey.Active;
        // An empty stored password goes with prompting for the master key; the typed password is
        // saved only when prompting is off.
        dataSource.MasterKeyPassword = this.ckbAlwaysAskMasterKey.Active ? string.Empty : this.txtMasterKey.Password;
    }

    /// <summary>
    /// Checks run in order and the first failure shows its message and returns false, so at most
    /// one message appears per call.
    /// </summary>
    public override bool ValidateDataSource()
    {
        // General Tab
        if (string.IsNullOrWhiteSpace(this.txtName.Text))
        {
            UIManager.ShowValidationErrorMessage(MsgResources.TheNameIsRequired, this.txtName);
            return false;
        }

        if (string.IsNullOrEmpty(this.txtFilename.Text))
        {
            UIManager.ShowValidationErrorMessage(MsgResources.TheFilenameIsRequired, this.txtFilename);
            return false;
        }

        // An email is needed only in Email mode and only when tokens are to be kept, i.e.
        // confirmation is not always asked.
        if (string.IsNullOrEmpty(this.txtEmail.Text) && !this.chkAlwaysAskForConfirmation.Active && this.DropboxMode == DropboxMode.Email)
        {
            UIManager.ShowValidationErrorMessage(MsgResources.YourDropboxAccountEmailIsRequired, this.txtEmail);
            return false;
        }

        if (string.IsNullOrEmpty(this.LocalPath) && this.DropboxMode == DropboxMode.LocalPath)
        {
            UIManager.ShowValidationErrorMessage(MsgResources.TheLocalPathIsRequired, this.cbLocalPath);
            return false;
        }

        // Comes after the empty check, so an empty path gets the required message rather than the
        // folder not found one.
        if (!System.IO.Directory.Exists(this.LocalPath) && this.DropboxMode == DropboxMode.LocalPath)
        {
            UIManager.ShowValidationMessage(MsgResources.UnableToFindTheLocalPathFolder);
            return false;
        }

        return true;
    }

    #endregion

    #region Private methods

    private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
    {
        this.ConnectionDataSource = connectionDataSource;

        this.imgGeneral.Pixbuf = ImageResources.GetSectionImage(SvgNames.DropBox).ToPixbuf();
        this.imgAdvanced.Pixbuf = ImageResources.GetSectionImage(SvgNames.DropBox).ToPixbuf();

        if (this.ConnectionDataSource is DropBoxConnectionDataSource ds)
        {
            this.userToken = ds.UserToken;
            this.refreshToken = ds.RefreshToken;

            // General
            this.txtName.Text = ds.Name;
            this.txtFilename.Text = ds.FileName;
            this.txtDropBoxDirectory.Text = ds.Directory;
            this.txtEmail.Text = ds.Email;
            this.LocalPath = ds.LocalPath;
            this.sbAutoRefresh.Value = ds.AutoRefreshInterval;
            this.chkAlwaysAskForConfirmation.Active = ds.AlwaysAskForPassword;
            this.ckbAllowOfflineMode.Active = ds.OfflineMode == OfflineMode.Enabled;
            this.ckbDisableRevealPassword.Active = ds.DisableRevealPassword;

            // Advanced
            this.chkUseCurrentDropBoxSessionIfAvailable.Active = ds.UseCurrentDropBoxSession;
            this.ckbCompressDatabaseFile.Active = ds.CompressContent;

            // A stored Browser mode is preselected as LocalPath.
            this.cbDropBoxMode.PopulateLocalized<DropboxMode>(ds.Mode == DropboxMode.Browser ? DropboxMode.LocalPath : ds.Mode, new[] { DropboxMode.Browser });

            this.ckbAlwaysAskMasterKey.Active = ds.PromptForMasterKeyPassword;
            this.txtMasterKey.Password = ds.MasterKeyPassword;
        }
        else // For Display Phase
        {
            this.txtName.Text = string.Empty;
            this.txtFilename.Text = string.Empty;
            this.txtDropBoxDirectory.Text = string.Empty;
            this.txtEmail.Text = string.Empty;
            this.LocalPath = string.Empty;

            // With no Dropbox source, prompting for the master key starts on, which
            // SetControlStates then uses to disable the password entry.
            this.ckbAlwaysAskMasterKey.Active = true;
            this.txtMasterKey.Password = string.Empty;
        }

        // Runs last so visibility and status text reflect the values just loaded.
        this.SetControlStates();
    }

    private void LoadLocalPaths()
    {
        static string ProcessPath(string path)
        {
            return VariableManager.ExpandEnvironmentVariables(path);
        }

        string content = string.Empty;
        // Reads the info.json file in the user's profile .dropbox folder; if it is missing or
        // empty the combo box gets no entries.
        string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dropbox", "info.json");
        if (System.IO.File.Exists(path))
        {
            content = System.IO.File.ReadAllText(path);
        }

        if (string.IsNullOrEmpty(content))
        {
            return;
        }

        try
        {
            var info = JObject.Parse(content);

            // Up to two entries are added, the personal path then the business path, each only if
            // its path key exists; environment variables in them are expanded first.
            var personalInfo = info["personal"]?["path"];
            if (personalInfo != null)
            {
                this.cbLocalPath.Model.AppendValues(ProcessPath(personalInfo.Value<string>()));
            }

            var businessInfo = info["business"]?["path"];
            if (businessInfo != null)
            {
                this.cbLocalPath.Model.AppendValues(ProcessPath(businessInfo.Value<string>()));
            }
        }
        catch (Exception e)
        {
            LogManager.LogSilentError(e);
        }
    }

    private void SetControlStates()
    {
        // Email mode shows the email and validation widgets; every other mode shows the local path
        // widgets instead.
        bool isEmailMode = this.DropboxMode == DropboxMode.Email;
        this.lblStatus.Visible = isEmailMode;
        this.lblAccountStatus.Visible = isEmailMode;
        this.lblEmail.Visible = isEmailMode;
        this.txtEmail.Visible = isEmailMode;
        this.boxValidation.Visible = isEmailMode;
        this.chkAlwaysAskForConfirmation.Visible = isEmailMode;

        this.lblLocalPath.Visible = !isEmailMode;
        this.cbLocalPath.Visible = !isEmailMode;
        this.lblFullLocalPath.Visible = !isEmailMode;
        this.txtFullLocalPath.Visible = !isEmailMode;

        this.btnValidateDropBox.Sensitive = !this.chkAlwaysAskForConfirmation.Active;
        this.butClearValidation.Sensitive = !this.chkAlwaysAskForConfirmation.Active;

        if (this.chkAlwaysAskForConfirmation.Active)
        {
            this.lblAccountStatus.Text = MsgResources.NoValidationRequired;
        }
        else
        {
            this.lblAccountStatus.Text = string.IsNullOrEmpty(this.userToken) ? MsgResources.TheAccountNotValidatedYet : string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, this.txtEmail.Text);
        }

        // Exactly one of the validate and clear buttons is visible, chosen by whether a user token
        // is held.
        this.btnValidateDropBox.Visible = string.IsNullOrEmpty(this.userToken);
        this.butClearValidation.Visible = !string.IsNullOrEmpty(this.userToken);

        // The cache button appears only when offline mode is checked and the global options use
        // the system cache engine.
        this.btnManageCache.Visible = this.ckbAllowOfflineMode.Active && OptionManager.Options.OfflineEngineType == OfflineEngineType.UseSystemCache;

        this.txtMasterKey.Sensitive = !this.ckbAlwaysAskMasterKey.Active;
        this.lblMasterKey.Sensitive = this.txtMasterKey.Sensitive;
    }

    private void SetFullLocalPath()
    {
        if (this.cbDropBoxMode.GetSelectedValue<DropboxMode>() != DropboxMode.LocalPath)
        {
            this.txtFullLocalPath.Text = string.Empty;
            return;
        }

        // The directory is trimmed of separators because Path.Combine drops earlier parts when a
        // later one is rooted; e.g. "/home/u/Dropbox", "/Shared/" and "db.rdm" give
        // "/home/u/Dropbox/Shared/db.rdm" instead of "/Shared/db.rdm".
        this.txtFullLocalPath.Text = System.IO.Path.Combine(this.LocalPath, this.txtDropBoxDirectory.Text.Trim(System.IO.Path.DirectorySeparatorChar), this.txtFilename.Text);
    }
    #endregion

    #region Events

    private void OnAlwaysAskConfirmation(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnAlwaysAskMasterKeyCheck(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private async void OnValidateDropBoxClicked(object sender, EventArgs args)
    {
        if (this.ConnectionDataSource is not DropBoxConnectionDataSource ds)
        {
            return;
        }

        // Keeps exchanging the refresh token for new tokens until the user token validates; an
        // empty token from the exchange ends validation with no message, leaving the view fields
        // already set to the empty result.
        while (!DropBoxConnectionDataSource.ValidateAccessToken(ds.UserToken))
        {
            (ds.UserToken, ds.RefreshToken) = DropBoxManager.GetTokenInfo(this.Engine, ds.RefreshToken);
            this.userToken = ds.UserToken;
            this.refreshToken = ds.RefreshToken;

            if (string.IsNullOrEmpty(ds.UserToken))
            {
                return;
            }
        }

        Dropbox.Api.Users.FullAccount account;
        try
        {
            // Uses the validated token to read the account, whose email then fills the email
            // field; any failure shows its message and leaves the email unchanged.
            account = await DropBoxManager.GetDropBoxClient(ds.UserToken).Users.GetCurrentAccountAsync();
        }
        catch (Exception ex)
        {
            UIManager.ShowValidationMessage(ex.Message);
            return;
        }
        this.txtEmail.Text = account.Email;
        this.SetControlStates();
    }

    private void OnClearValidation(object sender, EventArgs args)
    {
        this.userToken = null;
        this.refreshToken = null;
        this.txtEmail.Text = string.Empty;

        // Unlike Save, clearing writes empty tokens to the data source at once, not only to the
        // view fields.
        if (this.ConnectionDataSource is DropBoxConnectionDataSource ds)
        {
            ds.UserToken = string.Empty;
            ds.UserSecret = string.Empty;
            ds.RefreshToken = string.Empty;
        }

        this.SetControlStates();
    }

    private void OnLocalPathChanged(object sender, EventArgs args)
    {
        this.SetFullLocalPath();
    }

    private void OnManageCache(object sender, EventArgs args)
    {
        Kernel.ActionService.DiagnoseOfflineCache(this.ConnectionDataSource);
    }

    private void OnModeValueChanged(object sender, EventArgs args)
    {
        this.SetControlStates();
        this.SetFullLocalPath();
    }

    private void OnTxtDropBoxDirectoryChanged(object sender, EventArgs args)
    {
        this.SetFullLocalPath();
    }

    private void OnTxtFileNameChanged(object sender, EventArgs args)
    {
        this.SetFullLocalPath();
    }

    #endregion
}
