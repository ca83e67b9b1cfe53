/*
 * Edits the Passwordstate credential settings of a connection in a GTK form, loading stored values
 * into the widgets and writing them back on save. The constructor wraps the password entry and
 * calls LoadSettings, which fills the widgets and also copies the selected list and entry into
 * private fields that track the current choice by ID and name. Browse, refresh and clear handlers
 * change that selection through SetPasswordList and SetPassword, which keep the fields, text boxes
 * and list image consistent. The Credentials property builds a fresh credentials object from the
 * form, so lookups made before saving use the unsaved server, mode and login values.
 * SaveInConnection validates first and then copies everything into the target connection.
 */
namespace Client.Views.Connections.CredentialSettings
{
    using System;
    using Daldevel.Drawing;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;
    using Client.Utils;
    using Client.Views.Controls;
    using Client.Windows.Select;
    using Gdk;
    using Gtk;

    // ReSharper disable InconsistentNaming

    [EditorForTypeDescriptor(typeof(PasswordstateCredentialResolverConnectionTypeDescriptor))]
    public class PasswordStateCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Variables

        /// <summary>
        /// Model column of the API mode combo that holds the PasswordStateApiMode value; every
        /// place that reads the selected mode casts the value from this column.
        /// </summary>
        private const int COLUMN_APIMODE_VALUE = 1;

        [Builder.Object] private readonly Button butRefreshPassword;
        [Builder.Object] private readonly Button butSelectPassword;
        [Builder.Object] private readonly Button butSelectPasswordList;
        [Builder.Object] private readonly Button butRefreshPasswordList;
        [Builder.Object] private readonly ComboBox cbAPIMode;
        [Builder.Object] private readonly CheckButton chkUseMyAccount;
        [Builder.Object] private readonly CheckButton chkUseDefaultCreds;
        [Builder.Object] private readonly CheckButton chkAlwaysPromptList;
        [Builder.Object] private readonly Entry txtWebURL;
        [Builder.Object] private readonly Entry txtAPIKey;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtPasswordList;
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Grid gridAPIKey;
        [Builder.Object] private readonly Grid gridIntegrated;
        [Builder.Object] private readonly Gtk.Image imgPasswordList;
        [Builder.Object] private readonly SizeGroup groupWinLogon;
        [Builder.Object] private readonly SizeGroup groupAPIKey;
        [Builder.Object] private readonly SizeGroup groupMyAccount;
        [Builder.Object] private readonly SpinButton sbPort;
        [Builder.Object] private readonly Stack stackAPIMode;
        /// <summary>
        /// Created in the constructor rather than bound by the builder, since it wraps the raw
        /// entry together with its show-password button.
        /// </summary>
        private readonly PasswordEntry txtWindowsPassword;

        /// <summary>
        /// Custom list image as stored in the credentials; it is loaded from the connection,
        /// replaced when a list with an ID other than -1 is chosen, and written back on save.
        /// </summary>
        private string Base64Image { get; set; }

        /// <summary>
        /// Builds a new CredentialsConnection from the current widget values on each read, for the
        /// readers and selection windows that must query the server before anything is saved.
        /// Returns null when no API mode is selected in the combo.
        /// </summary>
        private CredentialsConnection Credentials
        {
            get
            {
                var credentials = new CredentialsConnection();

                if (!this.cbAPIMode.GetActiveIter(out var iter))
                    return null;

                credentials.PasswordstateAPIMode = (PasswordStateApiMode)this.cbAPIMode.Model.GetValue(iter, COLUMN_APIMODE_VALUE);
                credentials.PasswordstatePort = (int)this.sbPort.ValueAsInt;
                credentials.PasswordstateWebUrl = this.txtWebURL.Text;
                credentials.PasswordstateAPIKey = this.txtAPIKey.Text;
                credentials.PasswordstateUsername = this.txtUsername.Text;
                credentials.PasswordstateDomain = this.txtDomain.Text;
                credentials.PasswordstatePassword = this.txtWindowsPassword.Password;
                credentials.PasswordstatePasswordListName = this.passwordstatePasswordListName;
                credentials.PasswordstatePasswordListID = this.passwordstatePasswordListID;
                credentials.PasswordstatePasswordName = this.passwordstatePasswordName;
                credentials.PasswordstatePasswordID = this.passwordstatePasswordID;
                // These two lines overwrite the names set a few lines above: with always-prompt on
                // both become empty, otherwise the text box contents are used.
                credentials.PasswordstatePasswordListName = this.chkAlwaysPromptList.Active ? string.Empty : this.txtPasswordList.Text;
                credentials.PasswordstatePasswordName = this.chkAlwaysPromptList.Active ? string.Empty : this.txtPassword.Text;
                credentials.PasswordStateUseDefaultCredentials = this.chkUseDefaultCreds.Active;
                credentials.PasswordstateUseMyAccountSettings = this.chkUseMyAccount.Active;
                credentials.PromptForCredential = this.chkAlwaysPromptList.Active;

                return credentials;
            }
        }

