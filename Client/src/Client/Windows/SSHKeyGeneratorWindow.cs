/*
 * A modal GTK dialog that either creates a new SSH key pair or loads an existing private or public
 * key file, then shows its public text and three fingerprints and exports the key in a chosen
 * encoding. A single KeyConverter, built on first use, holds the current key. The generate and
 * load handlers fill it and call MakePublicText to refresh the shown public key. The save, OK and
 * save-as-entry handlers call MakePrivateText or MakePublicText with the chosen format and then
 * read the converter's GetKeyText, so each read must follow its matching Make call. Three flags
 * record where the key came from, and SetControlStates derives the button and frame states from
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Utils;
using ClipboardCopyMethod = Daldevel.RemoteDesktopManager.ClipboardCopyMethod;
using Connection = Daldevel.RemoteDesktopManager.Business.Connection;
using ConnectionControlStates = Daldevel.RemoteDesktopManager.Business.ConnectionControlStates;
using SSHKeyFormat = Daldevel.RemoteDesktopManager.SSHKeyFormat;
using SSHKeyType = Daldevel.RemoteDesktopManager.SSHKeyType;
using SSHPkcs1EncryptionType = Daldevel.RemoteDesktopManager.SSHPkcs1EncryptionType;
using SSHPkcs8EncryptionType = Daldevel.RemoteDesktopManager.SSHPkcs8EncryptionType;
using SSHPublicKeyFormat = Daldevel.RemoteDesktopManager.SSHPublicKeyFormat;

namespace Client.Windows
{
    public partial class SSHKeyGeneratorWindow : BaseModalDialog
    {
        /// <summary>
        /// Index of the model column that holds the typed value; LoadBits appends rows as (text,
        /// value), so column 0 is the label and column 1 is the int, for example 2048.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;


        /// <summary>
        /// Filled once by GenerateDataForComboBox and copied into the size combo by LoadBits when
        /// ECDSA is chosen.
        /// </summary>
        readonly List<int> ecdsaKeyLengths = new List<int>();
        readonly List<int> rsaKeyLengths = new List<int>();

        /// <summary>
        /// Pass null for the connection to open the dialog as a standalone generator, which shows
        /// load and save buttons instead of OK.
        /// </summary>
        public SSHKeyGeneratorWindow(Connection connection)
            : this(connection, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/SSHKeyGeneratorWindow.cs"))
        {
        }

        private SSHKeyGeneratorWindow(Connection connection, Builder builder) :
            base(builder.GetRawOwnedObject("SSHKeyGeneratorWindow"))
        {
            // Autoconnect binds the [UI] fields and handlers, so no widget may be touched before
            // it runs.
            builder.Autoconnect(this);
            this.Translate();

            // Fills the size lists before the key type combo is populated, because LoadBits copies
            // from them.
            GenerateDataForComboBox();

            this.currentConnection = connection;
            butGenerate.Sensitive = true;
            butLoadPrivateKey.Sensitive = true;
            butSavePublicKey.Sensitive = false;
            butSavePrivateKey.Sensitive = false;
            butSaveAsEntry.Sensitive = false;
            // OK hands the key back to a caller editing a connection; without a connection, file
            // load and save are offered instead.
            butOk.Visible = this.currentConnection != null;

            butLoadPrivateKey.Visible = butSavePrivateKey.Visible = this.currentConnection == null;

            cbKeyType.PopulateLocalized(value => value == SSHKeyType.RSA, [SSHKeyType.Unknown], null);
            // Starting rounds value; OnPrivateKeyFormatChanged caps it at 1000 for OpenSSH and at
            // 32768 for other formats.
            sbRounds.Value = 64;
            frmPublicKey.Visible = this.currentConnection == null;
            butLoadPublicKey.Visible = this.currentConnection == null;
            butSavePublicKey.Visible = this.currentConnection == null;

            // Both frames stay disabled until a key exists; SetControlStates enables them from the
            // flags.
            frmPublicKey.Sensitive = false;
            frmPrivateKey.Sensitive = false;

            SetControlStates();
        }

        /// <summary>
        /// Created on first use and kept for the life of the dialog; OnClose closes it only if it
        /// was created.
        /// </summary>
        public KeyConverter KeyConverter => keyConverter ??= new KeyConverter();

        /// <summary>
        /// Set to true only by OnOk once the private text is built, and reset to false at the start
        /// of every OnOk.
        /// </summary>
        public bool PrivateKeyGenerated { get; private set; }

        /// <summary>
        /// Last text built by MakePrivateText, in the chosen format and with the current
        /// passphrase.
        /// </summary>
        public string PrivateKeyText { get; private set; }

        /// <summary>
        /// Read from the display buffer, so it is the default-format public text, never a PKCS1 or
        /// PKCS8 export.
        /// </summary>
        public string PublicKeyText => txtPublicKey.Buffer.Text;

        /// <summary>
        /// Selected key size taken from the value column, or -1 when no row is active.
        /// </summary>
        int Bits
        {
            get
            {
                if (cbBits.GetActiveIter(out var iter))
                {
                    return (int)cbBits.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return -1;
            }
        }

        /// <summary>
        /// Falls back to RSA when nothing is selected, which matches the default branch of
        /// ConvertKeyType.
        /// </summary>
        SSHKeyType KeyType
        {
            get
            {
                if (cbKeyType.GetActiveIter(out var iter))
                {
                    return (SSHKeyType)cbKeyType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return SSHKeyType.RSA;
            }
        }

        /// <summary>
        /// Falls back to OpenSSH when no row is active; MakePrivateText also sends any unlisted
        /// format to the OpenSSH builder.
        /// </summary>
        SSHKeyFormat KeyFormat
        {
            get
            {
                if (cbPrivateKeyFormat.GetActiveIter(out var iter))
                {
                    return (SSHKeyFormat)cbPrivateKeyFormat.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return SSHKeyFormat.OpenSSH;
            }
        }

        /// <summary>
        /// Shares the combo with Pkcs8EncryptionType. LoadEncryptionTypes fills it with PKCS1 or
        /// PKCS8 values depending on the format, so this cast only matches while PKCS1 is selected.
        /// Returns None when nothing is active.
        /// </summary>
        SSHPkcs1EncryptionType Pkcs1EncryptionType
        {
            get
            {
                if (cbEncryptionType.GetActiveIter(out var iter))
                {
                    return (SSHPkcs1EncryptionType)cbEncryptionType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return SSHPkcs1EncryptionType.None;
            }
        }

        /// <summary>
        /// Read only by MakePrivateText in its PKCS8 branch, when the combo holds PKCS8 values.
        /// </summary>
        SSHPkcs8EncryptionType Pkcs8EncryptionType
        {
            get
            {
                if (cbEncryptionType.GetActiveIter(out var iter))
                {
                    return (SSHPkcs8EncryptionType)cbEncryptionType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return SSHPkcs8EncryptionType.None;
            }
        }

        /// <summary>
        /// Maps the UI enum to the protocol library's enum; any value not listed, such as Unknown,
        /// becomes RSA.
        /// </summary>
        private static Daldevel.Protocols.SshKeyType ConvertKeyType(SSHKeyType type)
        {
            switch (type)
            {
                default:
                case SSHKeyType.RSA:
                    return Daldevel.Protocols.SshKeyType.RSA;
                case SSHKeyType.DSA:
                    return Daldevel.Protocols.SshKeyType.DSA;
                case SSHKeyType.EcDsa:
                    return Daldevel.Protocols.SshKeyType.ECDSA;
                case SSHKeyType.Ed25519:
                    return Daldevel.Protocols.SshKeyType.ED25519;
            }
        }

        /// <summary>
        /// Only Aes128Cbc maps to a cipher; every other value gives no encryption.
        /// </summary>
        private static Daldevel.Protocols.SshPkcs1Encryption ConvertPkcs1Encryption(SSHPkcs1EncryptionType type)
        {
            switch (type)
            {
                default:
                case SSHPkcs1EncryptionType.None:
                    return Daldevel.Protocols.SshPkcs1Encryption.None;
                case SSHPkcs1EncryptionType.Aes128Cbc:
                    return Daldevel.Protocols.SshPkcs1Encryption.AES_128_CBC;
            }
        }

        /// <summary>
        /// Four ciphers map to their library counterparts; anything else, including None, gives no
        /// encryption.
        /// </summary>
        private static Daldevel.Protocols.SshPkcs8Encryption ConvertPkcs8Encryption(SSHPkcs8EncryptionType type)
        {
            switch (type)
            {
                default:
                case SSHPkcs8EncryptionType.None:
                    return Daldevel.Protocols.SshPkcs8Encryption.None;
                case SSHPkcs8EncryptionType.Aes128Gcm:
                    return Daldevel.Protocols.SshPkcs8Encryption.Aes128gcmOpenssh;
                case SSHPkcs8EncryptionType.Aes256Gcm:
                    return Daldevel.Protocols.SshPkcs8Encryption.Aes256gcmOpenssh;
                case SSHPkcs8EncryptionType.Camellia128cbc:
                    return Daldevel.Protocols.SshPkcs8Encryption.Camellia128cbcOpenssh;
                case SSHPkcs8EncryptionType.Camellia256cbc:
                    return Daldevel.Protocols.SshPkcs8Encryption.Camellia256cbcOpenssh;
            }
        }

        /// <summary>
        /// Recomputes enabled and visible states from the three flags. The constructor, OnClear,
        /// OnGenerate and each load handler call it after setting the flags.
        /// </summary>
        private void SetControlStates()
        {
            butCopyContent.Sensitive = !string.IsNullOrEmpty(txtPublicKey.Buffer.Text);
            // Saving as an entry needs a generated or loaded private key, and the main window's
            // add-entry action must be enabled.
            butSaveAsEntry.Sensitive = (loadedPrivateKey || generatedKey) &&
                                       ActionStateManager.AddEntryState.Enabled(UIManager.FrmMain, new ConnectionControlStates(Engine, UIManager.FrmMain));
            // The algorithm, size and Generate controls lock once a key is generated or a private
            // key is loaded, so the type and size shown keep matching the held key.
            lblAlgorithm.Sensitive = !generatedKey && !loadedPrivateKey && !loadedPrivateKey;
            cbKeyType.Sensitive = !generatedKey && !loadedPrivateKey && !loadedPrivateKey;
            lblKeySize.Sensitive = !generatedKey && !loadedPrivateKey && !loadedPrivateKey;
            cbBits.Sensitive = !generatedKey && !loadedPrivateKey && !loadedPrivateKey;

            // Any held key enables both format frames. Private saving needs a private key, while
            // public saving also works from a loaded public key.
            frmPublicKey.Sensitive = loadedPrivateKey || loadedPublicKey || generatedKey;
            frmPrivateKey.Sensitive = loadedPrivateKey || loadedPublicKey || generatedKey;
            butSavePrivateKey.Sensitive = generatedKey || loadedPrivateKey;
            butSavePublicKey.Sensitive = generatedKey || loadedPublicKey || loadedPrivateKey;

            butGenerate.Sensitive = !generatedKey && !loadedPrivateKey && !loadedPrivateKey;
            // Clear is offered only when the held key was generated or loaded from a private key
            // file.
            butClear.Visible = generatedKey || loadedPrivateKey || loadedPrivateKey;
        }

        /// <summary>
        /// Shows an error and returns false when the two entries differ. A matching non-empty
        /// passphrase passes. An empty one asks the user to confirm saving without protection and
        /// returns their answer.
        /// </summary>
        private bool ConfirmPassword()
        {
            if (txtPassphrase.Text != txtConfirmPassphrase.Text)
            {
                UIManager.ShowErrorMessage(MsgResources.GivenPassphrasesDoNotMatch);
                return false;
            }

            if (!string.IsNullOrEmpty(txtPassphrase.Text))
            {
                return true;
            }

            return UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToSaveThisKeyWithoutAPassphrase, false,
                       System.Windows.Forms.MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Called once from the constructor; calling it again would append duplicate sizes.
        /// </summary>
        private void GenerateDataForComboBox()
        {
            rsaKeyLengths.Add(1024);
            rsaKeyLengths.Add(2048);
            rsaKeyLengths.Add(3072);
            rsaKeyLengths.Add(4096);
            rsaKeyLengths.Add(5120);
            rsaKeyLengths.Add(6144);
            rsaKeyLengths.Add(8192);

            ecdsaKeyLengths.Add(256);
            ecdsaKeyLengths.Add(384);
            ecdsaKeyLengths.Add(521);
        }

        /// <summary>
        /// For RSA, index 1 is selected, which is 2048. For ECDSA, index 0 is selected, which is
        /// 256. DSA and Ed25519 get an empty list, and OnKeyTypeChanged hides the combo for them,
        /// so OnGenerate sends 0 bits.
        /// </summary>
        void LoadBits(SSHKeyType keyType)
        {
            var defaultValue = 0;
            var keyLengths = new List<int>();

            switch (keyType)
            {
                case SSHKeyType.RSA:
                    keyLengths = rsaKeyLengths;
                    defaultValue = 1;
                    break;
                case SSHKeyType.EcDsa:
                    keyLengths = ecdsaKeyLengths;
                    break;
            }

            try
            {
                if (!(cbBits.Model is ListStore model))
                    return;

                model.Clear();

                foreach (int keyLength in keyLengths)
                {
                    // Each row stores the display text in column 0 and the int in
                    // COMBOBOX_COLUMN_VALUE.
                    model.AppendValues(keyLength.ToString(), keyLength);
                }
            }
            finally
            {
                // Runs in finally, so the default index is applied even after the early return for
                // a model that is not a ListStore.
                cbBits.Active = defaultValue;
            }
        }

        /// <summary>
        /// Refills the encryption combo for PKCS1 or PKCS8 with None preselected; for OpenSSH and
        /// PuTTY the combo is left empty and OnPrivateKeyFormatChanged hides it.
        /// </summary>
        void LoadEncryptionTypes(SSHKeyFormat keyFormat)
        {
            if (!(cbEncryptionType.Model is ListStore model))
                return;

            model.Clear();

            switch (keyFormat)
            {
                case SSHKeyFormat.PKCS1:
                    cbEncryptionType.PopulateLocalized(value => value == SSHPkcs1EncryptionType.None, new SSHPkcs1EncryptionType[0], null);
                    break;
                case SSHKeyFormat.PKCS8:
                    cbEncryptionType.PopulateLocalized(value => value == SSHPkcs8EncryptionType.None, new SSHPkcs8EncryptionType[0], null);
                    break;
            }
        }

        /// <summary>
        /// Refills both format combos with the encodings the save and copy actions handle; OpenSSH
        /// is chosen first in each.
        /// </summary>
        void LoadKeyFormats()
        {
            // Clearing first keeps repeated loads or generations from stacking duplicate rows.
            storePublicKeyFormat.Clear();
            cbPublicKeyFormat.PopulateLocalizedFromList(new[] { SSHPublicKeyFormat.OpenSSH, SSHPublicKeyFormat.PKCS1, SSHPublicKeyFormat.PKCS8 }, SSHPublicKeyFormat.OpenSSH);

            storePrivateKeyFormat.Clear();
            cbPrivateKeyFormat.PopulateLocalizedFromList(new[] { SSHKeyFormat.OpenSSH, SSHKeyFormat.PKCS1, SSHKeyFormat.PKCS8, SSHKeyFormat.PuTTY }, SSHKeyFormat.OpenSSH);
        }

        /// <summary>
        /// Reads the file and hands it to the converter with an optional passphrase, returning the
        /// converter's code on failure. On success it shows the public text, copies type, size,
        /// comment, formats and fingerprints from the loaded key, and clears the passphrase fields.
        /// File errors propagate as exceptions.
        /// </summary>
        private CompletionCode LoadPrivateKey(string filename, string password)
        {
            var keyText = File.ReadAllText(filename);

            // An empty passphrase is passed as null, so an empty answer in the prompt counts as no
            // passphrase.
            var passwd = string.IsNullOrEmpty(password) ? null : SecretStringUtils.FromString(password);

            var code = KeyConverter.Set(keyText, passwd);

            if (code != CompletionCode.Success)
            {
                return code;
            }

            code = MakePublicText();

            if (code != CompletionCode.Success)
            {
                return code;
            }

            // Only the first word of the algorithm string is matched against the key type combo.
            cbKeyType.SelectValue(keyConverter.GetAlgo().Split(' ')[0]);
            cbBits.SelectValue(keyConverter.GetBitCount().ToString());

            // Trailing whitespace is trimmed here, but not in LoadPublicKey.
            txtComment.Text = keyConverter.GetCommentText().TrimEnd();
            LoadKeyFormats();

            txtFingerprint.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Md5);
            txtFingerprint2.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Sha1);
            txtFingerprint3.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Sha256);

            txtPassphrase.Text = String.Empty;
            txtConfirmPassphrase.Text = String.Empty;

            butSavePrivateKey.Sensitive = true;
            butSavePublicKey.Sensitive = true;

            return code;
        }

        /// <summary>
        /// Follows the same sequence as LoadPrivateKey without a passphrase, and disables private
        /// saving because the converter holds no private part.
        /// </summary>
        private CompletionCode LoadPublicKey(string filename)
        {
            var keyText = File.ReadAllText(filename);

            var code = KeyConverter.SetPublic(keyText);

            if (code != CompletionCode.Success)
            {
                return code;
            }

            code = MakePublicText();

            if (code != CompletionCode.Success)
            {
                return code;
            }

            cbKeyType.SelectValue(keyConverter.GetAlgo().Split(' ')[0]);
            cbBits.SelectValue(keyConverter.GetBitCount().ToString());

            txtComment.Text = keyConverter.GetCommentText();
            LoadKeyFormats();

            txtFingerprint.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Md5);
            txtFingerprint2.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Sha1);
            txtFingerprint3.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Sha256);

            txtPassphrase.Text = String.Empty;
            txtConfirmPassphrase.Text = String.Empty;

            butSavePrivateKey.Sensitive = false;
            butSavePublicKey.Sensitive = true;

            return code;
        }

        /// <summary>
        /// Builds the private key text in the given format with the current passphrase. Rounds
        /// reach only the OpenSSH and PKCS8 builders. The converter's GetKeyText is stored in
        /// PrivateKeyText even when the code reports a failure.
        /// </summary>
        private CompletionCode MakePrivateText(SSHKeyFormat format, int rounds)
        {
            CompletionCode code;

            var passwd = string.IsNullOrEmpty(txtPassphrase.Text) ? null : SecretStringUtils.FromString(txtPassphrase.Text);

            switch (format)
            {
                case SSHKeyFormat.PKCS1:
                    var enc1 = Pkcs1EncryptionType;
                    code = KeyConverter.MakePkcs1Text(passwd, ConvertPkcs1Encryption(enc1));
                    break;
                case SSHKeyFormat.PKCS8:
                    var enc8 = Pkcs8EncryptionType;
                    code = KeyConverter.MakePkcs8Text(passwd, ConvertPkcs8Encryption(enc8), rounds);
                    break;
                case SSHKeyFormat.PuTTY:
                    code = KeyConverter.MakePuttyText(passwd);
                    break;
                default:
                    code = KeyConverter.MakeOpenSshText(passwd, rounds);
                    break;
            }

            PrivateKeyText = KeyConverter.GetKeyText();
            return code;
        }

        /// <summary>
        /// With the default format the result refreshes the public key view. An explicit format
        /// builds an export without touching the view, and GetKeyText then returns that export
        /// until the next Make call.
        /// </summary>
        private CompletionCode MakePublicText(SSHPublicKeyFormat format = SSHPublicKeyFormat.Default)
        {
            try
            {
                switch (format)
                {
                    case SSHPublicKeyFormat.OpenSSH:
                        return KeyConverter.MakePublicOpenSshText();
                    case SSHPublicKeyFormat.PKCS1:
                        return KeyConverter.MakePublicPkcs1PemText();
                    case SSHPublicKeyFormat.PKCS8:
                        return KeyConverter.MakePublicPkcs8PemText();
                    default:
                        return KeyConverter.MakePublicText();
                }
            }
            finally
            {
                // In finally, so the view is refreshed from GetKeyText even when the build fails.
                if (format == SSHPublicKeyFormat.Default)
                {
                    txtPublicKey.Buffer.Text = KeyConverter.GetKeyText();
                }
            }
        }

        /// <summary>
        /// Rejects a comment that contains a space character; other whitespace is not checked.
        /// </summary>
        private bool ValidateGenerateParameters()
        {
            if (txtComment.Text.Contains(" "))
            {
                UIManager.ShowErrorMessage(MsgResources.CommentCannotContainAnySpaces);

                return false;
            }

            return true;
        }

        /// <summary>
        /// An empty public view is taken to mean that no key is held; otherwise the passphrase
        /// check decides.
        /// </summary>
        private bool ValidateSaveParameters()
        {
            if (string.IsNullOrEmpty(txtPublicKey.Buffer.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.APrivateKeyMustBeGeneratedOrLoadedBeforeSaving);
                return false;
            }

            return ConfirmPassword();
        }

        void OnClose(object sender, EventArgs args)
        {
            keyConverter?.Close();
        }

        /// <summary>
        /// Copies the default-format public text as shown, not the format picked in the public
        /// format combo.
        /// </summary>
        void OnCopy(object sender, EventArgs args)
        {
            ClipboardManager.Copy(Engine, txtPublicKey.Buffer.Text, false, false, ClipboardCopyMethod.Default);
        }

        /// <summary>
        /// Resets widgets and flags to the starting state. The converter keeps its key and
        /// PrivateKeyText is left unchanged until the next generate or load.
        /// </summary>
        public void OnClear(object sender, EventArgs args)
        {
            lblAlgorithm.Sensitive = true;
            cbKeyType.Sensitive = true;
            lblKeySize.Sensitive = true;
            cbBits.Sensitive = true;
            butGenerate.Sensitive = true;
            butClear.Visible = false;

            frmPublicKey.Sensitive = false;
            frmPrivateKey.Sensitive = false;

            txtPublicKey.Buffer.Text = string.Empty;
            txtFingerprint.Text = string.Empty;
            txtFingerprint2.Text = string.Empty;
            txtFingerprint3.Text = string.Empty;

            generatedKey = false;
            loadedPrivateKey = false;
            loadedPublicKey = false;
            SetControlStates();
        }

        
        /// <summary>
        /// Generates a key of the selected type and size, applies the comment and builds the
        /// default public text. It then refreshes formats and fingerprints, marks the key as
        /// generated and copies the public text to the clipboard.
        /// </summary>
        void OnGenerate(object sender, EventArgs args)
        {
            if (!ValidateGenerateParameters())
            {
                return;
            }
            
            var type = KeyType;
            var bits = 0;
            
            // A hidden size combo means DSA or Ed25519 (see OnKeyTypeChanged), so 0 is sent
            // instead of a stale size.
            if (cbBits.Visible)
            {
                bits = Bits;
            }

            if (KeyConverter.Generate(ConvertKeyType(type), bits) != CompletionCode.Success)
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs);
                LogManager.LogSilentError(KeyConverter.GetLogText());
                return;
            }

            // The comment is set before MakePublicText so that the text built next can carry it.
            KeyConverter.SetCommentText(txtComment.Text);

            if (MakePublicText() != CompletionCode.Success)
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs);
                LogManager.LogSilentError(KeyConverter.GetLogText());
                return;
            }

            LoadKeyFormats();

            txtFingerprint.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Md5);
            txtFingerprint2.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Sha1);
            txtFingerprint3.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Sha256);

            // This handler and each load handler set one source flag and clear the other two, so
            // SetControlStates sees a single origin.
            generatedKey = true;
            loadedPrivateKey = false;
            loadedPublicKey = false;

            if (!string.IsNullOrEmpty(txtPublicKey.Buffer.Text))
            {
                ClipboardManager.Copy(Engine, txtPublicKey.Buffer.Text, false, false, ClipboardCopyMethod.Default);
                Kernel.UIService.ShowMessage(MsgResources.NewPublicKeyHasBeenCopiedInTheClipboard);
            }
            SetControlStates();
        }

        /// <summary>
        /// Shows encryption choices only for PKCS1 and PKCS8, and rounds only for OpenSSH and
        /// PKCS8, then refills the encryption combo for the new format.
        /// </summary>
        void OnPrivateKeyFormatChanged(object sender, EventArgs args)
        {
            var format = KeyFormat;

            cbEncryptionType.Visible = format == SSHKeyFormat.PKCS1 || format == SSHKeyFormat.PKCS8;
            lblRounds.Visible = sbRounds.Visible = format == SSHKeyFormat.OpenSSH || format == SSHKeyFormat.PKCS8;
            sbRounds.Adjustment.Upper = format == SSHKeyFormat.OpenSSH ? 1000 : 32768;

            LoadEncryptionTypes(format);
        }

        /// <summary>
        /// Shows the size combo only for RSA and ECDSA and reloads its list, so Bits reads a size
        /// from the list of the chosen type.
        /// </summary>
        void OnKeyTypeChanged(object sender, EventArgs args)
        {
            var type = KeyType;

            cbBits.Visible = type == SSHKeyType.RSA || type == SSHKeyType.EcDsa;
            lblKeySize.Visible = type == SSHKeyType.RSA || type == SSHKeyType.EcDsa;

            LoadBits(type);
        }

        /// <summary>
        /// Opens a file chooser. The callback first tries to load without a passphrase, then loops
        /// on a passphrase prompt until the load succeeds, the prompt is cancelled or another error
        /// code appears.
        /// </summary>
        void OnLoadPrivateKey(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, filenames =>
            {
                if (filenames.IsNullOrEmpty() || string.IsNullOrEmpty(filenames[0]))
                {
                    return;
                }

                var filename = filenames[0];
                CompletionCode code;
                try
                {
                    // An exception here, such as from an unreadable file, is shown and ends the
                    // load before any flag changes.
                    code = LoadPrivateKey(filename, null);
                }
                catch (Exception e)
                {
                    UIManager.ShowErrorMessage(e.Message);
                    return;
                }

                while (code != CompletionCode.Success)
                {
                    // These three codes are answered with a passphrase prompt and a retry; any
                    // other failure is shown with its code and logged.
                    if ((int)code == -32 || (int)code == -3 || (int)code == -28)
                    {
                        // Disposed at the end of each loop pass, so every retry opens a fresh
                        // prompt.
                        using var test = new NewNameWindow()
                        {
                            HeaderTitle = MsgResources.PassphraseForTheKeyFile,
                            HeaderImage = ImageResources
                                .GetSvgLargeImage(SvgNames.Add,
                                    ImagePaletteType.Color).ToPixbuf(),
                            Label = MsgResources.Passphrase,
                            HideText = true
                        };

                        var response = test.Run();

                        if ((Gtk.ResponseType)response != Gtk.ResponseType.Ok)
                        {
                            UIManager.ShowWarningMessage(string.Format(MsgResources.LoadingOfFileXWasCanceled, filename));
                            return;
                        }

                        code = LoadPrivateKey(filename, test.NewName);
                    }
                    else
                    {
                        UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToLoadTheKey, code));
                        LogManager.LogSilentError(KeyConverter.GetLogText());
                        return;
                    }
                }

                // Flags change only after a successful load, so a failure keeps the previous
                // state.
                loadedPrivateKey = true;
                generatedKey = false;
                loadedPublicKey = false;
                SetControlStates();

                UIManager.ShowMessage(MsgResources.KeyWasSuccessfulyLoaded);
            }, null);
        }

        /// <summary>
        /// Loads a public key file, starting in the local SSH key directory. A failure shows an
        /// error, logs the converter output and leaves the flags unchanged.
        /// </summary>
        void OnLoadPublicKey(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.PUBLIC_KEY_FILTER, false, filenames =>
                {
                    if (filenames.IsNullOrEmpty() || string.IsNullOrEmpty(filenames[0]))
                        return;

                    if (LoadPublicKey(filenames[0]) != CompletionCode.Success)
                    {
                        Kernel.UIService.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs);
                        LogManager.LogSilentError(KeyConverter.GetLogText());
                        return;
                    }

                    loadedPublicKey = true;
                    generatedKey = false;
                    loadedPrivateKey = false;
                    SetControlStates();

                    // SetControlStates leaves the algorithm, size and Generate controls enabled
                    // when only a public key is loaded, so they are locked here afterwards. Clear
                    // is shown, and the private frame is disabled because there is no private
                    // part.
                    lblAlgorithm.Sensitive = false;
                    cbKeyType.Sensitive = false;
                    lblKeySize.Sensitive = false;
                    cbBits.Sensitive = false;
                    butGenerate.Sensitive = false;
                    butClear.Visible = true;

                    frmPublicKey.Sensitive = true;
                    frmPrivateKey.Sensitive = false;

                    UIManager.ShowMessage(MsgResources.KeyWasSuccessfulyLoaded);
                }, Daldevel.RemoteDesktopManager.LocalSSHKeyManager.DefaultDirectory);
        }

        /// <summary>
        /// Builds the private text in the chosen format with the passphrase, then closes the dialog
        /// with Ok; the caller reads PrivateKeyText and PrivateKeyGenerated.
        /// </summary>
        void OnOk(object sender, EventArgs args)
        {
            PrivateKeyGenerated = false;

            if (!ValidateSaveParameters())
            {
                return;
            }

            var format = KeyFormat;

            if (MakePrivateText(format, (int)sbRounds.Value) != CompletionCode.Success)
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs);
                LogManager.LogSilentError(KeyConverter.GetLogText());
                return;
            }

            this.PrivateKeyGenerated = true;

            // Responds only after PrivateKeyText is set, so a caller reacting to Ok finds it
            // filled.
            base.Respond(ResponseType.Ok);
        }

        /// <summary>
        /// Builds the public text in the format chosen in the public format combo and writes that
        /// export to the picked file.
        /// </summary>
        void OnSavePublicKey(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtPublicKey.Buffer.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.APrivateKeyMustBeGeneratedOrLoadedBeforeSaving);
                return;
            }

            var format = cbPublicKeyFormat.GetSelectedValue<SSHPublicKeyFormat>();

            if (MakePublicText(format) != CompletionCode.Success)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs);
                LogManager.LogSilentError(KeyConverter.GetLogText());
                return;
            }

            // Captured before the save panel opens, because a later Make call would change what
            // GetKeyText returns.
            var publicText = KeyConverter.GetKeyText();

            // An empty or whitespace path means the panel was dismissed and nothing is written;
            // write errors are shown as messages.
            UIManager.ShowSavePanel(FilterConsts.PUBLIC_KEY_FILTER, null, fileSelected =>
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(fileSelected))
                        return;

                    File.WriteAllText(fileSelected, publicText);

                    UIManager.ShowMessage(MsgResources.ThePublicKeyWasSuccessfulySaved);
                }
                catch (Exception e)
                {
                    UIManager.ShowErrorMessage(e.Message);
                }
            }, null);
        }

        /// <summary>
        /// Checks the passphrases, builds the private text in the chosen format, then writes
        /// PrivateKeyText to the picked file.
        /// </summary>
        void OnSavePrivateKey(object sender, EventArgs args)
        {
            if (!ValidateSaveParameters())
            {
                return;
            }

            var format = KeyFormat;

            if (MakePrivateText(format, (int)sbRounds.Value) != CompletionCode.Success)
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorSavingTheKeyPleaseSeeLogs);
                LogManager.LogSilentError(KeyConverter.GetLogText());
                return;
            }

            UIManager.ShowSavePanel(FilterConsts.PRIVATE_KEY_FILTER_PRI_PPK_ALL, null, fileSelected =>
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(fileSelected))
                        return;

                    File.WriteAllText(fileSelected, PrivateKeyText);

                    UIManager.ShowMessage(MsgResources.ThePrivateKeyWasSuccessfulySaved);
                }
                catch (Exception e)
                {
                    UIManager.ShowErrorMessage(e.Message);
                }
            }, null);
        }

        /// <summary>
        /// Skips the empty-key check that the save handlers make; SetControlStates enables this
        /// button only after a key is generated or a private key is loaded. It builds the private
        /// text and stores it, with the shown public text, as a new private key entry.
        /// </summary>
        void OnSaveAsEntry(object sender, EventArgs args)
        {
            if (!ConfirmPassword())
            {
                return;
            }

            var format = cbPrivateKeyFormat.GetSelectedValue<SSHKeyFormat>();

            if (MakePrivateText(format, sbRounds.ValueAsInt) != CompletionCode.Success)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ThereWasAnErrorSavingTheKeyPleaseSeeLogs);
                LogManager.LogSilentError(KeyConverter.GetLogText());
                return;
            }

            // The entry goes to the engine of the current UI data source.
            ActionManager.AddPrivateKey(DataSourceManager.CurrentUIDataSource.Engine, PrivateKeyText, PublicKeyText);
        }

        /// <summary>
        /// Bound by builder.Autoconnect in the constructor to the same-named objects of the builder
        /// definition.
        /// </summary>
        [UI] readonly Label lblKeyType;
        [UI] readonly Label lblKeySize;
        [UI] readonly Label lblAlgorithm;
        [UI] readonly Label lblRounds;

        [UI] readonly Label lblYouCanAddThisIntoOpenSSHAuthorizedKeysFile;

        [UI] readonly ComboBox cbKeyType;
        [UI] readonly ComboBox cbPublicKeyFormat;
        /// <summary>
        /// LoadKeyFormats clears these backing stores directly before refilling the combos.
        /// </summary>
        [UI] readonly ListStore storePublicKeyFormat;
        [UI] readonly ComboBox cbPrivateKeyFormat;
        [UI] readonly ListStore storePrivateKeyFormat;
        [UI] readonly ComboBox cbBits;
        [UI] readonly ComboBox cbEncryptionType;

        [UI] readonly SpinButton sbRounds;

        [UI] readonly Entry txtComment;
        [UI] readonly Entry txtFingerprint;
        [UI] readonly Entry txtFingerprint2;
        [UI] readonly Entry txtFingerprint3;
        [UI] readonly Entry txtPassphrase;
        [UI] readonly Entry txtConfirmPassphrase;
        /// <summary>
        /// Holds the default-format public text; several handlers use its contents to test whether
        /// a key is held.
        /// </summary>
        [UI] readonly TextView txtPublicKey;

        [UI] readonly Button butOk;
        [UI] readonly Button butGenerate;
        [UI] readonly Button butClear;
        [UI] readonly Button butLoadPublicKey;
        [UI] readonly Button butLoadPrivateKey;
        [UI] readonly Button butSavePublicKey;
        [UI] readonly Button butSavePrivateKey;
        [UI] readonly Button butSaveAsEntry;
        [UI] readonly Button butCopyContent;

        [UI] readonly Frame frmPublicKey;
        [UI] readonly Frame frmPrivateKey;

        /// <summary>
        /// Read only in the constructor, where it decides which buttons and frames are shown.
        /// </summary>
        private readonly Connection currentConnection;
        private KeyConverter keyConverter;
        /// <summary>
        /// The three flags record where the held key came from: handlers set one and clear the
        /// other two, and OnClear clears all three.
        /// </summary>
        private bool generatedKey;
        private bool loadedPrivateKey;
        private bool loadedPublicKey;
    }
}
