/*
 * A settings view for how an SSH shell connection gets its private key: none, the default key, a
 * file, pasted key data, a credential from a private vault or a data-source repository, or a
 * search by key name. The constructor fills the widgets from the connection through LoadSettings.
 * The type-change handler enables, disables or hides widget groups and gives the shared
 * vault/repository combo box the store that fits the type. SaveInConnection writes only the fields
 * the selected type uses and blanks the rest. The key-data handlers keep privateKeyFileName in
 * step with where the buffer text came from.
 */
using Client.Classes;
using Client.Classes.Controls;
using Client.Utils;
using Client.Utils.Builders;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.IO;
using System.Linq;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public class SshShellConnectionSettingsPrivateKeyView : BaseSshShellConnectionSettingsView
    {
        /// <summary>
        /// Column holding the typed value in every store used here; column 0 holds the display
        /// text, as the AppendValues(name, value) calls show.
        /// </summary>
        private const int COMBOBOX_INDEX_VALUE = 1;

        [Builder.Object]
        private readonly Entry txtFile = null;
        [Builder.Object]
        private readonly Button butPrivateKeyTypeBrowse = null;
        [Builder.Object]
        private readonly Button butFileBrowse = null;
        [Builder.Object]
        private readonly Frame frmPrivateKey = null;
        [Builder.Object]
        private readonly Gtk.CheckButton ckbAlwaysAskPassphrase = null;
        [Builder.Object]
        private readonly TextView txtVwPrivateKey = null;
        [Builder.Object]
        private readonly Entry txtPrivateKeyName = null;
        [Builder.Object]
        private readonly ComboBox cbPrivateKeyType = null;
        [Builder.Object]
        private readonly ComboBox cbVaultRepository = null;
        [Builder.Object]
        private readonly ListStore privateKeyTypeStore = null;
        [Builder.Object]
        private readonly ListStore vaultStore = null;
        [Builder.Object]
        private readonly ListStore repositoryStore = null;
        [Builder.Object]
        private readonly SizeGroup sgPassphrase = null;
        [Builder.Object]
        private readonly SizeGroup sgPrivateKeyName = null;
        [Builder.Object]
        private readonly SizeGroup sgVault = null;

        /// <summary>
        /// Returns Undefined when nothing is selected, and SaveInConnection treats Undefined like
        /// MyDefault.
        /// </summary>
        private PrivateKeyType CurrentPrivateKeyType
        {
            get
            {
                if (cbPrivateKeyType.GetActiveIter(out TreeIter it))
                {
                    return (PrivateKeyType)privateKeyTypeStore.GetValue(it, COMBOBOX_INDEX_VALUE);
                }

                return PrivateKeyType.Undefined;
            }
        }

        /// <summary>
        /// The combo box's model is swapped between vaultStore, repositoryStore and null as the
        /// type changes. The Model?. check guards the null case, and the as-cast yields null for a
        /// non-Connection value.
        /// </summary>
        private Connection CurrentVaultOrRepository
        {
            get
            {
                if (cbVaultRepository.GetActiveIter(out TreeIter iter))
                {
                    return cbVaultRepository.Model?.GetValue(iter, COMBOBOX_INDEX_VALUE) as Connection;
                }

                return null;
            }
        }

        private readonly PasswordEntry txtPassphrase;
        /// <summary>
        /// Source path of the text in the key-data buffer: set by OnPrivateKeyDataBrowse and reset
        /// to empty by paste or clear. It is saved as the file name only for the Data type.
        /// </summary>
        private string privateKeyFileName = string.Empty;

        public SshShellConnectionSettingsPrivateKeyView(Connection connection, ConnectionEngine engine) : base(connection, engine)
        {
            // The passphrase entry is built here from raw builder objects rather than bound by
            // attribute. It must exist before LoadSettings runs, because LoadSettings writes its
            // Password.
            txtPassphrase = new PasswordEntry(Builder.GetRawOwnedObject("txtPassphrase"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butShowPassphrase")))
            {
                TouchConnection = Connection,
            };

            LoadSettings();
        }
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Cleared first so every type that does not set a passphrase below, or the always-ask
            // case, saves an empty one.
            connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;

            connectionToSave.Terminal.PrivateKeyType = CurrentPrivateKeyType;

            switch (connectionToSave.Terminal.PrivateKeyType)
            {
                // Undefined and MyDefault keep no key source of their own, so all four source
                // fields are blanked.
                case PrivateKeyType.Undefined:
                case PrivateKeyType.MyDefault:
                    connectionToSave.PrivateKeyConnectionID = string.Empty;
                    connectionToSave.PrivateKeySearchString = string.Empty;
                    connectionToSave.Terminal.PrivateKeyFileName = string.Empty;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;

                    break;

                case PrivateKeyType.File:
                    connectionToSave.PrivateKeyConnectionID = string.Empty;
                    connectionToSave.PrivateKeySearchString = string.Empty;

                    connectionToSave.Terminal.PrivateKeyFileName = txtFile.Text;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;

                    if (!ckbAlwaysAskPassphrase.Active)
                    {
                        connectionToSave.Terminal.PrivateKeyPassPhrase = txtPassphrase.Password;
                    }

                    break;

                case PrivateKeyType.Data:
                    connectionToSave.PrivateKeyConnectionID = string.Empty;
                    connectionToSave.PrivateKeySearchString = string.Empty;

                    connectionToSave.Terminal.PrivateKeyFileName = privateKeyFileName;
                    // If the buffer still shows the placeholder put in by LoadSettings, the user
                    // never changed the key. The stored data is then copied from the view's
                    // Connection instead of saving the placeholder text itself.
                    connectionToSave.Terminal.PrivateKeyData = txtVwPrivateKey.Buffer.Text == MsgResources.PrivateKeyPreviouslySaved
                        ? Connection.Terminal.PrivateKeyData
                        : txtVwPrivateKey.Buffer.Text;

                    if (!ckbAlwaysAskPassphrase.Active)
                    {
                        connectionToSave.Terminal.PrivateKeyPassPhrase = txtPassphrase.Password;
                    }

                    break;

                case PrivateKeyType.PrivateVault:
                case PrivateKeyType.Link:
                    // PrivateVault and Link both store the selected credential's ID. With no
                    // selection, the empty string is stored.
                    connectionToSave.PrivateKeyConnectionID = CurrentVaultOrRepository?.ID.ToString() ?? string.Empty;
                    connectionToSave.PrivateKeySearchString = string.Empty;

                    connectionToSave.Terminal.PrivateKeyFileName = string.Empty;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;

                    break;

                case PrivateKeyType.IdentityFromSearch:
                    connectionToSave.PrivateKeyConnectionID = string.Empty;
                    connectionToSave.PrivateKeySearchString = txtPrivateKeyName.Text;

                    connectionToSave.Terminal.PrivateKeyFileName = string.Empty;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;

                    break;
            }

            return true;
        }

        private void LoadSettings()
        {
            // Seeds privateKeyFileName, so a Data key saved without changes keeps its recorded
            // source path.
            txtFile.Text = privateKeyFileName = Connection.Terminal.PrivateKeyFileName;
            txtVwPrivateKey.Buffer.Text = Connection.Terminal.PrivateKeyData;

            // Selects the entry equal to the stored type and leaves out the types that
            // PrivateKeyManager excludes for this engine's private flag.
            cbPrivateKeyType.PopulateLocalized(value => value == Connection.Terminal.PrivateKeyType, PrivateKeyManager.GetExludedKeyTypes(Engine.IsPrivate));

            // Both stores are filled at load time, whatever the type, so switching types later
            // only has to swap the combo box model.
            PrivateConnectionManager.Engine.CredentialsWithSubConnections
                .Where(CredentialTypeManager.SupportPrivateKey)
                .ForEach(value =>
                {
                    TreeIter iter = vaultStore.AppendValues(value.GetNameFull(), value);
                    // Matches on both type and ID, so an ID stored for a Link key does not select
                    // an entry in the vault list.
                    if (Connection.Terminal.PrivateKeyType == PrivateKeyType.PrivateVault && Connection.PrivateKeyConnectionID == value.ID.ToString())
                    {
                        cbVaultRepository.SetActiveIter(iter);
                    }
                });

            EngineCurrencyManager.DataSourceEngine.CredentialsWithSubConnections
                .Where(CredentialTypeManager.SupportPrivateKey)
                .ForEach(value =>
                {
                    TreeIter iter = repositoryStore.AppendValues(value.GetNameFull(), value);
                    if (Connection.Terminal.PrivateKeyType == PrivateKeyType.Link && Connection.PrivateKeyConnectionID == value.ID.ToString())
                    {
                        cbVaultRepository.SetActiveIter(iter);
                    }
                });

            txtPassphrase.Password = Connection.Terminal.PrivateKeyPassPhrase;

            switch (Connection.Terminal.PrivateKeyType)
            {
                case PrivateKeyType.File:
                    txtFile.Text = Connection.Terminal.PrivateKeyFileName;
                    break;

                case PrivateKeyType.Data:
                    // The raw key loaded above is replaced by a placeholder. SaveInConnection and
                    // OnPrivateKeyView turn the placeholder back into the stored key data.
                    txtVwPrivateKey.Buffer.Text = MsgResources.PrivateKeyPreviouslySaved;
                    break;

                case PrivateKeyType.IdentityFromSearch:
                    txtPrivateKeyName.Text = Connection.PrivateKeySearchString;
                    break;
            }
        }

        private void OnPrivateKeyTypeChange(object sender, EventArgs args)
        {
            PrivateKeyType privateKeyType = CurrentPrivateKeyType;

            // The browse button here opens the personal default key editor, so it is shown only
            // for MyDefault.
            butPrivateKeyTypeBrowse.Visible = privateKeyType == PrivateKeyType.MyDefault;
            cbVaultRepository.Sensitive = privateKeyType == PrivateKeyType.Link || privateKeyType == PrivateKeyType.PrivateVault;

            sgPassphrase.Widgets.ForEach(widget =>
            {
                // The passphrase widgets are usable only for File and Data, and only when the
                // always-ask box is off. For example, File with always-ask checked leaves them
                // insensitive.
                widget.Sensitive = (privateKeyType == PrivateKeyType.Data || privateKeyType == PrivateKeyType.File) && !ckbAlwaysAskPassphrase.Active;
            });

            ckbAlwaysAskPassphrase.Sensitive = privateKeyType == PrivateKeyType.Data || privateKeyType == PrivateKeyType.File;

            txtFile.Sensitive = privateKeyType == PrivateKeyType.File;
            butFileBrowse.Sensitive = privateKeyType == PrivateKeyType.File;

            frmPrivateKey.Sensitive = privateKeyType == PrivateKeyType.Data;

            sgVault.Widgets.ForEach(widget =>
            {
                // The vault row and the key-name row take turns: IdentityFromSearch shows only the
                // name row, and every other type shows only the vault row.
                widget.Visible = privateKeyType != PrivateKeyType.IdentityFromSearch;
            });

            sgPrivateKeyName.Widgets.ForEach(widget =>
            {
                widget.Visible = privateKeyType == PrivateKeyType.IdentityFromSearch;
            });

            switch (privateKeyType)
            {
                case PrivateKeyType.Link:
                    cbVaultRepository.Model = repositoryStore;
                    break;
                case PrivateKeyType.PrivateVault:
                    cbVaultRepository.Model = vaultStore;
                    break;
                default:
                    // A null model leaves CurrentVaultOrRepository returning null for types that
                    // do not use a credential.
                    cbVaultRepository.Model = null;
                    break;
            }
        }

        private void OnPrivateKeyTypeBrowse(object sender, EventArgs args)
        {
            ActionManager.EditMyPersonalPrivateKey(Engine);
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            string pass = UIManager.ShowPasswordGenerator(true);
            // A null or empty result leaves the current passphrase unchanged.
            if (!string.IsNullOrEmpty(pass))
            {
                txtPassphrase.Password = pass;
            }
        }

        private void OnAlwaysAskPassphraseToggle(object sender, EventArgs args)
        {
            // Reads only the checkbox, not the key type. The checkbox itself is insensitive unless
            // the type is Data or File.
            sgPassphrase.Widgets.ForEach(widget =>
            {
                widget.Sensitive = !ckbAlwaysAskPassphrase.Active;
            });
        }

        private void OnFileBrowse(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.PRIVATE_KEY_FILTER_PRI_PPK_ALL, false, filenames =>
            {
                // Cancelling or picking nothing leaves the path as it was. Otherwise only the
                // first chosen file is used.
                if (filenames.IsNullOrEmpty())
                {
                    return;
                }

                txtFile.Text = filenames[0];
            });
        }

        private void OnPrivateKeyView(object sender, EventArgs args)
        {
            // With an empty buffer there is nothing to show, so no window opens.
            if (string.IsNullOrEmpty(txtVwPrivateKey.Buffer.Text))
            {
                return;
            }

            using (ShowPrivateKeyWindow privateKeyWindow = new ShowPrivateKeyWindow
            {
                PrivateKeyData = txtVwPrivateKey.Buffer.Text == MsgResources.PrivateKeyPreviouslySaved
                    ? Connection.Terminal.PrivateKeyData
                    : txtVwPrivateKey.Buffer.Text
            })
            {
                privateKeyWindow.Run();
            }
        }

        private void OnPrivateKeyPaste(object sender, EventArgs args)
        {
            // Asks for confirmation only when the buffer holds text. An empty buffer is
            // overwritten without asking.
            if (!string.IsNullOrEmpty(txtVwPrivateKey.Buffer.Text) && !UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToOverridePrivateKeyInformations))
            {
                return;
            }

            txtVwPrivateKey.Buffer.Text = ClipboardManager.GetText();
            // Pasted text has no file behind it, so the recorded source path is dropped.
            privateKeyFileName = string.Empty;
        }

        private void OnPrivateKeyClear(object sender, EventArgs args)
        {
            if (!string.IsNullOrEmpty(txtVwPrivateKey.Buffer.Text) && !UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToDeletePrivateKeyInformations))
            {
                return;
            }

            txtVwPrivateKey.Buffer.Clear();
            // With the key removed, the recorded source path is dropped as well.
            privateKeyFileName = string.Empty;
        }

        private void OnPrivateKeyGenerate(object sender, EventArgs args)
        {
            using (SSHKeyGeneratorWindow keyGenWindow = new SSHKeyGeneratorWindow(Connection))
            {
                // Any result from the window other than this code returns without touching the
                // buffer. The PrivateKeyGenerated check below covers a window closed with that
                // code but no key.
                if (keyGenWindow.Run() != -5)
                {
                    return;
                }

                if (!keyGenWindow.PrivateKeyGenerated)
                {
                    return;
                }

                // privateKeyFileName is not changed here, so a path recorded earlier stays
                // attached to the generated key.
                txtVwPrivateKey.Buffer.Text = keyGenWindow.PrivateKeyText;
            }
        }

        private void OnPrivateKeyDataBrowse(object sender, EventArgs args)
        {
            try
            {
                UIManager.ShowOpenPanel(FilterConsts.PRIVATE_KEY_FILTER_PRI_PPK_ALL, false, filenames =>
                {
                    if (filenames.IsNullOrEmpty())
                    {
                        return;
                    }

                    // Reads the whole file as text. A read error is meant to reach the catch
                    // below, which logs it and shows the message.
                    string text = File.ReadAllText(filenames[0]);

                    if (text.EndsWith(Environment.NewLine))
                    {
                        // TrimEnd strips every trailing character that appears in the newline
                        // sequence, not just one sequence. With "\n" as the newline, for example,
                        // "KEY\n\n" becomes "KEY".
                        text = text.TrimEnd(Environment.NewLine.ToCharArray());
                    }

                    txtVwPrivateKey.Buffer.Text = text;
                    // Records the file path, which SaveInConnection stores as the file name for
                    // the Data type.
                    privateKeyFileName = filenames[0];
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
