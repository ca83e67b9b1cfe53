/*
 * Edits the private-key credential of a connection. The widgets come from the builder, except the
 * two password entries, which the constructor builds. Initialize wires the handlers, then either
 * runs the setup for a new entry or loads the saved settings, and finally refreshes the control
 * states. The privateKeyData field holds the private key text, whether it came from a file, the
 * clipboard or the key generator. SaveInConnection copies that text and the other fields into the
 * credentials, based on the type chosen in the combo box. Any change to the public key text
 * recomputes the fingerprint fields.
 */
using Client.Views.Controls;
using System;
using System.IO;
using System.Linq;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using LocalSSHKeyManager = Daldevel.RemoteDesktopManager.LocalSSHKeyManager;
using PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.PrivateKeyCredentialResolverConnectionTypeDescriptor))]
    public partial class CredentialResolverPrivateKeySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// InitializeNewConnection writes this value into PrivateKeyFileName when the user picks
        /// "generate", so that path is marked while the type is Data.
        /// </summary>
        public const string GENERATE_KEY_TAG = "[Generate]";

        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtFile;

        [Builder.Object] private readonly Button butEditPersonalPrivateKey;
        [Builder.Object] private readonly Button butFileBrowse;
        [Builder.Object] private readonly Button butExport;
        [Builder.Object] private readonly Button butClear;
        [Builder.Object] private readonly Button butPaste;
        [Builder.Object] private readonly Button butPrivateKeyBrowse;
        [Builder.Object] private readonly Button butViewPrivateKey;
        [Builder.Object] private readonly Button butGenerateKey;
        [Builder.Object] private readonly CheckButton chkSavePassphrase;

        [Builder.Object] private readonly TextView txtVwPrivateKey;

        /// <summary>
        /// Each row of storePrivateKeyType holds a PrivateKeyType value in column
        /// COMBOBOX_INDEX_VALUE, and CurrentPrivateKeyType reads that column from the active row.
        /// </summary>
        [Builder.Object] private readonly ComboBox cbPrivateKeyType;
        [Builder.Object] private readonly ListStore storePrivateKeyType;

        [Builder.Object] private readonly Frame framePublicKey;
        [Builder.Object] private readonly Button butExportPublicKey;
        [Builder.Object] private readonly Button butClearPublicKey;
        [Builder.Object] private readonly Button butPastePublicKey;
        [Builder.Object] private readonly Button butPublicKeyBrowse;
        [Builder.Object] private readonly TextView txtVwPublicKey;

        [Builder.Object] private readonly SizeGroup sgPassphrase;
        [Builder.Object] private readonly SizeGroup sgPassword;

        [Builder.Object] private readonly CheckButton chkAutomaticallyLoadToKeyAgent;

        /// <summary>
        /// LoadFingerprintInformation fills these read-only style fields each time the public key
        /// buffer changes.
        /// </summary>
        [Builder.Object] private readonly Entry txtMD5;
        [Builder.Object] private readonly Entry txtSHA256;
        [Builder.Object] private readonly Entry txtSHA1;
        [Builder.Object] private readonly Entry txtComment;

        /// <summary>
        /// These are built in the constructor rather than bound by attribute, because each one
        /// pairs a raw entry with its own show-password button.
        /// </summary>
        private readonly PasswordEntry txtPassphrase;
        private readonly PasswordEntry txtPassword;

        private const int COMBOBOX_INDEX_VALUE = 1;

        /// <summary>
        /// This holds the private key text that SaveInConnection (Data), OnExport, OnPrivateKeyView
        /// and GeneratePublicKey read. LoadPrivateKey, GeneratePublicKey (File case), OnGenerateKey
        /// and OnPrivateKeyPaste set it, and OnPrivateKeyClear empties it.
        /// </summary>
        private string privateKeyData;
        
        public CredentialResolverPrivateKeySettingsView(ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            {
                // Setting TouchConnection to the base class Connection ties each entry to the
                // connection being edited.
                txtPassphrase = new PasswordEntry(Builder.GetRawOwnedObject("txtPassphrase"),
                    new PasswordVisibilityButton(Builder.GetRawOwnedObject("butShowPassphrase")))
                {
                    TouchConnection = Connection
                };
                txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"),
                    new PasswordVisibilityButton(Builder.GetRawOwnedObject("butShowPassword")))
                {
                    TouchConnection = Connection
                };
            }
        }

        /// <summary>
        /// The handlers are attached before the settings load, so a public key filled in during
        /// loading already updates the fingerprints. SetControlStates runs last so the controls
        /// match the loaded type.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // This fires on programmatic changes too, such as paste, file load, generation or
            // clear, not only on typing.
            txtVwPublicKey.Buffer.Changed += (sender, args) => LoadFingerprintInformation();
            chkSavePassphrase.Toggled += (sender, args) => this.SetControlStates();
            if (this.IsNew)
            {
                this.InitializeNewConnection(Connection);
            }
            else
            {
                this.LoadSettings();
            }
            this.SetControlStates();
        }

        /// <summary>
        /// Returns true without touching anything when the credential type is not PrivateKey.
        /// Returns false only when the File type has no file name outside template or
        /// default-settings mode.
        /// </summary>
        public override bool SaveInConnection(Daldevel.RemoteDesktopManager.Business.Connection connectionToSave)
        {
            if (connectionToSave.Credentials.CredentialType != Daldevel.RemoteDesktopManager.CredentialResolverConnectionType.PrivateKey)
            {
                return true;
            }

            var privateKeyType = CurrentPrivateKeyType;
            if (!this.IsTemplateOrDefaultSettingsMode && privateKeyType == PrivateKeyType.File && string.IsNullOrEmpty(txtFile.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.PrivateKeyFilenameIsRequired);
                return false;
            }

            // Clearing first means the passphrase stays empty for every type unless the save
            // checkbox is on and the type is File or Data. The prompt flag is stored as the
            // inverse of that checkbox.
            connectionToSave.Credentials.PrivateKeyPassPhrase = String.Empty;
            connectionToSave.Credentials.PrivateKeyType = privateKeyType;
            connectionToSave.Credentials.PrivateKeyPromptForPassPhrase = !chkSavePassphrase.Active;

            // Each branch sets its own fields and empties those that belong to other key sources.
            // For example, switching a saved Data entry to File empties PrivateKeyData and
            // PublicKey.
            switch (connectionToSave.Credentials.PrivateKeyType)
            {
                case PrivateKeyType.NoKey:
                    connectionToSave.Credentials.PrivateKeyType = PrivateKeyType.NoKey;
                    connectionToSave.PrivateKeyConnectionID = String.Empty;
                    connectionToSave.Credentials.PrivateKeyFileName = String.Empty;
                    connectionToSave.Credentials.PrivateKeyData = String.Empty;
                    connectionToSave.Credentials.PrivateKeyPassPhrase = String.Empty;
                    connectionToSave.Credentials.PrivateKeyOverrideUsername = String.Empty;
                    connectionToSave.Credentials.PrivateKeyOverridePassword = String.Empty;
                    connectionToSave.Credentials.PublicKey = String.Empty;
                    break;
                case PrivateKeyType.File:
                    connectionToSave.Credentials.PrivateKeyType = PrivateKeyType.File;
                    connectionToSave.PrivateKeyConnectionID = String.Empty;
                    connectionToSave.Credentials.PrivateKeyFileName = txtFile.Text;
                    connectionToSave.Credentials.PrivateKeyData = String.Empty;
                    connectionToSave.Credentials.PrivateKeyOverrideUsername = txtUsername.Text;
                    connectionToSave.Credentials.PrivateKeyOverridePassword = txtPassword.Password;
                    connectionToSave.Credentials.PublicKey = String.Empty;
                    if (chkSavePassphrase.Active)
                    {
                        connectionToSave.Credentials.PrivateKeyPassPhrase = this.txtPassphrase.Password;
                    }
                    break;
                case PrivateKeyType.Data:
                    connectionToSave.Credentials.PrivateKeyType = PrivateKeyType.Data;
                    connectionToSave.PrivateKeyConnectionID = String.Empty;
                    connectionToSave.Credentials.PrivateKeyFileName = String.Empty;
                    // The stored value comes from the privateKeyData field, not from the text
                    // shown in txtVwPrivateKey.
                    connectionToSave.Credentials.PrivateKeyData = this.privateKeyData;
                    connectionToSave.Credentials.PrivateKeyOverrideUsername = txtUsername.Text;
                    connectionToSave.Credentials.PrivateKeyOverridePassword = this.txtPassword.Password;
                    connectionToSave.Credentials.PublicKey = this.txtVwPublicKey.Buffer.Text;
                    if (chkSavePassphrase.Active)
                    {
                        connectionToSave.Credentials.PrivateKeyPassPhrase = this.txtPassphrase.Password;
                    }
                    break;
                // This clears the same fields as NoKey; only the recorded type differs.
                case PrivateKeyType.MyDefault:
                    connectionToSave.Credentials.PrivateKeyType = PrivateKeyType.MyDefault;
                    connectionToSave.PrivateKeyConnectionID = String.Empty;
                    connectionToSave.Credentials.PrivateKeyFileName = String.Empty;
                    connectionToSave.Credentials.PrivateKeyData = String.Empty;
                    connectionToSave.Credentials.PrivateKeyPassPhrase = String.Empty;
                    connectionToSave.Credentials.PrivateKeyOverrideUsername = String.Empty;
                    connectionToSave.Credentials.PrivateKeyOverridePassword = String.Empty;
                    connectionToSave.Credentials.PublicKey = String.Empty;
                    break;
            }

            // This is written for every private-key type, including NoKey and MyDefault.
            connectionToSave.Credentials.PrivateKeyAutomaticallyLoadToKeyAgent = chkAutomaticallyLoadToKeyAgent.Active;
            return true;
        }

        /// <summary>
        /// The configuration prompt appears only when PrivateKeyData or PublicKey is empty. The
        /// choice sets the key type before LoadSettings, so the combo box shows it. After that, the
        /// matching button is clicked programmatically to start that workflow.
        /// </summary>
        private void InitializeNewConnection(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            // The value -1 means no prompt was shown, so the second switch clicks no button.
            var action = -1;

            if (string.IsNullOrEmpty(connection.Credentials.PrivateKeyData) || string.IsNullOrEmpty(connection.Credentials.PublicKey))
            {
                var (result, resultId) = UIManager.ShowGenericCommandLinkPrompt(ImageResources.RibbonPrivateKeyLarge,
                    UIResources.lblConfigurationMode,
                    UIResources.gbGenerateSSHKey,
                    UIResources.gbImportSSHKey,
                    UIResources.gbLinkLocalSSHKey);

                action = resultId;

                if (result != DialogResult.Cancel)
                {
                    // Choice 0 (generate) and choice 1 (import) both store the key inline as Data,
                    // and generate also sets the tag. Any other non-cancel choice links a local
                    // file with the File type.
                    switch (action)
                    {
                        case 0: //Generate SSH key
                            connection.Credentials.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.Data;
                            connection.Credentials.PrivateKeyFileName = GENERATE_KEY_TAG;
                            break;
                        case 1: //Import SSH key from file system
                            connection.Credentials.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.Data;
                            break;
                        default: //Link local SSH key from file system
                            connection.Credentials.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.File;
                            break;
                    }
                }
            }

            // Loading must come before the clicks below, because the handlers branch on the type
            // that LoadSettings puts into the combo box.
            this.LoadSettings();

            switch (action)
            {
                case 0:
                    // Click emits the button's clicked signal, so the same handler runs as for a
                    // user press.
                    butGenerateKey.Click();
                    break;
                case 1:
                    butPrivateKeyBrowse.Click();
                    break;
                // This runs LoadPrivateKey through OnFileBrowse. With the File type selected, it
                // stores only the path and looks for a public key beside it.
                case 2:
                    butFileBrowse.Click();
                    break;
            }
        }

        /// <summary>
        /// An empty public key clears the three hash fields and returns. Otherwise the key text is
        /// passed to LocalSSHKeyManager, and its MD5, SHA1 and SHA256 fingerprints and comment are
        /// shown.
        /// </summary>
        private void LoadFingerprintInformation()
        {
            if (string.IsNullOrEmpty(txtVwPublicKey.Buffer.Text))
            {
                txtMD5.Text = string.Empty;
                txtSHA1.Text = string.Empty;
                txtSHA256.Text = string.Empty;
                return;
            }

            var fingerprintInfo = LocalSSHKeyManager.GetFingerprintInfo(txtVwPublicKey.Buffer.Text);
            txtMD5.Text = fingerprintInfo.MD5Fingerprint;
            txtSHA1.Text = fingerprintInfo.SHA1Fingerprint;
            txtSHA256.Text = fingerprintInfo.SHA256Fingerprint;
            // TrimEnd removes trailing whitespace, such as a final newline, from the key comment.
            txtComment.Text = fingerprintInfo.Comment.TrimEnd();
        }

        /// <summary>
        /// The getter reads the PrivateKeyType stored in column 1 of the active combo row.
        /// </summary>
        PrivateKeyType CurrentPrivateKeyType
        {
            get
            {
                if (cbPrivateKeyType.GetActiveIter(out TreeIter iter))
                {
                    return (PrivateKeyType) storePrivateKeyType.GetValue(iter, COMBOBOX_INDEX_VALUE);
                }
                // With no active row, NoKey is the fallback, so SaveInConnection then clears
                // every key field for this entry.
                return PrivateKeyType.NoKey;
            }
        }

        #region CallBack

        private void OnPrivateKeyTypeChange(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// Editing of the personal private key is delegated entirely to the action service for the
        /// current engine.
        /// </summary>
        private void OnPersonalPrivateKeyBrowse(object sender, EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Kernel.ActionService.EditMyPersonalPrivateKey(this.Engine);
        }

        private void OnGeneratePassphrase(object sender, EventArgs args)
        {
            // An empty result from the generator keeps the current passphrase, so dismissing the
            // generator changes nothing.
            var generate = UIManager.ShowPasswordGenerator(true);
            this.txtPassphrase.Password = !string.IsNullOrEmpty(generate) ? generate : this.txtPassphrase.Password;
        }

        private void OnGeneratePassword(object sender, EventArgs args)
        {
            var generate = UIManager.ShowPasswordGenerator(true);
            // Same rule as the passphrase: an empty result keeps the existing password.
            this.txtPassword.Password = !string.IsNullOrEmpty(generate) ? generate : this.txtPassword.Password;
        }

        private void OnAlwaysAskPassphraseToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
        #endregion

        #region Private Key Call Back
        
        /// <summary>
        /// With the File type and an existing file, the file is read again into privateKeyData, so
        /// the derived public key matches the file's current content. Otherwise the key already in
        /// privateKeyData is used. The passphrase and the inverse of the save checkbox go to
        /// PrivateKeyManager. The result replaces the public key text, which in turn refreshes the
        /// fingerprints.
        /// </summary>
        private void GeneratePublicKey()
        {
            var privateKey = this.privateKeyData;
            if (this.CurrentPrivateKeyType == PrivateKeyType.File && File.Exists(txtFile.Text))
            {
                privateKey = this.privateKeyData = File.ReadAllText(txtFile.Text);
            }

            txtVwPublicKey.Buffer.Text = PrivateKeyManager.GetPublicKeyFromPrivateKey(privateKey,
                this.txtPassphrase.Password, !chkSavePassphrase.Active);
        }

        private void LoadPublicKey(string fileName)
        {
            // An empty file name is a no-op and leaves the public key unchanged.
            if (string.IsNullOrEmpty(fileName)) { return; }

            this.txtVwPublicKey.Editable = false;
            this.txtVwPublicKey.Buffer.Text = FileUtils.ReadAllText(fileName);
            this.txtVwPublicKey.Editable = true;

            // For new entries, the entry name is suggested from the file name; for example,
            // "id_rsa.pub" becomes "id_rsa".
            if (this.IsNew)
            {
                OptionChangeManager.SignalChanges(this, "EntryName", System.IO.Path.GetFileNameWithoutExtension(fileName));
            }
            this.SetControlStates();
        }

        /// <summary>
        /// This returns without changes unless LocalSSHKeyManager recognises the file as a private
        /// key. The candidate public key names are tried in order, and the first file that exists
        /// is loaded. If none exists, the public key is derived from the private key.
        /// </summary>
        private void LoadPublicKeyInformationFromPrivateKey(string fileName)
        {
            if (!LocalSSHKeyManager.IsPrivateKey(fileName))
            {
                return;
            }

            var canditatePulicKeyFileNames = LocalSSHKeyManager.GetPublicKeyFileNames(fileName);

            bool loaded = false;
            foreach (var fn in canditatePulicKeyFileNames)
            {
                if (File.Exists(fn))
                {
                    LoadPublicKey(fn);
                    loaded = true;
                    break;
                }
            }

            if (!loaded)
            {
                GeneratePublicKey();
            }
        }

        /// <summary>
        /// With no file name given, an open panel asks for one, and only its first selection is
        /// used. A missing choice returns early. In File mode only the path is kept, and the public
        /// key comes from files beside it. Otherwise, a public key file is routed to LoadPublicKey.
        /// Any other file is read into the text view and privateKeyData, and its path is also put
        /// in txtFile.
        /// </summary>
        private void LoadPrivateKey(string fileName = null)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Daldevel.RemoteDesktopManager.Kernel.UIService.ShowOpenPanel(Daldevel.RemoteDesktopManager.FilterConsts.PRIVATE_KEY_FILTER_PRI_PPK_ALL, false, true).FirstOrDefault();
            }

            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            if (WidgetUtils.GetSelectedValue<PrivateKeyType>(cbPrivateKeyType, -1) == PrivateKeyType.File)
            {
                txtFile.Text = fileName;
                LoadPublicKeyInformationFromPrivateKey(fileName);
            }
            else
            {
                if (LocalSSHKeyManager.IsPublicKey(fileName))
                {
                    LoadPublicKey(fileName);
                    // This returns here because LoadPublicKey already signals the entry name and
                    // refreshes the control states.
                    return;
                }

                txtVwPrivateKey.Editable = false;
                txtVwPrivateKey.Buffer.Text = FileUtils.ReadAllText(fileName);
                privateKeyData = txtVwPrivateKey.Buffer.Text;

                txtFile.Text = fileName;
                txtVwPrivateKey.Editable = true;

                // The public key is derived only when the public key box is empty, so an existing
                // public key is not overwritten.
                if (string.IsNullOrEmpty(txtVwPublicKey.Buffer.Text))
                {
                    GeneratePublicKey();
                }
            }

            if (this.IsNew)
            {

                // For example, choosing ".../id_ed25519" suggests "id_ed25519" as the entry name
                // on new entries.
                OptionChangeManager.SignalChanges(this, "EntryName", System.IO.Path.GetFileNameWithoutExtension(fileName));
            }

            this.SetControlStates();
        }

        private void OnFileBrowse(object sender, EventArgs args)
        {
            this.LoadPrivateKey();
        }

        /// <summary>
        /// Export does nothing unless the engine context reports an administrator and there is
        /// private key text to write.
        /// </summary>
        private void OnExport(object sender, EventArgs args)
        {
            if (!this.Engine.Context.IsAdministrator) { return; }

            if (string.IsNullOrEmpty(privateKeyData))
            {
                return;
            }

            var filters = Daldevel.RemoteDesktopManager.FilterConsts.PRIVATE_KEY_FILTER_PRI_PPK_ALL;
            Array.Reverse(filters);
            
            UIManager.ShowSavePanel(filters, string.Empty,
                action: (selectedFile) =>
                {
                    if (string.IsNullOrWhiteSpace(selectedFile))
                    {
                        return;
                    }

                    try
                    {
                        System.IO.File.WriteAllText(selectedFile, this.privateKeyData);
                    }
                    catch (Exception e)
                    {
                        UIManager.ShowErrorMessage(e.Message);
                    }
                });
        }

        /// <summary>
        /// Nothing happens when the public key box is empty. Otherwise the box text is written
        /// as-is to the chosen file, and write errors are reported in a message.
        /// </summary>
        private void OnExportPublicKey(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtVwPublicKey.Buffer.Text))
            {
                return;
            }
            UIManager.ShowSavePanel(Daldevel.RemoteDesktopManager.FilterConsts.PUBLIC_KEY_FILTER, string.Empty,
                action: (selectedFile) =>
                {
                    if (string.IsNullOrEmpty(selectedFile))
                    {
                        return;
                    }

                    try
                    {
                        System.IO.File.WriteAllText(selectedFile, this.txtVwPublicKey.Buffer.Text);
                    }
                    catch (Exception e)
                    {
                        UIManager.ShowErrorMessage(e.Message);
                    }
                });
        }

        /// <summary>
        /// The generator's output is taken only when the dialog returns OK and reports a generated
        /// key. The private key text updates both the view and privateKeyData, and setting the
        /// public key refreshes the fingerprints.
        /// </summary>
        private void OnGenerateKey(object sender, EventArgs args)
        {
            using var window = new SSHKeyGeneratorWindow(Connection);
            if ((ResponseType) window.Run() != ResponseType.Ok)
            {
                return;
            }

            if (!window.PrivateKeyGenerated)
            {
                return;
            }

            txtVwPrivateKey.Buffer.Text = this.privateKeyData = window.PrivateKeyText;
            txtVwPublicKey.Buffer.Text = window.PublicKeyText;
        }

        /// <summary>
        /// The security check for revealing passwords runs first; then the window opens only if
        /// there is key text to show.
        /// </summary>
        private void OnPrivateKeyView(object sender, EventArgs args)
        {
            if (!EngineCurrencyManager.EngineOrDefault(Connection).Security.AllowRevealPassword(this.Connection, false))
            {
                return;
            }

            if (string.IsNullOrEmpty(privateKeyData))
            {
                return;
            }

            using var window = new ShowPrivateKeyWindow { PrivateKeyData = this.privateKeyData };
            window.Run();
        }

        /// <summary>
        /// Confirmation is asked only when a private key is already loaded. Declining keeps the
        /// current key, and accepting replaces both the view text and privateKeyData with the
        /// clipboard text.
        /// </summary>
        private void OnPrivateKeyPaste(object sender, EventArgs args)
        {
            if (!string.IsNullOrEmpty(privateKeyData) && !UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToOverridePrivateKeyInformations))
            {
                return;
            }
            txtVwPrivateKey.Buffer.Text = privateKeyData = ClipboardManager.GetText(ClipboardManager.Selection.Clipboard);
        }

        /// <summary>
        /// The override confirmation appears only when the public key box already has text. The
        /// pasted text then triggers the fingerprint update.
        /// </summary>
        private void OnPublicKeyPaste(object sender, EventArgs args)
        {
            if (!String.IsNullOrEmpty(txtVwPublicKey.Buffer.Text) && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToOverridePublicKeyInformation, false, MessageBoxIcon.Question))
            {
                return;
            }
            
            txtVwPublicKey.Buffer.Text = ClipboardManager.GetText(ClipboardManager.Selection.Clipboard);
        }
        
        /// <summary>
        /// Both privateKeyData and the view are emptied, so a later save in Data mode stores an
        /// empty key.
        /// </summary>
        private void OnPrivateKeyClear(object sender, EventArgs args)
        {
            if (!string.IsNullOrEmpty(privateKeyData) && !UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToDeletePrivateKeyInformations))
            {
                return;
            }

            privateKeyData = string.Empty;
            txtVwPrivateKey.Buffer.Clear();
        }

        /// <summary>
        /// Emptying the buffer also clears the hash fingerprint fields through the change handler.
        /// </summary>
        private void OnPublicKeyClear(object sender, EventArgs args)
        {
            if (!string.IsNullOrEmpty(txtVwPublicKey.Buffer.Text) && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToDeletePublicKeyInformation, false, MessageBoxIcon.Question))
            {
                return;
            }

            txtVwPublicKey.Buffer.Text = string.Empty;
        }

        /// <summary>
        /// This is the same LoadPrivateKey flow as the file browse button. Which branch runs
        /// depends on the type selected in the combo box, not on the button pressed.
        /// </summary>
        private void OnPrivateKeyDataBrowse(object sender, EventArgs args)
        {
            this.LoadPrivateKey();
        }

        private void OnPublicKeyDataBrowse(object sender, EventArgs args)
        {
            // Only the first selected file is read. A null or empty selection returns without
            // changes.
            UIManager.ShowOpenPanel(Daldevel.RemoteDesktopManager.FilterConsts.PUBLIC_KEY_FILTER, false, (filenames) =>
            {
                if (ArrayUtils.IsNullOrEmpty(filenames) || string.IsNullOrEmpty(filenames[0]))
                {
                    return;
                }

                try
                {
                    var publicKey = System.IO.File.ReadAllText(filenames[0]);
                    if (publicKey.EndsWith(System.Environment.NewLine))
                    {
                        // TrimEnd with the newline characters strips every trailing CR or LF. For
                        // example, "key user\n\n" becomes "key user" when NewLine is "\n".
                        publicKey = publicKey.TrimEnd(System.Environment.NewLine.ToCharArray());
                    }

                    this.txtVwPublicKey.Buffer.Text = publicKey;
                }
                catch (Exception ex)
                {
                    // Read errors are logged silently and also shown to the user, together with
                    // the exception message.
                    LogManager.LogSilentError(ex, true);
                    UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToLoadTheData + "\n" + ex.Message);
                }
            });
        }
        #endregion
    }
}