        private Daldevel.Drawing.Image passwordListImage;

        /// <summary>
        /// Server, port and key from the last key type query, with its result, so
        /// VerifyIsPasswordListKey reuses the answer until one of those three inputs changes.
        /// </summary>
        private CredentialsConnection lastKeyCheckCredential;
        /// <summary>
        /// Starts as true, the same value returned when the key check throws.
        /// </summary>
        private bool lastKeyCheckValue = true;

        private string passwordstatePasswordListName;
        /// <summary>
        /// -1 stands for no list selected, both in LoadSettings, which hides the list image, and in
        /// SetPasswordList.
        /// </summary>
        private int passwordstatePasswordListID;
        private string passwordstatePasswordName;
        /// <summary>
        /// -1 stands for no entry selected; SetPassword and the clear handlers reset it to that
        /// value.
        /// </summary>
        private int passwordstatePasswordID;

        #endregion

        #region Constructors

        public PasswordStateCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            // LoadSettings runs only after txtWindowsPassword exists, because it assigns the
            // stored password to it.
            var pwdVisibilityButton = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butWindowsPassword"));
            this.txtWindowsPassword = new PasswordEntry(Builder.GetRawOwnedObject(nameof(this.txtWindowsPassword)), Builder.GetObject("butWindowsPassword") as Button)
            {
                TouchConnection = Connection
            };

