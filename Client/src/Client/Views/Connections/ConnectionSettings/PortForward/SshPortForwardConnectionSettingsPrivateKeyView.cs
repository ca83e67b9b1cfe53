/*
 * Edits the private-key and key-certificate settings of an SSH port-forward connection in a GTK
 * form. The constructor wraps the passphrase widgets and then calls LoadSettings, which fills the
 * widgets and combo boxes from the connection. SaveInConnection later writes back the fields of
 * the chosen key type and blanks the fields used by the other types. The change handlers enable or
 * show widgets for the selected key type and certificate type, and the vault/repository combo
 * switches between two list stores. Stored key data is shown as a placeholder message, and both
 * saving and viewing map that placeholder back to the connection's stored data.
 */
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.IO;
using System.Linq;

namespace Client.Views.Connections.ConnectionSettings.PortForward
{
    public class SshPortForwardConnectionSettingsPrivateKeyView : SshShellConnectionSettings.BaseSshShellConnectionSettingsView
    {
        /// <summary>
        /// Column of the vault and repository stores that holds the Connection object; LoadSettings
        /// appends rows as (full name, connection), so column 0 is the display name.
        /// </summary>
        private const int COMBOBOX_INDEX_VALUE = 1;

        /// <summary>
        /// Built in the constructor from raw builder objects rather than by attribute binding, so
        /// it can be paired with the show-passphrase button.
        /// </summary>
        private readonly Client.Views.Controls.PasswordEntry txtPassphrase;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtFile;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butClearCertificate;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butPrivateKeyTypeBrowse;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butPasteCertificate;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butPrivateKeyCertificateBrowse;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butFileBrowse;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butViewPrivateKeyCertificate;

        [Gtk.Builder.Object]
        private readonly Gtk.Frame frmPrivateKey;

        [Gtk.Builder.Object]
        private readonly Gtk.CheckButton ckbAlwaysAskPassphrase;

        [Gtk.Builder.Object]
        private readonly Gtk.TextView txtVwPrivateKey;

        [Gtk.Builder.Object]
        private readonly Gtk.TextView txtVwPrivateKeyCertificateData;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtPrivateKeyName;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtPrivateKeyCertificateFilename;

        [Gtk.Builder.Object]
        private readonly Gtk.ComboBox cbPrivateKeyType;

        [Gtk.Builder.Object]
        private readonly Gtk.ComboBox cbPrivateKeyCertificateType;

        [Gtk.Builder.Object]
        private readonly Gtk.ComboBox cbVaultRepository;

        [Gtk.Builder.Object]
        private readonly Gtk.ListStore privateKeyTypeStore;

        [Gtk.Builder.Object]
        private readonly Gtk.ListStore vaultStore;

        [Gtk.Builder.Object]
        private readonly Gtk.ListStore repositoryStore;

        [Gtk.Builder.Object]
        private readonly Gtk.SizeGroup sgPassphrase;

        [Gtk.Builder.Object]
        private readonly Gtk.SizeGroup sgPrivateKeyName;

        [Gtk.Builder.Object]
        private readonly Gtk.SizeGroup sgVault;

        /// <summary>
        /// File name that belongs to the text in the key data buffer. It is set on load and by
        /// OnPrivateKeyDataBrowse, cleared by paste and clear, and saved only for the Data key
        /// type.
        /// </summary>
        private string privateKeyFileName = string.Empty;

