/*
 * Edits, in a GTK form, how a connection gets its credentials from a KeePass database. The
 * constructor loads the saved Connection.Credentials into the controls through SetControlStates.
 * The handlers then show, hide or disable controls as the user picks a lookup method and chooses
 * whether to use My Account settings. SaveInConnection checks the form through CanSaveFromControl
 * and writes the controls back, clearing every field that the chosen method or the
 * account-settings option leaves unused. The server username and password are held in two
 * properties from the credentials dialog until the save.
 */
using System;

using Client.Utils;
using Client.Views.Controls;

using Core;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

using Gtk;

using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using KeePassSettings = Daldevel.RemoteDesktopManager.Business.KeePassSettings;

namespace Client.Views.Connections.CredentialSettings
{
#pragma warning disable CS0612 // Type or member is obsolete
    [EditorForTypeDescriptor(typeof(KeePassCredentialResolverConnectionTypeDescriptor))]
    public class KeePassCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Widgets marked Builder.Object are bound from the UI definition by field name, so each
        /// field name has to match an object id there.
        /// </summary>
        [Builder.Object] private readonly Button butFindDatabase;
        [Builder.Object] private readonly Button butFindKeyFile;
        [Builder.Object] private readonly Button butFindUuid;
        [Builder.Object] private readonly Button butRevealPassword;
        [Builder.Object] private readonly Button butServerCredentials;
        [Builder.Object] private readonly Entry txtDatabase;
        [Builder.Object] private readonly Entry txtKeyFile;
        [Builder.Object] private readonly Entry txtUuid;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings;
        [Builder.Object] private readonly CheckButton chkOpenFromURL;
        [Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
        [Builder.Object] private readonly ListStore methodStore;
        [Builder.Object] private readonly ComboBox cbMethod;
        [Builder.Object] private readonly ComboBox cbFilteringMode;
        [Builder.Object] private readonly ComboBox cbCaseSensitivity;
        [Builder.Object] private readonly Label lblPassword;
        [Builder.Object] private readonly Label lblUuid;
        [Builder.Object] private readonly Label lblName;
        [Builder.Object] private readonly Label lblFilteringMode;
        [Builder.Object] private readonly Label lblFilteringCaseSentivity;
        
        /// <summary>
        /// Kept in memory between OnClickedServerCredentials and SaveInConnection; they are written
        /// to the connection only when open-from-URL is on.
        /// </summary>
        private string ServerCredentialsUsername { get; set; }
        private string ServerCredentialsPassword { get; set; }
        /// <summary>
        /// Reads column 1 of the active row of the case-sensitivity combo, which holds the enum
        /// value behind the localized label.
        /// </summary>
        private DefaultBoolean FilteringCaseSensitive
        {
            get
            {
                cbCaseSensitivity.GetActiveIter(out var iter);
                return (DefaultBoolean)cbCaseSensitivity.Model.GetValue(iter, 1);
            }
        }
        /// <summary>
        /// Same column-1 lookup as FilteringCaseSensitive, on the method combo; most of the view's
        /// branching depends on this value.
        /// </summary>
        private KeePassMethod CurrentMethod
        {
            get
            {
                cbMethod.GetActiveIter(out var iter);
                return (KeePassMethod)cbMethod.Model.GetValue(iter, 1);
            }
        }
        /// <summary>
        /// Fixed at Database, so the mode part of the database check in CanSaveFromControl always
        /// holds and the same value is saved every time.
        /// </summary>
        private KeePassMode CurrentMode
        {
            get
            {
                return KeePassMode.Database;
            }
        }
        private KeePassNameFilteringMode CurrentNameFilteringMode
        {
            get
            {
                cbFilteringMode.GetActiveIter(out var iter);
                return (KeePassNameFilteringMode)cbFilteringMode.Model.GetValue(iter, 1);
            }
        }
        private readonly Client.Views.Controls.PasswordEntry txtPassword;

        /// <summary>
        /// SetControlStates must run after txtPassword is assigned, because it writes
        /// txtPassword.Password.
        /// </summary>
        public KeePassCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword"));
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), butRevealPassword);
            SetControlStates();
        }

        /// <summary>
        /// Hands the chosen file to onFile when the dialog completes; a dialog that yields no file
        /// calls nothing, so the caller's box keeps its text.
        /// </summary>
        private void OpenFileBrowser(string ext, Action<string> onFile)
        {
            UIManager.ShowOpenPanel(new[] { ext }, false, (filenames) =>
            {
                if (filenames.IsNullOrEmpty())
                    return;
                onFile(filenames[0]);
            });
        }

        /// <summary>
        /// The combos are filled first because the lines that follow read CurrentMethod to decide
        /// what txtName and txtUuid show.
        /// </summary>
        private void SetControlStates()
        {
            cbMethod.PopulateLocalized((value) => value == Connection.Credentials.KeePassMethod);
            cbFilteringMode.PopulateLocalized((value) => value == Connection.Credentials.KeePassNameFilteringMode);
            cbCaseSensitivity.PopulateLocalized((value) => value == Connection.Credentials.KeePassNameFilteringCaseSensitive);

            txtDatabase.Text = Connection.Credentials.KeepassDatabase;
            txtPassword.Password = Connection.Credentials.KeePassPassword;
            txtKeyFile.Text = Connection.Credentials.KeepassKeyfile;
            // txtName serves two stored fields: the filter text under NameFiltering and the entry
            // name otherwise.
            txtName.Text = CurrentMethod == KeePassMethod.NameFiltering ? Connection.Credentials.KeepassFilter : Connection.Credentials.KeepassName;
            txtUuid.Text = CurrentMethod == KeePassMethod.Uuid ? Connection.Credentials.KeepassUuid : string.Empty;
            chkUseMyAccountSettings.Active = Connection.Credentials.KeePassUseMyAccountSettings;
            chkAlwaysAskPassword.Active = Connection.Credentials.KeePassAlwaysAskPassword;
            chkOpenFromURL.Active = Connection.Credentials.KeepassOpenFromUrl;
            butServerCredentials.Visible = chkOpenFromURL.Active = Connection.Credentials.KeepassOpenFromUrl;
            ServerCredentialsPassword = Connection.Credentials.KeepassServerPassword;
            ServerCredentialsUsername = Connection.Credentials.KeepassServerUsername;
        }

        /// <summary>
        /// Template and default-settings modes skip every check, so they can be saved with an empty
        /// database and no entry.
        /// </summary>
        bool CanSaveFromControl()
        {
            if (IsTemplateOrDefaultSettingsMode)
                return true;

            if (CurrentMode == KeePassMode.Database && !chkUseMyAccountSettings.Active && string.IsNullOrEmpty(txtDatabase.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ADatabaseFileMustBeSelected, txtDatabase);
                return false;
            }
            // In Uuid mode txtName is read-only and is filled only from the saved name or by the
            // entry picker, so an empty name means no entry was picked.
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
        /// Nothing is written unless every check passes, so a rejected save leaves connectionToSave
        /// untouched.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!CanSaveFromControl())
                return false;

            connectionToSave.Credentials.KeePassMode = CurrentMode;

            connectionToSave.Credentials.KeePassMethod = CurrentMethod;

            connectionToSave.Credentials.KeePassUseMyAccountSettings = chkUseMyAccountSettings.Active;

            // With account settings on, the local database, password and key file are stored as
            // empty strings, and the next two flags are forced to false.
            connectionToSave.Credentials.KeepassDatabase = chkUseMyAccountSettings.Active ? string.Empty : txtDatabase.Text;

            connectionToSave.Credentials.KeePassPassword = chkUseMyAccountSettings.Active ? string.Empty : txtPassword.Password;

            connectionToSave.Credentials.KeepassKeyfile = chkUseMyAccountSettings.Active ? string.Empty : txtKeyFile.Text;

            connectionToSave.Credentials.KeepassOpenFromUrl = !chkUseMyAccountSettings.Active && chkOpenFromURL.Active;

            connectionToSave.Credentials.KeePassAlwaysAskPassword = !chkUseMyAccountSettings.Active && chkAlwaysAskPassword.Active;

            // UUID and name are kept only for the Uuid method. Under NameFiltering the same
            // txtName text goes to KeepassFilter instead, for example "web" becomes KeepassFilter
            // "web" with KeepassName and KeepassUuid empty.
            connectionToSave.Credentials.KeepassUuid = CurrentMethod == KeePassMethod.Uuid ? txtUuid.Text : string.Empty;

            connectionToSave.Credentials.KeepassName = CurrentMethod == KeePassMethod.Uuid ? txtName.Text : string.Empty;

            // Methods that do not filter by name store the fixed values Partial and
            // DefaultBoolean.Default rather than whatever the hidden combos show.
            connectionToSave.Credentials.KeePassNameFilteringMode = CurrentMethod == KeePassMethod.NameFiltering ? CurrentNameFilteringMode : KeePassNameFilteringMode.Partial;

            connectionToSave.Credentials.KeepassFilter = CurrentMethod == KeePassMethod.NameFiltering ? txtName.Text : string.Empty;

            connectionToSave.Credentials.KeePassNameFilteringCaseSensitive = CurrentMethod == KeePassMethod.NameFiltering ? FilteringCaseSensitive : DefaultBoolean.Default;

            // Reads the value assigned a few lines up, so turning on account settings also clears
            // the server credentials.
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

        /// <summary>
        /// Offers only the "kdbx" extension; the key-file browser passes "*".
        /// </summary>
        void OnClickedFindDatabase(object sender, EventArgs args)
        {
            OpenFileBrowser("kdbx", file => txtDatabase.Text = file);
        }

        void OnClickedFindKeyFile(object sender, EventArgs args)
        {
            OpenFileBrowser("*", file => txtKeyFile.Text = file);
        }

        /// <summary>
        /// Hides the password row when a prompt will ask for it each time; the stored password text
        /// stays as it is.
        /// </summary>
        void OnToggledAlwaysAskPassword(object sender, EventArgs args)
        {
            txtPassword.Visible = lblPassword.Visible = butRevealPassword.Visible = !chkAlwaysAskPassword.Active;
        }

        /// <summary>
        /// Under LastItemOfDatabase the name and UUID controls are hidden but keep their text.
        /// SaveInConnection still stores empty name, UUID and filter, because it checks the method
        /// and not whether the controls are visible.
        /// </summary>
        void OnMethodChanged(object sender, EventArgs args)
        {
            switch (CurrentMethod)
            {
                case KeePassMethod.Uuid:
                    // Switching method reloads txtName and txtUuid from the saved connection, dropping
                    // anything typed or picked since the view opened.
                    txtName.Text = Connection.Credentials.KeepassName;
                    txtUuid.Text = Connection.Credentials.KeepassUuid;
                    butFindUuid.Visible = txtUuid.Visible = lblUuid.Visible = lblName.Visible = txtName.Visible = true;
                    txtName.IsEditable = false;
                    lblFilteringMode.Visible = cbFilteringMode.Visible = lblFilteringCaseSentivity.Visible = cbCaseSensitivity.Visible = false;
                    break;
                // txtUuid is hidden but keeps its text; the save drops it because the method is no
                // longer Uuid.
                case KeePassMethod.NameFiltering:
                    txtName.Text = Connection.Credentials.KeepassFilter;
                    butFindUuid.Visible = txtUuid.Visible = lblUuid.Visible = false;
                    txtName.IsEditable = true;
                    lblName.Visible = txtName.Visible = lblFilteringMode.Visible = cbFilteringMode.Visible = lblFilteringCaseSentivity.Visible = cbCaseSensitivity.Visible = true;
                    break;
                case KeePassMethod.LastItemOfDatabase:
                    // The chained assignment also sets txtName.IsEditable to false.
                    lblName.Visible = txtName.Visible = lblFilteringMode.Visible = cbFilteringMode.Visible = txtName.IsEditable = lblFilteringCaseSentivity.Visible = cbCaseSensitivity.Visible = false;
                    txtUuid.Visible = lblUuid.Visible = butFindUuid.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Builds the settings the entry picker needs to open the database, taking them from the
        /// user's account settings or from this form, then copies the picked entry's ID and name
        /// into the form.
        /// </summary>
        void OnClickedFindUuid(object sender, EventArgs args)
        {
            KeePassSettings settings;

            if (chkUseMyAccountSettings.Active)
            {
                // When no account database is configured, the account settings dialog is shown; if
                // that dialog returns false the lookup stops, otherwise the settings are read
                // again.
                var userSettings = MyAccountSettingsManager.GetUserSettings(Engine.Context.UserSettings.KeePassSaveLocation, Engine);
                if (string.IsNullOrEmpty(userSettings.KeePassFilename))
                {
                    if (!Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.KeePass, Engine))
                        return;
                    userSettings = MyAccountSettingsManager.GetUserSettings(Engine.Context.UserSettings.KeePassSaveLocation, Engine);
                }

                // File paths go through VariableManager.ExpandVariables, while the credentials are
                // passed as stored.
                settings = new KeePassSettings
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
                // Uses the password in the form unless always-ask is on. In that case the user is
                // prompted, and an empty answer or a cancel ends the lookup.
                string password = txtPassword.Password;
                if (chkAlwaysAskPassword.Active)
                {
                    var res = Kernel.UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_KeePass, ImageResources.ApplicationKeepassLarge);
                    if (string.IsNullOrEmpty(res))
                        return;

                    password = res;
                }

                settings = new KeePassSettings
                {
                    Database = VariableManager.ExpandVariables(txtDatabase.Text),
                    Keyfile = VariableManager.ExpandVariables(txtKeyFile.Text),
                    ServerPassword = ServerCredentialsPassword,
                    ServerUsername = ServerCredentialsUsername,
                    Password = password,
                    OpenFromUrl = chkOpenFromURL.Active,
                };
            }

            // A cancelled picker, or one that returns no account, leaves both text boxes as they
            // were.
            var entry = Kernel.UIService.ShowSelectKeePassEntry(settings);
            if (entry.Canceled || entry.KeePassAccount == null)
                return;

            txtUuid.Text = entry.KeePassAccount.ID;
            txtName.Text = entry.KeePassAccount.Name;
        }

        /// <summary>
        /// Account settings replace every local database control, so those controls are disabled
        /// while it is checked.
        /// </summary>
        void OnToggledUseMyAccountSettings(object sender, EventArgs args)
        {
            chkOpenFromURL.Sensitive = txtDatabase.Sensitive = butFindDatabase.Sensitive = txtPassword.Sensitive = chkAlwaysAskPassword.Sensitive = butRevealPassword.Sensitive = txtKeyFile.Sensitive = butFindKeyFile.Sensitive = !chkUseMyAccountSettings.Active;
            // The server-credentials button follows the URL checkbox's enabled state, not whether
            // that checkbox is checked.
            butServerCredentials.Sensitive = chkOpenFromURL.Sensitive;
        }

        /// <summary>
        /// Only the button's visibility changes here; the stored server credentials are cleared at
        /// save time when the URL option is off.
        /// </summary>
        void OnToggledOpenFromUrl(object sender, EventArgs args)
        {
            butServerCredentials.Visible = chkOpenFromURL.Active;
        }

        void OnClickedServerCredentials(object sender, EventArgs args)
        {
            // The dialog opens filled with the current values, and cancelling keeps them.
            var res = Kernel.UIService.ShowLoginUsernamePassword(ServerCredentialsUsername, ServerCredentialsPassword, UIResources.lblCredentials, ImageResources.ApplicationKeepassLarge);
            if (res.Cancel)
                return;
            ServerCredentialsPassword = res.Password;
            ServerCredentialsUsername = res.UserName;
        }
    }
}