            this.LoadSettings();
        }

        #endregion

        #region Accessors

        private string Url
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(this.txtWebURL.Text))
                        return string.Empty;

                    var url = $"{this.txtWebURL.Text}:{this.sbPort.ValueAsInt}";
                    Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out _);
                    return url;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Returns false and leaves the connection unchanged when validation fails or no API mode
        /// is selected; otherwise copies every setting and returns true.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!this.ValidateSettings())
                return false;

            if (!this.cbAPIMode.GetActiveIter(out var iter))
                return false;

            connectionToSave.Credentials.PasswordstateAPIMode = (PasswordStateApiMode)this.cbAPIMode.Model.GetValue(iter, COLUMN_APIMODE_VALUE);
            connectionToSave.Credentials.PasswordstatePort = (int)this.sbPort.ValueAsInt;
            connectionToSave.Credentials.PasswordstateWebUrl = this.txtWebURL.Text;
            connectionToSave.Credentials.PasswordstateAPIKey = this.txtAPIKey.Text;
            connectionToSave.Credentials.PasswordstateUsername = this.txtUsername.Text;
            connectionToSave.Credentials.PasswordstateDomain = this.txtDomain.Text;
            connectionToSave.Credentials.PasswordstatePassword = this.txtWindowsPassword.Password;
            // With always-prompt on, the stored list and entry are dropped through the same
            // setters the clear actions use, so the fields written below hold -1 and empty names.
            if (this.chkAlwaysPromptList.Active)
            {
                this.SetPassword(null);
                this.SetPasswordList(null);
            }
            connectionToSave.Credentials.PasswordstatePasswordListName = this.chkAlwaysPromptList.Active ? string.Empty : this.txtPasswordList.Text;
            connectionToSave.Credentials.PasswordstatePasswordName = this.chkAlwaysPromptList.Active ? string.Empty : this.txtPassword.Text;
            connectionToSave.Credentials.PasswordStateUseDefaultCredentials = this.chkUseDefaultCreds.Active;
            connectionToSave.Credentials.PasswordstateUseMyAccountSettings = this.chkUseMyAccount.Active;
            connectionToSave.Credentials.PromptForCredential = this.chkAlwaysPromptList.Active;

            // Written last, so the saved list and entry names come from the fields tracked by
            // SetPasswordList and SetPassword, replacing the text box values assigned just above.
            connectionToSave.Credentials.PasswordstatePasswordListName = this.passwordstatePasswordListName;
            connectionToSave.Credentials.PasswordstatePasswordListID = this.passwordstatePasswordListID;
            connectionToSave.Credentials.PasswordstatePasswordName = this.passwordstatePasswordName;
            connectionToSave.Credentials.PasswordstatePasswordID = this.passwordstatePasswordID;
            connectionToSave.Credentials.PasswordstatePasswordListCustomImage = this.Base64Image;

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills the widgets and the tracking fields from the connection being edited. The list
        /// image is converted from the stored custom image only when the stored list ID is not -1;
        /// otherwise it is hidden.
        /// </summary>
        private void LoadSettings()
        {
            this.sbPort.Value = Connection.Credentials.PasswordstatePort;
            this.txtWebURL.Text = Connection.Credentials.PasswordstateWebUrl;
            this.txtAPIKey.Text = Connection.Credentials.PasswordstateAPIKey;
            this.txtUsername.Text = Connection.Credentials.PasswordstateUsername;
            this.txtDomain.Text = Connection.Credentials.PasswordstateDomain;
            this.txtWindowsPassword.Password = Connection.Credentials.PasswordstatePassword;
            this.txtPasswordList.Text = Connection.Credentials.PasswordstatePasswordListName;
            this.txtPassword.Text = Connection.Credentials.PasswordstatePasswordName;
            this.chkUseDefaultCreds.Active = Connection.Credentials.PasswordStateUseDefaultCredentials;
            this.chkUseMyAccount.Active = Connection.Credentials.PasswordstateUseMyAccountSettings;
            this.chkAlwaysPromptList.Active = Connection.Credentials.PromptForCredential;

            this.passwordstatePasswordListName = Connection.Credentials.PasswordstatePasswordListName;
            this.passwordstatePasswordListID = Connection.Credentials.PasswordstatePasswordListID;
            this.passwordstatePasswordName = Connection.Credentials.PasswordstatePasswordName;
            this.passwordstatePasswordID = Connection.Credentials.PasswordstatePasswordID;
            this.Base64Image = Connection.Credentials.PasswordstatePasswordListCustomImage;

            if (Connection.Credentials.PasswordstatePasswordListID == -1)
            {
                this.passwordListImage = null;
                this.imgPasswordList.Visible = false;
            }
            else
            {
                this.passwordListImage = RDMPasswordList.ConvertImage(Connection.Credentials.PasswordstatePasswordListCustomImage);
                this.imgPasswordList.Pixbuf = this.passwordListImage.ToPixbuf();
                this.imgPasswordList.Visible = true;
            }

            // Fills the API mode combo, passing a predicate that matches the stored mode.
            WidgetUtils.PopulateLocalized<PasswordStateApiMode>(cbAPIMode, (value) => value == Connection.Credentials.PasswordstateAPIMode);
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// A null result from the generator keeps the current password.
        /// </summary>
        private void OnShowPasswordGenerator(object sender, EventArgs args)
        {
            this.txtWindowsPassword.Password = UIManager.ShowPasswordGenerator(this.Engine, inPasswordEntryField: true) ?? this.txtWindowsPassword.Password;
        }

        /// <summary>
        /// Selects a password entry, or clears the selection when given null or an entry whose ID
        /// is -1. The entry's string form serves both as the tracked name and the displayed text.
        /// </summary>
        private void SetPassword(RDMPassword password)
        {
            if (password == null || password.PasswordID == -1)
            {
                this.passwordstatePasswordID = -1;
                this.passwordstatePasswordName = string.Empty;
                this.txtPassword.Text = string.Empty;
            }
            else
            {
                this.passwordstatePasswordID = password.PasswordID;
                this.passwordstatePasswordName = password.ToString();
                this.txtPassword.Text = password.ToString();
            }
        }

        /// <summary>
        /// Selects a password list and keeps the dependent entry selection consistent. Null clears
        /// the list, the entry and the image. A list whose ID differs from the current one, or is
        /// -1, clears the entry; for example, current list 5 and a picked list 5 keep the entry,
        /// while a picked list 7 clears it.
        /// </summary>
        private void SetPasswordList(RDMPasswordList passwordList)
        {
            if (passwordList == null)
            {
                this.passwordstatePasswordListID = -1;
                this.passwordstatePasswordListName = string.Empty;
                this.passwordListImage = null;

                this.passwordstatePasswordID = -1;
                this.passwordstatePasswordName = string.Empty;

                this.txtPasswordList.Text = string.Empty;
                this.txtPassword.Text = string.Empty;
                this.imgPasswordList.Pixbuf = null;
                this.imgPasswordList.Visible = false;
            }
            else
            {
                if (this.passwordstatePasswordListID != passwordList.PasswordListID || passwordList.PasswordListID == -1)
                {
                    this.passwordstatePasswordID = -1;
                    this.passwordstatePasswordName = string.Empty;
                }

                // The list fields are reset first so a list with ID -1 leaves no selection; they
                // are filled again only for a real list.
                this.passwordstatePasswordListID = -1;
                this.passwordstatePasswordListName = string.Empty;
                this.passwordListImage = null;

                if (passwordList.PasswordListID != -1)
                {
                    this.passwordstatePasswordListID = passwordList.PasswordListID;
                    this.passwordstatePasswordListName = passwordList.ToString();

                    // Also writes the image into the connection being edited, not only into the
                    // field that SaveInConnection copies.
                    Connection.Credentials.PasswordstatePasswordListCustomImage = passwordList.CustomImage;
                    this.Base64Image = passwordList.CustomImage;
                    this.passwordListImage = passwordList.Image;

                    this.txtPasswordList.Text = passwordList.ToString();
                    this.imgPasswordList.Pixbuf = this.passwordListImage.ToPixbuf();
                    this.imgPasswordList.Visible = true;
                }
            }
        }

        /// <summary>
        /// Asks the server whether the API key is a password list key. The answer is cached against
        /// the key, URL and port, so repeated clicks do not query again while those stay the same.
        /// Any exception gives true, which makes OnButClearPasswordList do nothing.
        /// </summary>
        private bool VerifyIsPasswordListKey()
        {
            try
            {
                if (this.lastKeyCheckCredential != null &&
                        this.lastKeyCheckCredential.PasswordstateAPIKey == this.txtAPIKey.Text &&
                        this.lastKeyCheckCredential.PasswordstateWebUrl == this.txtWebURL.Text &&
                        this.lastKeyCheckCredential.PasswordstatePort == this.sbPort.ValueAsInt)
                {
                    return this.lastKeyCheckValue;
                }

                // The cached credentials are read from the form now, so they carry the same key,
                // URL and port that the cache check compares.
                this.lastKeyCheckCredential = this.Credentials;
                var keyType = new PasswordstateReader(Engine, lastKeyCheckCredential).GetRDMAPIKeyType();
                this.lastKeyCheckValue = keyType.IsPasswordListKey;
                return this.lastKeyCheckValue;
            }
            catch
            {
                this.lastKeyCheckValue = true;
                return true;
            }
        }

        /// <summary>
        /// Does nothing when no server URL is entered.
        /// </summary>
        private void OnButApiKeyHelp(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.Url))
            {
                return;
            }

            WebBrowserService.OpenBrowser($"{this.Url}/api/#Authentication");
        }

        /// <summary>
        /// Opens the list picker with the unsaved form credentials. Reject clears the selection, Ok
        /// applies the picked list, and any other response leaves it as it was; the window is
        /// disposed in each case.
        /// </summary>
        private void OnButBrowsePasswordLists(object sender, EventArgs args)
        {
            if (!this.ValidateSettings())
                return;

            var wmd = new SelectPasswordStateListEntryWindow(this.Engine, this.Credentials);

            switch ((ResponseType)wmd.Run())
            {
                case ResponseType.Reject:
                    this.SetPasswordList(null);
                    break;
                case ResponseType.Ok:
                    this.SetPasswordList(wmd.CurrentPasswordList);
                    break;
            }

            wmd.Dispose();
        }

        /// <summary>
        /// Same flow as the list picker, but for a single password entry through SetPassword.
        /// </summary>
        private void butBrowsePasswordsClick(object sender, EventArgs args)
        {
            if (!this.ValidateSettings())
                return;

            var wmd = new SelectPasswordstatePasswordEntryWindow(this.Engine, this.Credentials);

            switch ((ResponseType)wmd.Run())
            {
                case ResponseType.Reject:
                    this.SetPassword(null);
                    break;
                case ResponseType.Ok:
                    this.SetPassword(wmd.CurrentPassword);
                    break;
            }

            wmd.Dispose();
        }

        /// <summary>
        /// With always-prompt on, the list and entry boxes and their select and refresh buttons are
        /// disabled, since the choice is then left to prompting.
        /// </summary>
        private void OnPromptWithListChanged(object sender, EventArgs args)
        {
            this.txtPassword.Sensitive = this.txtPasswordList.Sensitive = this.butRefreshPassword.Sensitive = this.butRefreshPasswordList.Sensitive = this.butSelectPassword.Sensitive = this.butSelectPasswordList.Sensitive = !this.chkAlwaysPromptList.Active;
        }

        /// <summary>
        /// Shows an error and returns false when the server URL is empty. The API key is required
        /// only when the selected mode is APIKey; when no mode is selected, the key check is
        /// skipped.
        /// </summary>
        private bool ValidateSettings()
        {
            if (string.IsNullOrEmpty(this.txtWebURL.Text))
            {
                UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtAPIKey.Text) && this.cbAPIMode.GetActiveIter(out var iter) && ((PasswordStateApiMode)this.cbAPIMode.Model.GetValue(iter, COLUMN_APIMODE_VALUE)) == PasswordStateApiMode.APIKey)
            {
                UIService.ShowErrorMessage(MsgResources.PasswordstateApiKeyIsRequired);
                return false;
            }

            return true;
        }



        /// <summary>
        /// Ignored while always-prompt is on, matching the disabled controls.
        /// </summary>
        private void OnButClearPassword(object sender, EventArgs args)
        {
            if (this.chkAlwaysPromptList.Active)
            {
                return;
            }

            this.passwordstatePasswordName = string.Empty;
            this.passwordstatePasswordID = -1;
            this.txtPassword.Text = string.Empty;
        }

        /// <summary>
        /// Ignored while always-prompt is on or when VerifyIsPasswordListKey returns true, which
        /// includes a failed check. Otherwise clears the list together with its dependent entry and
        /// hides the image.
        /// </summary>
        private void OnButClearPasswordList(object sender, EventArgs args)
        {
            if (this.VerifyIsPasswordListKey() || this.chkAlwaysPromptList.Active)
            {
                return;
            }

            this.passwordstatePasswordListName = string.Empty;
            this.passwordstatePasswordListID = -1;

            this.passwordstatePasswordName = string.Empty;
            this.passwordstatePasswordID = -1;
            this.passwordListImage = null;
            this.txtPasswordList.Text = string.Empty;
            this.txtPassword.Text = string.Empty;
            this.imgPasswordList.Pixbuf = null;
            this.imgPasswordList.Visible = false;
        }

        private void OnButOpenWebsite(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.Url))
            {
                return;
            }

            WebBrowserService.OpenBrowser(this.Url);
        }

        /// <summary>
        /// Re-reads the list with the tracked ID from the server; SetPasswordList then handles a
        /// null or -1 result by clearing.
        /// </summary>
        private void OnButRefreshPasswordLists(object sender, EventArgs args)
        {
            if (!this.ValidateSettings())
                return;

            var reader = new PasswordstateReader(this.Engine, this.Credentials);
            this.SetPasswordList(reader.GetPasswordList(this.passwordstatePasswordListID));
        }

        /// <summary>
        /// Re-reads the entry with the tracked ID; SetPassword clears the selection when the result
        /// is null or has ID -1.
        /// </summary>
        private void OnButRefreshPasswords(object sender, EventArgs args)
        {
            if (!this.ValidateSettings())
                return;

            var reader = new PasswordstateReader(this.Engine, this.Credentials);
            this.SetPassword(reader.GetPassword(this.passwordstatePasswordID));
        }

        /// <summary>
        /// Reports success, or the reader's last error message; when validation fails with no
        /// recorded error, no message is shown.
        /// </summary>
        private void OnButValidate(object sender, EventArgs args)
        {
            if (!this.ValidateSettings())
                return;

            var reader = new PasswordstateReader(this.Engine, this.Credentials);

            if (reader.Validate())
                UIService.ShowMessage(MsgResources.ValidationSuccessful);
            else if (reader.LastError != null)
                UIService.ShowErrorMessage(reader.LastError.Message);
        }

        /// <summary>
        /// The widgets in the my-account group are editable only while neither default credentials
        /// nor my-account settings is checked.
        /// </summary>
        private void OnMyAccountToggle(object sender, EventArgs args)
        {
            foreach (var widget in this.groupMyAccount.Widgets)
            {
                widget.Sensitive = !this.chkUseDefaultCreds.Active && !this.chkUseMyAccount.Active;
            }
        }

        /// <summary>
        /// Windows integration shows the integrated login widgets and grid; every other mode shows
        /// the API key ones. The stack child names come from nameof, so they must match the grid
        /// names in the builder file.
        /// </summary>
        private void OnAPIModeChanged(object sender, EventArgs args)
        {
            if (!this.cbAPIMode.GetActiveIter(out var iter))
                return;

            var isWinLogon = (PasswordStateApiMode)this.cbAPIMode.Model.GetValue(iter, COLUMN_APIMODE_VALUE) == PasswordStateApiMode.WindowsIntegration;

            this.groupWinLogon.Widgets.ForEach(widget => widget.Visible = isWinLogon);
            this.groupAPIKey.Widgets.ForEach(widget => widget.Visible = !isWinLogon);

            this.stackAPIMode.SetVisibleChildFull(isWinLogon ? nameof(this.gridIntegrated) : nameof(this.gridAPIKey), StackTransitionType.None);
        }

        #endregion
    }
}