        public SshPortForwardConnectionSettingsPrivateKeyView(Connection connection, ConnectionEngine engine) : base(connection, engine)
        {
            this.txtPassphrase = new Client.Views.Controls.PasswordEntry(this.Builder.GetRawOwnedObject("txtPassphrase"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butShowPassphrase")))
            {
                TouchConnection = this.Connection
            };

            // Must run after txtPassphrase is created, because LoadSettings assigns its Password.
            this.LoadSettings();
        }

        /// <summary>
        /// Reads column 1 of the active row from whichever store is attached at the moment. It is
        /// null when no row is active, and also when OnPrivateKeyTypeChange has set the model to
        /// null for types other than Vault and Repository.
        /// </summary>
        private Connection CurrentVaultOrRepository
        {
            get
            {
                if (this.cbVaultRepository.GetActiveIter(out Gtk.TreeIter iter) == true)
                {
                    return this.cbVaultRepository.Model?.GetValue(iter, COMBOBOX_INDEX_VALUE) as Connection;
                }

                return null;
            }
        }

        /// <summary>
        /// Writes into connectionToSave but reads previously stored key data from this.Connection,
        /// which is used when the placeholder is still in the buffer. It always returns true.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            PrivateKeyType privateKeyType = this.cbPrivateKeyType.GetSelectedValue<PrivateKeyType>();
            // A passphrase applies only to File and Data. For example, if the checkbox is ticked
            // and Vault is selected, PrivateKeyPromptForPassPhrase is saved as false.
            bool privateKeyTypeHasPassphrase = privateKeyType == PrivateKeyType.File || privateKeyType == PrivateKeyType.Data;

            connectionToSave.Terminal.PrivateKeyPromptForPassPhrase = this.ckbAlwaysAskPassphrase.Active && privateKeyTypeHasPassphrase;
            // Cleared up front; only the File and Data cases set it again.
            connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;

            connectionToSave.Terminal.PrivateKeyType = privateKeyType;
            // Each case assigns the same five key fields, so no value left over from a previously
            // chosen type survives the save.
            switch (connectionToSave.Terminal.PrivateKeyType)
            {
                case PrivateKeyType.None:
                case PrivateKeyType.MyDefault:
                    connectionToSave.PrivateKeyConnectionID = string.Empty;
                    connectionToSave.PrivateKeySearchString = string.Empty;
                    connectionToSave.Terminal.PrivateKeyFileName = string.Empty;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;
                    connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
                    break;

                case PrivateKeyType.File:
                    connectionToSave.PrivateKeyConnectionID = string.Empty;
                    connectionToSave.PrivateKeySearchString = string.Empty;
                    connectionToSave.Terminal.PrivateKeyFileName = this.txtFile.Text;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;
                    // When always-ask is ticked the passphrase is not stored, which matches
                    // PrivateKeyPromptForPassPhrase being true.
                    connectionToSave.Terminal.PrivateKeyPassPhrase = this.ckbAlwaysAskPassphrase.Active ? string.Empty : this.txtPassphrase.Password;
                    break;

                case PrivateKeyType.Data:
                    connectionToSave.PrivateKeyConnectionID = string.Empty;
                    connectionToSave.PrivateKeySearchString = string.Empty;
                    // Taken from the tracked field rather than an entry. It holds the last
                    // imported file, or empty after a paste or clear.
                    connectionToSave.Terminal.PrivateKeyFileName = this.privateKeyFileName;
                    // The buffer text is saved, except that the previously-saved placeholder that
                    // LoadSettings puts there is mapped back to the stored data.
                    connectionToSave.Terminal.PrivateKeyData = this.txtVwPrivateKey.Buffer.Text == MsgResources.PrivateKeyPreviouslySaved ? this.Connection.Terminal.PrivateKeyData : this.txtVwPrivateKey.Buffer.Text;
                    connectionToSave.Terminal.PrivateKeyPassPhrase = this.ckbAlwaysAskPassphrase.Active ? string.Empty : this.txtPassphrase.Password;
                    break;

                case PrivateKeyType.Vault:
                    // ID of the selected vault credential as a string, or empty when no row is
                    // active.
                    connectionToSave.PrivateKeyConnectionID = this.CurrentVaultOrRepository?.ID.ToString() ?? string.Empty;
                    connectionToSave.PrivateKeySearchString = string.Empty;
                    connectionToSave.Terminal.PrivateKeyFileName = string.Empty;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;
                    connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
                    break;

                case PrivateKeyType.Repository:
                    // Same lookup as Vault, but CurrentVaultOrRepository reads from the repository
                    // store attached for this type.
                    connectionToSave.PrivateKeyConnectionID = this.CurrentVaultOrRepository?.ID.ToString() ?? string.Empty;
                    connectionToSave.PrivateKeySearchString = string.Empty;
                    connectionToSave.Terminal.PrivateKeyFileName = string.Empty;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;
                    connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
                    break;

                case PrivateKeyType.IdentityFromSearch:
                    connectionToSave.PrivateKeyConnectionID = string.Empty;
                    // The name to search for comes straight from the entry; no lookup happens
                    // here.
                    connectionToSave.PrivateKeySearchString = this.txtPrivateKeyName.Text;
                    connectionToSave.Terminal.PrivateKeyFileName = string.Empty;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;
                    connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
                    break;
            }

            // The certificate is saved independently of the key type, in its own switch.
            connectionToSave.Terminal.PrivateKeyCertificateType = this.cbPrivateKeyCertificateType.GetSelectedValue<PrivateKeyCertificateType>();

            switch (connectionToSave.Terminal.PrivateKeyCertificateType)
            {
                case PrivateKeyCertificateType.None:
                    connectionToSave.Terminal.PrivateKeyCertificateFileName = string.Empty;
                    connectionToSave.Terminal.PrivateKeyCertificateData = string.Empty;
                    break;

                case PrivateKeyCertificateType.File:
                    connectionToSave.Terminal.PrivateKeyCertificateFileName = this.txtPrivateKeyCertificateFilename.Text;
                    connectionToSave.Terminal.PrivateKeyCertificateData = string.Empty;
                    break;

                case PrivateKeyCertificateType.Data:
                    // The file name is kept alongside the pasted data, even though
                    // OnCertificateTypeChanged makes the name entry insensitive for Data.
                    connectionToSave.Terminal.PrivateKeyCertificateFileName = this.txtPrivateKeyCertificateFilename.Text;
                    connectionToSave.Terminal.PrivateKeyCertificateData = this.txtVwPrivateKeyCertificateData.Buffer.Text;
                    break;
            }

            return true;
        }

        private void LoadSettings()
        {
            // The chained assignment puts the stored file name in both the entry and the tracked
            // field.
            this.txtFile.Text = this.privateKeyFileName = this.Connection.Terminal.PrivateKeyFileName;
            // For the Data type this raw text is replaced by the placeholder further down; for
            // other types the buffer keeps whatever data is stored.
            this.txtVwPrivateKey.Buffer.Text = this.Connection.Terminal.PrivateKeyData;
            this.ckbAlwaysAskPassphrase.Active = this.Connection.Terminal.PrivateKeyPromptForPassPhrase;

            // Fills the combo with localized key types, selects the stored one, and leaves out the
            // types that GetExludedKeyTypes returns for this engine's IsPrivate value.
            this.cbPrivateKeyType.PopulateLocalized(value => value == this.Connection.Terminal.PrivateKeyType, PrivateKeyManager.GetExludedKeyTypes(this.Engine.IsPrivate));
            // Vault rows are credentials from PrivateConnectionManager.Engine that support a
            // private key. The row whose ID matches the stored PrivateKeyConnectionID is made
            // active, but only when the stored type is Vault.
            PrivateConnectionManager.Engine.CredentialsWithSubConnections.Where(CredentialTypeManager.SupportPrivateKey).ForEach(value =>
            {
                Gtk.TreeIter iter = this.vaultStore.AppendValues(value.GetNameFull(), value);
                if (this.Connection.Terminal.PrivateKeyType == PrivateKeyType.Vault)
                {
                    if (this.Connection.PrivateKeyConnectionID == value.ID.ToString())
                    {
                        this.cbVaultRepository.SetActiveIter(iter);
                    }
                }
            });

            // Repository rows come from EngineCurrencyManager.DataSourceEngine, and the stored row
            // is selected by the same rule, only for the Repository type.
            EngineCurrencyManager.DataSourceEngine.CredentialsWithSubConnections.Where(CredentialTypeManager.SupportPrivateKey).ForEach(value =>
            {
                Gtk.TreeIter iter = this.repositoryStore.AppendValues(value.GetNameFull(), value);
                if (this.Connection.Terminal.PrivateKeyType == PrivateKeyType.Repository)
                {
                    if (this.Connection.PrivateKeyConnectionID == value.ID.ToString())
                    {
                        this.cbVaultRepository.SetActiveIter(iter);
                    }
                }
            });

            // Loaded for every key type; SaveInConnection keeps it only for File and Data.
            this.txtPassphrase.Password = this.Connection.Terminal.PrivateKeyPassPhrase;

            switch (this.Connection.Terminal.PrivateKeyType)
            {
                case PrivateKeyType.File:
                    this.txtFile.Text = this.Connection.Terminal.PrivateKeyFileName;
                    break;

                case PrivateKeyType.Data:
                    // The placeholder hides the stored key. SaveInConnection and OnPrivateKeyView
                    // turn it back into this.Connection's data as long as the buffer still holds
                    // exactly this text.
                    this.txtVwPrivateKey.Buffer.Text = MsgResources.PrivateKeyPreviouslySaved;
                    break;

                case PrivateKeyType.IdentityFromSearch:
                    this.txtPrivateKeyName.Text = this.Connection.PrivateKeySearchString;
                    break;
            }

            // Certificate types are populated with the stored one selected; the default arguments
            // leave out no type.
            this.cbPrivateKeyCertificateType.PopulateLocalized<PrivateKeyCertificateType>(value => value == this.Connection.Terminal.PrivateKeyCertificateType, default, default);
        }

        /// <summary>
        /// For File only the file-name entry is enabled. For Data the data view and its view,
        /// clear, paste and browse buttons are enabled and the name entry is disabled. For None
        /// everything is disabled.
        /// </summary>
        private void OnCertificateTypeChanged(object sender, EventArgs args)
        {
            switch (this.cbPrivateKeyCertificateType.GetSelectedValue<PrivateKeyCertificateType>())
            {
                case PrivateKeyCertificateType.None:
                    this.txtPrivateKeyCertificateFilename.Sensitive = false;
                    this.butViewPrivateKeyCertificate.Sensitive = false;
                    this.butClearCertificate.Sensitive = false;
                    this.butPasteCertificate.Sensitive = false;
                    this.butPrivateKeyCertificateBrowse.Sensitive = false;
                    this.txtVwPrivateKeyCertificateData.Sensitive = false;
                    break;

                case PrivateKeyCertificateType.File:
                    this.txtPrivateKeyCertificateFilename.Sensitive = true;
                    this.butViewPrivateKeyCertificate.Sensitive = false;
                    this.butClearCertificate.Sensitive = false;
                    this.butPasteCertificate.Sensitive = false;
                    this.butPrivateKeyCertificateBrowse.Sensitive = false;
                    this.txtVwPrivateKeyCertificateData.Sensitive = false;
                    break;

                case PrivateKeyCertificateType.Data:
                    this.txtPrivateKeyCertificateFilename.Sensitive = false;
                    this.butViewPrivateKeyCertificate.Sensitive = true;
                    this.butClearCertificate.Sensitive = true;
                    this.butPasteCertificate.Sensitive = true;
                    this.butPrivateKeyCertificateBrowse.Sensitive = true;
                    this.txtVwPrivateKeyCertificateData.Sensitive = true;
                    break;
            }
        }

        /// <summary>
        /// Sets visibility, sensitivity and the combo model from the selected key type. The
        /// vault/repository model swap at the end decides what CurrentVaultOrRepository returns.
        /// </summary>
        private void OnPrivateKeyTypeChange(object sender, EventArgs args)
        {
            PrivateKeyType privateKeyType = this.cbPrivateKeyType.GetSelectedValue<PrivateKeyType>();

            // The browse button appears only for MyDefault and opens the personal key editor
            // through OnPrivateKeyTypeBrowse.
            this.butPrivateKeyTypeBrowse.Visible = privateKeyType == PrivateKeyType.MyDefault;

            this.cbVaultRepository.Sensitive = privateKeyType == PrivateKeyType.Repository || privateKeyType == PrivateKeyType.Vault;

            // The passphrase widgets are enabled only for File or Data and only while always-ask
            // is off. OnAlwaysAskPassphraseToggle re-applies the checkbox part of this rule.
            this.sgPassphrase.Widgets.ForEach(widget => widget.Sensitive = (privateKeyType == PrivateKeyType.File || privateKeyType == PrivateKeyType.Data) && !this.ckbAlwaysAskPassphrase.Active);
            this.ckbAlwaysAskPassphrase.Sensitive = privateKeyType == PrivateKeyType.File || privateKeyType == PrivateKeyType.Data;

            this.txtFile.Sensitive = privateKeyType == PrivateKeyType.File;
            this.butFileBrowse.Sensitive = privateKeyType == PrivateKeyType.File;

            this.frmPrivateKey.Sensitive = privateKeyType == PrivateKeyType.Data;

            // The vault row and the search-name row take the same place. Exactly one group is
            // visible, chosen by whether the type is IdentityFromSearch.
            this.sgVault.Widgets.ForEach(widget => widget.Visible = privateKeyType != PrivateKeyType.IdentityFromSearch);
            this.sgPrivateKeyName.Widgets.ForEach(widget => widget.Visible = privateKeyType == PrivateKeyType.IdentityFromSearch);

            // The same combo serves both lists. Setting the model to null for other types leaves
            // it empty, so CurrentVaultOrRepository returns null.
            switch (privateKeyType)
            {
                case PrivateKeyType.Repository:
                    this.cbVaultRepository.Model = this.repositoryStore;
                    break;

                case PrivateKeyType.Vault:
                    this.cbVaultRepository.Model = this.vaultStore;
                    break;

                default:
                    this.cbVaultRepository.Model = null;
                    break;
            }
        }

        private void OnPrivateKeyTypeBrowse(object sender, EventArgs args)
        {
            ActionManager.EditMyPersonalPrivateKey(this.Engine);
        }

        /// <summary>
        /// A null or empty result, as from cancelling the generator, leaves the current passphrase
        /// unchanged.
        /// </summary>
        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            string passwordGenerated = UIManager.ShowPasswordGenerator(true, null, null);
            if (string.IsNullOrEmpty(passwordGenerated) == false)
            {
                this.txtPassphrase.Password = passwordGenerated;
            }
        }

