/*
 * Provides a GTK modal dialog that generates, loads, converts and saves SSH key pairs, with all
 * key material held in one lazily created KeyConverter. Generating a key, loading a private key or
 * loading a public key each fill the converter. Each then renders the default public text into the
 * text view, fills the three fingerprint boxes and sets one of three flags, which SetControlStates
 * turns into widget sensitivity. Save and OK handlers call MakePrivateText or MakePublicText,
 * which render the converter's key text in the chosen format and read it back through GetKeyText,
 * so each render overwrites what the previous one left there. With a connection the dialog shows
 * OK and hides the public frame and the file buttons, and the caller reads PrivateKeyGenerated,
 * PrivateKeyText and PublicKeyText after an Ok response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows;

public partial class SSHKeyGeneratorWindow : BaseModalDialog
{
    /// <summary>
    /// Index of the model column that holds the typed value. Column 0 holds the display text, as
    /// LoadBits shows by appending (size.ToString(), size) pairs.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE = 1;

    /// <summary>
    /// Backing field for the KeyConverter property. It stays null until that property is first
    /// read, and OnClose closes it only if it was created.
    /// </summary>
    private KeyConverter? keyConverter;

    /// <summary>
    /// Creates a new builder and hands it to the private constructor, which loads the widget tree
    /// registered under this class's name.
    /// </summary>
    public SSHKeyGeneratorWindow(Connection? connection)
        : this(connection, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// Bit-length choices are filled once by GenerateDataForComboBox. LoadBits copies one of these
    /// lists into the cbBits store, so the lists themselves are never changed afterwards.
    /// </summary>
    private readonly List<int> ecdsaKeyLengths = new();
    private readonly List<int> rsaKeyLengths = new();

    /// <summary>
    /// Fields marked [UI] are bound by builder.Autoconnect in the constructor. The null!
    /// initialisers only satisfy nullability until that binding runs.
    /// </summary>
    [UI] private readonly Label lblKeyType = null!;
    [UI] private readonly Label lblKeySize = null!;
    [UI] private readonly Label lblAlgorithm = null!;
    [UI] private readonly Label lblRounds = null!;
    [UI] private readonly Label lblYouCanAddThisIntoOpenSSHAuthorizedKeysFile = null!;
    [UI] private readonly Gtk.ComboBox cbKeyType = null!;
    [UI] private readonly Gtk.ComboBox cbPublicKeyFormat = null!;
    [UI] private readonly ListStore storePublicKeyFormat = null!;
    [UI] private readonly Gtk.ComboBox cbPrivateKeyFormat = null!;
    [UI] private readonly ListStore storePrivateKeyFormat = null!;
    [UI] private readonly Gtk.ComboBox cbBits = null!;
    [UI] private readonly Gtk.ComboBox cbEncryptionType = null!;
    [UI] private readonly SpinButton sbRounds = null!;
    [UI] private readonly Entry txtComment = null!;
    [UI] private readonly Entry txtFingerprint = null!;
    [UI] private readonly Entry txtFingerprint2 = null!;
    [UI] private readonly Entry txtFingerprint3 = null!;
    [UI] private readonly Entry txtPassphrase = null!;
    [UI] private readonly Entry txtConfirmPassphrase = null!;
    [UI] private readonly TextView txtPublicKey = null!;
    [UI] private readonly Button butOk = null!;
    [UI] private readonly Button butGenerate = null!;
    [UI] private readonly Button butClear = null!;
    [UI] private readonly Button butLoadPublicKey = null!;
    [UI] private readonly Button butLoadPrivateKey = null!;
    [UI] private readonly Button butSavePublicKey = null!;
    [UI] private readonly Button butSavePrivateKey = null!;
    [UI] private readonly Button butSaveAsEntry = null!;
    [UI] private readonly Button butCopyContent = null!;
    [UI] private readonly Frame frmPublicKey = null!;
    [UI] private readonly Frame frmPrivateKey = null!;

    /// <summary>
    /// Null for standalone use. A non-null value switches the dialog to the mode where OK hands the
    /// rendered key back to the caller.
    /// </summary>
    private readonly Connection? currentConnection;
    /// <summary>
    /// Each handler that sets one of these three flags clears the other two, and OnClear clears all
    /// three, so at most one is true at a time. SetControlStates derives button and frame states
    /// from them.
    /// </summary>
    private bool generatedKey;
    private bool loadedPrivateKey;
    private bool loadedPublicKey;

    private SSHKeyGeneratorWindow(Connection? connection, Builder builder)
        : base(builder.GetRawOwnedObject(nameof(SSHKeyGeneratorWindow)))
    {
        // Must run before any widget field is touched, because those fields are null until they
        // are bound here.
        builder.Autoconnect(this);
        this.Translate();

        // The length lists are filled before cbKeyType is populated, so a key-type change that
        // reaches LoadBits finds them ready.
        GenerateDataForComboBox();

        currentConnection = connection;
        butGenerate.Sensitive = true;
        butLoadPrivateKey.Sensitive = true;
        butSavePublicKey.Sensitive = false;
        butSavePrivateKey.Sensitive = false;
        butSaveAsEntry.Sensitive = false;

        // OK only makes sense when a connection will receive the key. Loading and saving private
        // key files are offered only without one.
        butOk.Visible = currentConnection != null;
        butLoadPrivateKey.Visible = butSavePrivateKey.Visible = currentConnection == null;

        // Lists every key type except Unknown and preselects RSA.
        cbKeyType.PopulateLocalized(value => value == SSHKeyType.RSA, new[] { SSHKeyType.Unknown });

        // Default rounds value. OnPrivateKeyFormatChanged later adjusts the allowed upper bound to
        // suit the chosen format.
        sbRounds.Value = 64;

        frmPublicKey.Visible = currentConnection == null;
        butLoadPublicKey.Visible = currentConnection == null;
        butSavePublicKey.Visible = currentConnection == null;

        // Both frames start disabled because no key exists yet. SetControlStates recomputes them
        // from the flags straight after.
        frmPublicKey.Sensitive = false;
        frmPrivateKey.Sensitive = false;

        SetControlStates();
    }

    /// <summary>
    /// The converter is created on first access, and every load, generate and render operation goes
    /// through this one instance.
    /// </summary>
    public KeyConverter KeyConverter => keyConverter ??= new KeyConverter();

    /// <summary>
    /// OnOk clears this first and sets it only after the private text has been rendered
    /// successfully.
    /// </summary>
    public bool PrivateKeyGenerated { get; private set; }

    /// <summary>
    /// Holds the last text rendered by MakePrivateText, in whichever private format was selected at
    /// that time.
    /// </summary>
    public string? PrivateKeyText { get; private set; }

    /// <summary>
    /// Reads the text view, so it reflects the default-format public text rather than any format
    /// chosen for saving.
    /// </summary>
    public string PublicKeyText => txtPublicKey.Buffer.Text;

    private int Bits
    {
        get
        {
            // Returns the value column of the active row, or -1 when no row is active.
            if (cbBits.GetActiveIter(out var iter))
                return (int)cbBits.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)!;
            return -1;
        }
    }

    private SSHKeyType KeyType
    {
        get
        {
            // Falls back to RSA when no row is active.
            if (cbKeyType.GetActiveIter(out var iter))
                return (SSHKeyType)cbKeyType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)!;
            return SSHKeyType.RSA;
        }
    }

    private SSHKeyFormat KeyFormat
    {
        get
        {
            if (cbPrivateKeyFormat.GetActiveIter(out var iter))
                return (SSHKeyFormat)cbPrivateKeyFormat.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)!;
            return SSHKeyFormat.OpenSSH;
        }
    }

    private SSHPkcs1EncryptionType Pkcs1EncryptionType
    {
        get
        {
            // Reads cbEncryptionType, whose rows hold PKCS#1 values only when LoadEncryptionTypes
            // filled it for Pkcs1. MakePrivateText reads this property only in the Pkcs1 branch
            // for that reason.
            if (cbEncryptionType.GetActiveIter(out var iter))
                return (SSHPkcs1EncryptionType)cbEncryptionType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)!;
            return SSHPkcs1EncryptionType.None;
        }
    }

    private SSHPkcs8EncryptionType Pkcs8EncryptionType
    {
        get
        {
            // Same combo as Pkcs1EncryptionType, but the cast matches only rows loaded for the
            // Pkcs8 format. MakePrivateText reads it only in the Pkcs8 branch.
            if (cbEncryptionType.GetActiveIter(out var iter))
                return (SSHPkcs8EncryptionType)cbEncryptionType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)!;
            return SSHPkcs8EncryptionType.None;
        }
    }

    private static SshKeyType ConvertKeyType(SSHKeyType type)
    {
        // Maps the UI enum to the converter's enum. Any value not listed, including RSA and
        // Unknown, becomes RSA.
        return type switch
        {
            SSHKeyType.DSA => SshKeyType.DSA,
            SSHKeyType.ECDSA => SshKeyType.ECDSA,
            SSHKeyType.ED25519 => SshKeyType.ED25519,
            _ => SshKeyType.RSA
        };
    }

    private static SshPkcs1Encryption ConvertPkcs1Encryption(SSHPkcs1EncryptionType type)
    {
        // Only TripleDES maps to an encrypted PKCS#1 output. Every other value becomes None.
        return type switch
        {
            SSHPkcs1EncryptionType.TripleDES => SshPkcs1Encryption.TripleDes,
            _ => SshPkcs1Encryption.None
        };
    }

    private static SshPkcs8Encryption ConvertPkcs8Encryption(SSHPkcs8EncryptionType type)
    {
        // Any value not listed, including None, maps to an unencrypted PKCS#8 output.
        return type switch
        {
            SSHPkcs8EncryptionType.Aes128 => SshPkcs8Encryption.Aes128,
            SSHPkcs8EncryptionType.Aes192 => SshPkcs8Encryption.Aes192,
            SSHPkcs8EncryptionType.Aes256 => SshPkcs8Encryption.Aes256,
            SSHPkcs8EncryptionType.TripleDes => SshPkcs8Encryption.TripleDes,
            _ => SshPkcs8Encryption.None
        };
    }

    private void SetControlStates()
    {
        butCopyContent.Sensitive = !string.IsNullOrEmpty(txtPublicKey.Buffer.Text);
        // Save-as-entry needs private key material and also requires that the main window's
        // add-entry action button is currently sensitive. A missing button or widget counts as
        // disabled.
        butSaveAsEntry.Sensitive = (loadedPrivateKey || generatedKey) &&
                                   (SessionMenuManager.GetSessionMenu(UIManager.FrmMain).ActionButtons.FirstOrDefault(btn => btn.ActionState == ActionStateManager.AddEntryState)?.Widget?.Sensitive ?? false);

        // Key type and size are locked after generation or a private-key load, so the displayed
        // values keep matching the converter. A public-key load locks them separately in its own
        // handler.
        lblAlgorithm.Sensitive = !generatedKey && !loadedPrivateKey && !loadedPrivateKey;
        cbKeyType.Sensitive = !generatedKey && !loadedPrivateKey && !loadedPrivateKey;
        lblKeySize.Sensitive = !generatedKey && !loadedPrivateKey && !loadedPrivateKey;
        cbBits.Sensitive = !generatedKey && !loadedPrivateKey && !loadedPrivateKey;

        // Both frames open as soon as any key, public or private, is present.
        frmPublicKey.Sensitive = loadedPrivateKey || loadedPublicKey || generatedKey;
        frmPrivateKey.Sensitive = loadedPrivateKey || loadedPublicKey || generatedKey;

        // Saving a private key needs private material, while saving a public key works with any of
        // the three sources.
        butSavePrivateKey.Sensitive = generatedKey || loadedPrivateKey;
        butSavePublicKey.Sensitive = generatedKey || loadedPublicKey || loadedPrivateKey;
        butGenerate.Sensitive = !generatedKey && !loadedPrivateKey && !loadedPrivateKey;
        butClear.Visible = generatedKey || loadedPrivateKey || loadedPrivateKey;
    }

    /// <summary>
    /// Check if the user entered the same text in the confirm passphrase textbox
    /// </summary>
    private bool ConfirmPassword()
    {
        // A mismatch is rejected before the empty check, so two different entries never reach the
        // confirmation prompt.
        if (txtPassphrase.Text != txtConfirmPassphrase.Text)
        {
            UIManager.ShowErrorMessage(MsgResources.GivenPassphrasesDoNotMatch, null);
            return false;
        }

        // A matching passphrase that is not empty passes without a prompt. An empty one passes
        // only if the user confirms the warning.
        if (!string.IsNullOrEmpty(txtPassphrase.Text))
            return true;

        return UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToSaveThisKeyWithoutAPassphrase, false, MessageBoxIcon.Warning);
    }

    private void GenerateDataForComboBox()
    {
        // RSA sizes in bits. LoadBits preselects index 1, which is 2048.
        rsaKeyLengths.Add(1024);
        rsaKeyLengths.Add(2048);
        rsaKeyLengths.Add(3072);
        rsaKeyLengths.Add(4096);
        rsaKeyLengths.Add(5120);
        rsaKeyLengths.Add(6144);
        rsaKeyLengths.Add(8192);

        // ECDSA sizes follow the NIST curves P-256, P-384 and P-521, so 521 is intended. LoadBits
        // preselects index 0, which is 256.
        ecdsaKeyLengths.Add(256);
        ecdsaKeyLengths.Add(384);
        ecdsaKeyLengths.Add(521);
    }

    private void LoadBits(SSHKeyType keyType)
    {
        // Key types other than RSA and ECDSA keep this empty list and index 0, which leaves the
        // combo with no rows. OnKeyTypeChanged hides the combo for those types.
        var keyLengths = new List<int>();
        var index = 0;

        switch (keyType)
        {
            case SSHKeyType.RSA:
                keyLengths = rsaKeyLengths;
                index = 1;
                break;

            case SSHKeyType.ECDSA:
                keyLengths = ecdsaKeyLengths;
                break;
        }

        // The finally block sets Active even when the model is not a ListStore and the method
        // returns early.
        try
        {
            if (cbBits.Model is not ListStore store)
                return;

            // Clearing and appending rebuilds the rows from the chosen list. The store takes its
            // own copies, so the source list stays unchanged.
            store.Clear();
            foreach (var size in keyLengths)
                store.AppendValues(size.ToString(), size);
        }
        finally
        {
            cbBits.Active = index;
        }
    }

    private void LoadEncryptionTypes(SSHKeyFormat keyFormat)
    {
        // Clears and refills the encryption combo to match the format, with None preselected.
        // OpenSSH and PuTTY leave it empty, matching OnPrivateKeyFormatChanged, which hides the
        // combo for them.
        if (cbEncryptionType.Model is not ListStore store)
            return;

        store.Clear();

        switch (keyFormat)
        {
            case SSHKeyFormat.Pkcs1:
                cbEncryptionType.PopulateLocalized(value => value == SSHPkcs1EncryptionType.None, new SSHPkcs1EncryptionType[] { });
                break;

            case SSHKeyFormat.Pkcs8:
                cbEncryptionType.PopulateLocalized(value => value == SSHPkcs8EncryptionType.None, new SSHPkcs8EncryptionType[] { });
                break;
        }
    }

    private CompletionCode LoadPrivateKey(string filename, string? password)
    {
        // Reads the whole file. Any read exception propagates to the caller.
        var text = System.IO.File.ReadAllText(filename);
        // An empty password is passed as null. A non-OK code is returned so that OnLoadPrivateKey
        // can prompt for a passphrase and call this again.
        var securePassword = string.IsNullOrEmpty(password) ? null : SecretStringUtils.FromString(password);
        var code = KeyConverter.Set(text, securePassword);
        if (code != CompletionCode.OK)
            return code;

        // Renders the default public text into the text view. Failure stops the load before any
        // other control is changed.
        code = MakePublicText();
        if (code != CompletionCode.OK)
            return code;

        // Only the first space-separated token of the algorithm text is used to select the key
        // type. The size is matched against the display-text column 0.
        cbKeyType.SetValue(keyConverter.GetAlgo().Split(' ')[0]);
        cbBits.SetValue(keyConverter.GetBitCount().ToString(), 0);
        // Trailing whitespace is trimmed from the loaded comment.
        txtComment.Text = keyConverter.GetCommentText().TrimEnd();

        LoadKeyFormats();

        txtFingerprint.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Md5);
        txtFingerprint2.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Sha256);
        txtFingerprint3.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Sha512);

        // Clears the passphrase fields so that a later save never reuses an earlier entry with the
        // newly loaded key.
        txtPassphrase.Text = string.Empty;
        txtConfirmPassphrase.Text = string.Empty;

        butSavePrivateKey.Sensitive = true;
        butSavePublicKey.Sensitive = true;

        return code;
    }

    private CompletionCode LoadPublicKey(string filename)
    {
        var text = System.IO.File.ReadAllText(filename);
        // Gives only public text to the converter, which is why private save is disabled at the
        // end.
        var code = KeyConverter.SetPublic(text);
        if (code != CompletionCode.OK)
            return code;

        code = MakePublicText();
        if (code != CompletionCode.OK)
            return code;

        cbKeyType.SetValue(keyConverter.GetAlgo().Split(' ')[0]);
        cbBits.SetValue(keyConverter.GetBitCount().ToString(), 0);
        // Unlike the private path, the loaded comment is kept untrimmed.
        txtComment.Text = keyConverter.GetCommentText();

        LoadKeyFormats();

        txtFingerprint.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Md5);
        txtFingerprint2.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Sha256);
        txtFingerprint3.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Sha512);

        txtPassphrase.Text = string.Empty;
        txtConfirmPassphrase.Text = string.Empty;

        butSavePrivateKey.Sensitive = false;
        butSavePublicKey.Sensitive = true;

        return code;
    }

    private CompletionCode MakePrivateText(SSHKeyFormat format, int rounds)
    {
        // The passphrase is read from the text box at render time. An empty box means the output
        // is unencrypted.
        var securePassword = string.IsNullOrEmpty(txtPassphrase.Text) ? null : SecretStringUtils.FromString(txtPassphrase.Text);

        CompletionCode code;
        switch (format)
        {
            case SSHKeyFormat.Pkcs1:
                // The encryption choice is read only in the branch whose enum matches what
                // LoadEncryptionTypes put into the combo.
                var encryptionType1 = Pkcs1EncryptionType;
                code = KeyConverter.MakePkcs1Text(securePassword, ConvertPkcs1Encryption(encryptionType1));
                break;

            case SSHKeyFormat.Pkcs8:
                var encryptionType2 = Pkcs8EncryptionType;
                // Rounds apply only to the PKCS#8 branch and the default OpenSSH branch. PuTTY and
                // PKCS#1 ignore them.
                code = KeyConverter.MakePkcs8Text(securePassword, ConvertPkcs8Encryption(encryptionType2), rounds);
                break;

            case SSHKeyFormat.Putty:
                code = KeyConverter.MakePuttyText(securePassword);
                break;

            default:
                code = KeyConverter.MakeOpenSshText(securePassword, rounds);
                break;
        }

        // Assigned regardless of the returned code, so callers must check the code before they use
        // the text.
        PrivateKeyText = KeyConverter.GetKeyText();

        return code;
    }

    /// <summary>
    /// The default argument is what the generate and load paths use. The save path passes the
    /// format chosen in cbPublicKeyFormat.
    /// </summary>
    private CompletionCode MakePublicText(SSHPublicKeyFormat format = SSHPublicKeyFormat.Default)
    {
        try
        {
            CompletionCode code;
            switch (format)
            {
                case SSHPublicKeyFormat.OpenSsh:
                    code = KeyConverter.MakePublicOpenSshText();
                    break;

                case SSHPublicKeyFormat.Pkcs1Pem:
                    code = KeyConverter.MakePublicPkcs1PemText();
                    break;

                case SSHPublicKeyFormat.Pkcs8Pem:
                    code = KeyConverter.MakePublicPkcs8PemText();
                    break;


                default:
                    code = KeyConverter.MakePublicText();
                    break;
            }

            return code;
        }
        finally
        {
            // The public key box is refreshed only for the default format, so the other formats
            // are built in the converter but leave the displayed text unchanged; a later save
            // writes the converter's output.
            if (format == SSHPublicKeyFormat.Default)
                txtPublicKey.Buffer.Text = KeyConverter.GetKeyText();
        }
    }

    private bool ValidateGenerateParameters()
    {
        // Only the space character is checked. Other whitespace in the comment passes.
        if (txtComment.Text.Contains(" "))
        {
            UIManager.ShowErrorMessage(MsgResources.CommentCannotContainAnySpaces, null);
            return false;
        }

        return true;
    }

    private bool ValidateSaveParameters()
    {
        // The displayed public text stands in as proof that some key exists. The passphrase check
        // follows.
        if (string.IsNullOrEmpty(txtPublicKey.Buffer.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.APrivateKeyMustBeGeneratedOrLoadedBeforeSaving, null);
            return false;
        }

        return ConfirmPassword();
    }

    private void OnClose(object sender, EventArgs args)
    {
        // Releases the converter only if it was ever created.
        keyConverter?.Close();
    }

    private void OnCopy(object sender, EventArgs args)
    {
        ClipboardManager.Copy(txtPublicKey.Buffer.Text);
    }

    /// <summary>
    /// Resets the controls, the displayed key and the loaded or generated flags but leaves the
    /// converter unchanged.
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

        // Emptying the displayed key makes ValidateSaveParameters refuse until a new key is
        // generated or loaded.
        txtPublicKey.Buffer.Text = string.Empty;
        txtFingerprint.Text = string.Empty;
        txtFingerprint2.Text = string.Empty;
        txtFingerprint3.Text = string.Empty;

        generatedKey = false;
        loadedPrivateKey = false;
        loadedPublicKey = false;
        // Recomputes all states from the cleared flags, which keeps them consistent with the
        // direct assignments above.
        SetControlStates();
    }

    private void OnGenerate(object sender, EventArgs args)
    {
        if (!ValidateGenerateParameters())
            return;

        var type = KeyType;

        // Stays 0 when the size combo is hidden, as it is for DSA and ED25519, so the size is left
        // to the converter.
        var bits = 0;
        if (cbBits.Visible)
            bits = Bits;

        if (KeyConverter.Generate(ConvertKeyType(type), bits) != CompletionCode.OK)
        {
            UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs, null);
            LogManager.LogSilentError(KeyConverter.GetLogText(), true);
            return;
        }

        // The comment is set after generation but before rendering, so it appears in the public
        // text.
        KeyConverter.SetCommentText(txtComment.Text);

        // Renders the default format, which also refreshes the text view in MakePublicText's
        // finally block.
        if (MakePublicText() != CompletionCode.OK)
        {
            UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs, null);
            LogManager.LogSilentError(KeyConverter.GetLogText(), true);
            return;
        }

        LoadKeyFormats();

        txtFingerprint.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Md5);
        txtFingerprint2.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Sha256);
        txtFingerprint3.Text = KeyConverter.GetFingerprintText(SshFingerprintType.Sha512);

        // Marking the key as generated clears the other two flags, so exactly one source is
        // current.
        generatedKey = true;
        loadedPrivateKey = loadedPublicKey = false;


        // The new public key is copied to the clipboard automatically whenever rendering produced
        // text.
        if (!string.IsNullOrEmpty(txtPublicKey.Buffer.Text))
        {
            ClipboardManager.Copy(txtPublicKey.Buffer.Text);
            UIService.ShowMessage(MsgResources.NewPublicKeyHasBeenCopiedInTheClipboard);
        }

        SetControlStates();
    }

    private void OnPrivateKeyFormatChanged(object sender, EventArgs args)
    {
        var format = KeyFormat;
        // Encryption choices exist only for PKCS#1 and PKCS#8. Rounds apply only to OpenSSH and
        // PKCS#8.
        cbEncryptionType.Visible = format is SSHKeyFormat.Pkcs1 or SSHKeyFormat.Pkcs8;
        lblRounds.Visible = sbRounds.Visible = format is SSHKeyFormat.OpenSSH or SSHKeyFormat.Pkcs8;
        // The rounds limit is 1000 for OpenSSH and 32768 for PKCS#8.
        sbRounds.Adjustment.Upper = format == SSHKeyFormat.OpenSSH ? 1000 : 32768;
        LoadEncryptionTypes(format);
    }

    private void OnKeyTypeChanged(object sender, EventArgs args)
    {
        var type = KeyType;

        // The size picker is shown only for RSA and ECDSA. LoadBits then reloads its rows and
        // preselection.
        cbBits.Visible = type == SSHKeyType.RSA || type == SSHKeyType.ECDSA;
        lblKeySize.Visible = type == SSHKeyType.RSA || type == SSHKeyType.ECDSA;
        LoadBits(type);
    }

    private void OnLoadPrivateKey(object sender, EventArgs args)
    {
        UIManager.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, filenames =>
        {
            // A cancelled or empty file choice ends the load with nothing changed.
            if (ArrayUtils.IsNullOrEmpty(filenames) || string.IsNullOrEmpty(filenames[0]))
                return;

            CompletionCode code;
            try
            {
                // Only this first attempt is wrapped, so a file that cannot be read reports its
                // exception message.
                code = LoadPrivateKey(filenames[0], null);
            }
            catch (Exception e)
            {
                UIManager.ShowErrorMessage(e.Message, null);
                return;
            }

            // Loops until the load succeeds. SecurityError, RecordNotFound and BadRequest each
            // trigger a passphrase prompt, while any other code aborts with the code in the
            // message.
            while (code != CompletionCode.OK)
            {
                if (code != CompletionCode.SecurityError && code != CompletionCode.RecordNotFound && code != CompletionCode.BadRequest)
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToLoadTheKey, code.ToString()), null);
                    LogManager.LogSilentError(KeyConverter.GetLogText(), true);
                    return;
                }

                // HideText masks the typed passphrase. The using declaration disposes the dialog
                // at the end of each iteration.
                using var dialog = new NewNameWindow {HeaderTitle = MsgResources.PassphraseForTheKeyFile, HeaderImage = ImageResources.RibbonAddLarge.ToPixbuf(), Label = MsgResources.Passphrase, HideText = true};

                // Cancelling the prompt abandons the load and leaves the flags unchanged.
                if (dialog.Run() != (int)ResponseType.Ok)
                {
                    UIManager.ShowWarningMessage(string.Format(MsgResources.LoadingOfFileXWasCanceled, filenames[0]));
                    return;
                }

                // Retries with the typed passphrase. A wrong one returns a code that takes the
                // loop round again.
                code = LoadPrivateKey(filenames[0], dialog.NewName);
            }

            // Marking the private key as loaded clears the other flags before the states are
            // recomputed.
            loadedPrivateKey = true;
            generatedKey = false;
            loadedPublicKey = false;
            SetControlStates();

            UIManager.ShowMessage(MsgResources.KeyWasSuccessfulyLoaded);
        }, null);
    }

    private void OnLoadPublicKey(object sender, EventArgs args)
    {
        UIManager.ShowOpenPanel(FilterConsts.PUBLIC_KEY_FILTER, false, filenames =>
        {
            if (ArrayUtils.IsNullOrEmpty(filenames) || string.IsNullOrEmpty(filenames[0]))
                return;

            // Any read exception is not caught inside this callback.
            var code = LoadPublicKey(filenames[0]);

            if (code != CompletionCode.OK)
            {
                UIService.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs, false);
                LogManager.LogSilentError(KeyConverter.GetLogText(), true);
                return;
            }

            // SetControlStates runs first, and the assignments below then override its result for
            // a public-only load.
            loadedPublicKey = true;
            generatedKey = false;
            loadedPrivateKey = false;
            SetControlStates();

            // The private frame stays disabled, since no private key is held after a public-only
            // load.
            lblAlgorithm.Sensitive = false;
            cbKeyType.Sensitive = false;
            lblKeySize.Sensitive = false;
            cbBits.Sensitive = false;
            butGenerate.Sensitive = false;
            butClear.Visible = true;
            frmPublicKey.Sensitive = true;
            frmPrivateKey.Sensitive = false;

            UIManager.ShowMessage(MsgResources.KeyWasSuccessfulyLoaded);
        }, LocalSSHKeyManager.DefaultDirectory);
    }

    private void OnOk(object sender, EventArgs args)
    {
        // Reset first so that a failed attempt never leaves an earlier success visible to the
        // caller.
        PrivateKeyGenerated = false;

        if (!ValidateSaveParameters())
            return;

        var format = KeyFormat;

        // Renders the private key in the selected format with the current passphrase and rounds
        // into PrivateKeyText.
        if (MakePrivateText(format, (int)sbRounds.Value) != CompletionCode.OK)
        {
            UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs, null);
            LogManager.LogSilentError(KeyConverter.GetLogText(), true);
            return;
        }

        PrivateKeyGenerated = true;

        // Ends the modal run, after which the caller reads PrivateKeyText and PublicKeyText.
        Respond(ResponseType.Ok);
    }

    private void OnSavePublicKey(object sender, EventArgs args)
    {
        if (string.IsNullOrEmpty(txtPublicKey.Buffer.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.APrivateKeyMustBeGeneratedOrLoadedBeforeSaving, null);
            return;
        }

        var format = cbPublicKeyFormat.GetSelectedValue<SSHPublicKeyFormat>();

        // A format other than the default is rendered into the converter only and leaves the text
        // view unchanged.
        if (MakePublicText(format) != CompletionCode.OK)
        {
            UIService.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs, false);
            LogManager.LogSilentError(KeyConverter.GetLogText(), true);
            return;
        }

        // The text is captured before the save panel opens, so the file receives this rendering
        // even if the converter renders again first.
        var publicText = KeyConverter.GetKeyText();

        UIManager.ShowSavePanel(FilterConsts.PUBLIC_KEY_FILTER, null, fileSelected =>
        {
            try
            {
                if (string.IsNullOrWhiteSpace(fileSelected))
                    return;

                System.IO.File.WriteAllText(fileSelected, publicText);
                UIManager.ShowMessage(MsgResources.ThePublicKeyWasSuccessfulySaved);
            }
            catch (Exception e)
            {
                UIManager.ShowErrorMessage(e.Message, null);
            }
        }, null);
    }

    private void OnSavePrivateKey(object sender, EventArgs args)
    {
        if (!ValidateSaveParameters())
            return;

        var format = KeyFormat;

        // Rendering happens before the panel opens. The callback writes PrivateKeyText as it
        // stands when the file is chosen.
        if (MakePrivateText(format, (int)sbRounds.Value) != CompletionCode.OK)
        {
            UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorSavingTheKeyPleaseSeeLogs, null);
            LogManager.LogSilentError(KeyConverter.GetLogText(), true);
            return;
        }

        UIManager.ShowSavePanel(FilterConsts.PRIVATE_KEY_FILTER_PRI_PPK_ALL, null, fileSelected =>
        {
            try
            {
                // A blank path from the save panel is treated as a cancel.
                if (string.IsNullOrWhiteSpace(fileSelected))
                    return;

                System.IO.File.WriteAllText(fileSelected, PrivateKeyText);
                UIManager.ShowMessage(MsgResources.ThePrivateKeyWasSuccessfulySaved);
            }
            catch (Exception e)
            {
                UIManager.ShowErrorMessage(e.Message, null);
            }
        }, null);
    }

    private void OnSaveAsEntry(object sender, EventArgs args)
    {
        // Only the passphrase is checked here. Whether a key exists is left to the button's
        // sensitivity in SetControlStates.
        if (!ConfirmPassword())
            return;

        // Reads the format through GetSelectedValue instead of the KeyFormat property, so there is
        // no OpenSSH fallback.
        var format = cbPrivateKeyFormat.GetSelectedValue<SSHKeyFormat>();

        if (MakePrivateText(format, sbRounds.ValueAsInt) != CompletionCode.OK)
        {
            UIService.ShowErrorMessage(MsgResources.ThereWasAnErrorSavingTheKeyPleaseSeeLogs, false);
            LogManager.LogSilentError(KeyConverter.GetLogText(), true);
            return;
        }

        // Stores the rendered private text together with the displayed default-format public text
        // in the current data source's engine.
        ActionManager.AddPrivateKey(DataSourceManager.CurrentUIDataSource.Engine, PrivateKeyText, PublicKeyText);
    }
}