        /// <summary>
        /// Looks only at the checkbox, not the key type; the checkbox itself is sensitive only for
        /// File and Data.
        /// </summary>
        private void OnAlwaysAskPassphraseToggle(object sender, EventArgs args)
        {
            this.sgPassphrase.Widgets.ForEach(widget => widget.Sensitive = !this.ckbAlwaysAskPassphrase.Active);
        }

        private void OnFileBrowse(object sender, EventArgs args)
        {
            // Only the first selected file is used; a null or empty selection leaves the entry
            // unchanged.
            UIManager.ShowOpenPanel(FilterConsts.PRIVATE_KEY_FILTER_PRI_PPK_ALL, false, filenames =>
            {
                if (filenames.IsNullOrEmpty() == true)
                {
                    return;
                }

                this.txtFile.Text = filenames[0];
            });
        }

        /// <summary>
        /// Does nothing on an empty buffer. When the buffer holds the placeholder, the window shows
        /// the stored key data instead.
        /// </summary>
        private void OnPrivateKeyView(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtVwPrivateKey.Buffer.Text) == true)
            {
                return;
            }

            Windows.ShowPrivateKeyWindow window = new Windows.ShowPrivateKeyWindow
            {
                PrivateKeyData = this.txtVwPrivateKey.Buffer.Text == MsgResources.PrivateKeyPreviouslySaved ? this.Connection.Terminal.PrivateKeyData : this.txtVwPrivateKey.Buffer.Text
            };
            window.Run();
            // Run returns when the window closes, so it is disposed straight after.
            window.Dispose();
        }

        /// <summary>
        /// Asks for confirmation only when the buffer already has text; answering no keeps it.
        /// </summary>
        private void OnPrivateKeyPaste(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtVwPrivateKey.Buffer.Text) == false && UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToOverridePrivateKeyInformations) == false)
            {
                return;
            }

            this.txtVwPrivateKey.Buffer.Text = ClipboardManager.GetText(ClipboardManager.Selection.Clipboard);
            // The pasted data no longer comes from a file, so the tracked file name is dropped.
            this.privateKeyFileName = string.Empty;
        }

        /// <summary>
        /// Follows the same confirmation rule as paste, and also drops the tracked file name.
        /// </summary>
        private void OnPrivateKeyClear(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtVwPrivateKey.Buffer.Text) == false && UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToDeletePrivateKeyInformations) == false)
            {
                return;
            }

            this.txtVwPrivateKey.Buffer.Clear();
            this.privateKeyFileName = string.Empty;
        }

        private void OnPrivateKeyGenerate(object sender, EventArgs args)
        {
            using Windows.SSHKeyGeneratorWindow form = new Windows.SSHKeyGeneratorWindow(this.Connection);

            // The buffer changes only when the dialog returns Ok and a key was actually generated;
            // the tracked file name is left as it was.
            if (form.Run() != (int)Gtk.ResponseType.Ok)
            {
                return;
            }

            if (form.PrivateKeyGenerated == false)
            {
                return;
            }

            this.txtVwPrivateKey.Buffer.Text = form.PrivateKeyText;
        }

        /// <summary>
        /// Loads a key file's text into the data buffer and remembers its path. Exceptions raised
        /// inside the try are logged silently and also shown to the user with their message.
        /// </summary>
        private void OnPrivateKeyDataBrowse(object sender, EventArgs args)
        {
            try
            {
                UIManager.ShowOpenPanel(FilterConsts.PRIVATE_KEY_FILTER_PRI_PPK_ALL, false, filenames =>
                {
                    if (filenames.IsNullOrEmpty() == false)
                    {
                        string privateKeyFileData = File.ReadAllText(filenames[0]);

                        // Strips trailing line breaks only when the text ends with a full
                        // Environment.NewLine. TrimEnd then removes every trailing newline
                        // character, so with "\r\n" the text "key\r\n\r\n" becomes "key".
                        if (privateKeyFileData.EndsWith(Environment.NewLine))
                        {
                            privateKeyFileData = privateKeyFileData.TrimEnd(Environment.NewLine.ToCharArray());
                        }

                        this.txtVwPrivateKey.Buffer.Text = privateKeyFileData;
                        this.privateKeyFileName = filenames[0];
                    }
                });
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                UIManager.ShowErrorMessage(MsgResources.UnableToLoadTheData + "\r\n" + ex.Message);
            }
        }
    }
}
