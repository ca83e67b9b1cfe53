/*
 * Edits the private-key part of a connection's settings in a Gtk form, where the key can come from
 * a file, pasted or generated text, a vault credential with an optional dynamic value, or a search
 * string. LoadPrivateKey must run first: it fills the key-type combo, then the vault list for that
 * type, then the fields, and only then turns on SetControlStates. After that, each signal handler
 * changes the backing fields and calls SetControlStates so the enabled and visible widgets match
 * the chosen type. The result is read back through the PrivateKey getter, or written into an
 * override by SaveConnectionOverride after CanSave has validated the input.
 */
using Client.Utils;
using Client.ViewModels;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views;

#pragma warning disable 649, 169

public class PrivateKeySettingsView : BaseView
{
    /// <summary>
    /// Index of the model column holding the typed value (a PrivateKeyType or a Connection) in both
    /// combo stores; column 0 holds the display text, as the AppendValues calls in
    /// LoadPrivateKeySessionList show.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE = 1;

    /// <summary>
    /// None of the fields marked Builder.Object are assigned in this class's code; the attribute
    /// marks them to be filled from the builder's objects of the same name.
    /// </summary>
    [Builder.Object] private readonly Gtk.Label lblVault;
    [Builder.Object] private readonly Gtk.Label lblPrivateKeyName;
    [Builder.Object] private readonly Gtk.Label lblPassphrase;
    [Builder.Object] private readonly Gtk.Label lblFile;
    [Builder.Object] private readonly Gtk.Label lblPrivateKey;
    [Builder.Object] private readonly Gtk.Label lblName;
    [Builder.Object] private readonly Gtk.Label lblOverrideUsername;
    [Builder.Object] private readonly Gtk.Image imgShowPassphrase;
    [Builder.Object] private readonly Gtk.Entry txtPrivateKeyFilename;
    [Builder.Object] private readonly Gtk.Button butEditPersonalPrivateKey;
    [Builder.Object] private readonly Gtk.Button butBrowsePrivateKeyRepository;
    [Builder.Object] private readonly Gtk.Button butShowPassphrase;
    [Builder.Object] private readonly Gtk.Button butPasswordGenerator;
    [Builder.Object] private readonly Gtk.Button butBrowsePrivateKeyFile;
    [Builder.Object] private readonly Gtk.Button butViewPrivateKey;
    [Builder.Object] private readonly Gtk.Button butClear;
    [Builder.Object] private readonly Gtk.Button butPaste;
    [Builder.Object] private readonly Gtk.Button butGenerateKey;
    [Builder.Object] private readonly Gtk.Button butBrowsePrivateKeyData;
    [Builder.Object] private readonly Gtk.Button butClearPrivateKeyDynamicValue;
    [Builder.Object] private readonly Gtk.CheckButton chkAlwaysPromptForPassphrase;
    [Builder.Object] private readonly Gtk.TextView txtPrivateKeyData;
    [Builder.Object] private readonly Gtk.ComboBox cbPrivateKeyType;
    [Builder.Object] private readonly Gtk.ComboBox cbPrivateKeyConnectionID;
    [Builder.Object] private readonly Gtk.Entry txtPrivateKeyName;
    [Builder.Object] private readonly Gtk.Entry txtOverrideUsername;
    [Builder.Object] private readonly Gtk.LinkButton butPrivateKeyDynamicValue;

    /// <summary>
    /// Wrapper around the raw passphrase entry, built in the constructor; code reads and writes the
    /// passphrase through its Password property.
    /// </summary>
    private readonly PasswordEntry txtPrivateKeyPassPhrase;
    /// <summary>
    /// Connection passed to LoadPrivateKey; used for the reveal-password permission, the key
    /// generator, password complexity and dynamic-value browsing.
    /// </summary>
    private Connection loadedConnection;
    /// <summary>
    /// Cached by SetTrueStatesValues so OnPrivateKeyView only opens the key when the view button is
    /// both enabled and visible.
    /// </summary>
    private bool canPressViewPrivateKey = false;
    /// <summary>
    /// The real key text for Manual keys, kept apart from the text view because after loading, the
    /// view shows a placeholder message instead of the saved key.
    /// </summary>
    private string privateKeyData = string.Empty;
    /// <summary>
    /// File the Manual key text was read from; emptied when the text is pasted, generated or
    /// cleared.
    /// </summary>
    private string privateKeyFileName = string.Empty;
    private string privateKeyDescription;
    /// <summary>
    /// ID of the vault the current dynamic value was chosen against; the PrivateKey getter compares
    /// it with the selected vault.
    /// </summary>
    private string privateKeyConnectionID;
    private bool isOverride = false;
    /// <summary>
    /// Starts true so SetControlStates does nothing while widgets are being populated;
    /// LoadPrivateKey sets it false at its end.
    /// </summary>
    private bool disableSetControlStates = true;

    /// <summary>
    /// Creates the passphrase visibility toggle and the passphrase wrapper around the same
    /// show-passphrase button; the toggle object is not kept in a field.
    /// </summary>
    public PrivateKeySettingsView(ConnectionEngine engine) : base(engine)
    {
        _ = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butShowPassphrase"));
        txtPrivateKeyPassPhrase = new PasswordEntry(Builder.GetRawOwnedObject("txtPrivateKeyPassPhrase"), Builder.GetObject("butShowPassphrase") as Gtk.Button);
    }

    /// <summary>
    /// Builds a fresh DataPrivateKey from the form for the selected type, filling only the fields
    /// that type uses and emptying the rest.
    /// </summary>
    public DataPrivateKey PrivateKey
    {
        get
        {
            // Reading this property has a side effect: if the selected vault differs from the one
            // the dynamic value was chosen against, the dynamic value and description are wiped.
            // For example, a value browsed on vault A is dropped once vault B is selected.
            if (PrivateKeyDynamicConnectionID != PrivateKeyConnectionID)
            {
                PrivateKeyDynamicValue = string.Empty;
                PrivateKeyDynamicDescription = string.Empty;
            }

            var privateKey = new DataPrivateKey();
            switch (CurrentPrivateKeyType)
            {
                case PrivateKeyType.None:
                    privateKey.PrivateKeyType = PrivateKeyType.None;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = string.Empty;
                    privateKey.PrivateKeyDynamicValue = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    break;
                case PrivateKeyType.PersonalHashicorpVault:
                    privateKey.PrivateKeyType = PrivateKeyType.PersonalHashicorpVault;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = string.Empty;
                    privateKey.PrivateKeyDynamicValue = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    break;
                case PrivateKeyType.File:
                    privateKey.PrivateKeyType = PrivateKeyType.File;
                    privateKey.PrivateKeyFileName = txtPrivateKeyFilename.Text;
                    privateKey.PrivateKeyData = string.Empty;
                    // When the user is always prompted, no passphrase is stored, whatever the
                    // entry holds.
                    privateKey.PrivateKeyPassPhrase = chkAlwaysPromptForPassphrase.Active ? string.Empty : txtPrivateKeyPassPhrase.Password;
                    privateKey.PrivateKeyPromptForPassPhrase = chkAlwaysPromptForPassphrase.Active;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = string.Empty;
                    privateKey.PrivateKeyDynamicValue = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    break;
                case PrivateKeyType.Manual:
                    privateKey.PrivateKeyType = PrivateKeyType.Manual;
                    privateKey.PrivateKeyFileName = privateKeyFileName;
                    // Uses the privateKeyData field, not the text view, since the view may only
                    // hold the placeholder shown after loading.
                    privateKey.PrivateKeyData = privateKeyData;
                    privateKey.PrivateKeyPassPhrase = chkAlwaysPromptForPassphrase.Active ? string.Empty : txtPrivateKeyPassPhrase.Password;
                    privateKey.PrivateKeyPromptForPassPhrase = chkAlwaysPromptForPassphrase.Active;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = string.Empty;
                    privateKey.PrivateKeyDynamicValue = string.Empty;
                    break;
                case PrivateKeyType.PersonalLocalVault:
                    privateKey.PrivateKeyType = PrivateKeyType.PersonalLocalVault;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeyConnectionID = PrivateKeyConnectionID;
                    privateKey.PrivateKeyDynamicDescription = PrivateKeyDynamicDescription;
                    privateKey.PrivateKeyDynamicValue = PrivateKeyDynamicValue;
                    privateKey.PrivateKeySearchString = string.Empty;
                    break;
                case PrivateKeyType.VaultName:
                    privateKey.PrivateKeyType = PrivateKeyType.VaultName;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeyConnectionID = PrivateKeyConnectionID;
                    privateKey.PrivateKeyDynamicDescription = PrivateKeyDynamicDescription;
                    privateKey.PrivateKeyDynamicValue = PrivateKeyDynamicValue;
                    privateKey.PrivateKeySearchString = string.Empty;
                    break;
                case PrivateKeyType.Search:
                    privateKey.PrivateKeyType = PrivateKeyType.Search;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = string.Empty;
                    privateKey.PrivateKeyDynamicValue = string.Empty;
                    privateKey.PrivateKeySearchString = txtPrivateKeyName.Text;
                    break;
            }
            
            return privateKey;
        }
    }

    /// <summary>
    /// Value of the selected row in the type combo, or None when no row is active (for example,
    /// right after the store is cleared).
    /// </summary>
    private PrivateKeyType CurrentPrivateKeyType
    {
        get
        {
            if (!cbPrivateKeyType.GetActiveIter(out Gtk.TreeIter iter))
            {
                return PrivateKeyType.None;
            }
            return (PrivateKeyType)cbPrivateKeyType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
        }
    }

    /// <summary>
    /// Connection object of the selected vault row, or null when nothing is selected.
    /// </summary>
    private Connection CurrentVaultOrRepository
    {
        get
        {
            if(!cbPrivateKeyConnectionID.GetActiveIter(out Gtk.TreeIter iter))
            {
                return null;
            }
            return (Connection)cbPrivateKeyConnectionID.Model?.GetValue(iter, COMBOBOX_COLUMN_VALUE);
        }
    }

    /// <summary>
    /// The getter gives an empty string for types that use no vault, the selected vault's ID for
    /// the two vault types (null if none is selected), and null for the other types.
    /// </summary>
    protected string PrivateKeyConnectionID
    {
        get
        {
            switch (CurrentPrivateKeyType)
            {
                case PrivateKeyType.None:
                case PrivateKeyType.File:
                case PrivateKeyType.Manual:
                    return string.Empty;
                case PrivateKeyType.PersonalLocalVault:
                case PrivateKeyType.VaultName:
                    Connection connection = CurrentVaultOrRepository;
                    return connection?.ID.ToString();
            }

            return null;
        }

        set
        {
            // Null or empty input leaves the current selection as it is.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            // Selection only works if LoadPrivateKeySessionList has already filled the store for
            // the current type; otherwise no row matches and the error message is shown.
            if (!SelectVaultOrRepository(value))
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToFindThePrivateKeyThisSettingWillBeLost);
            }
        }
    }

    private string PrivateKeyDynamicConnectionID
    {
        get => privateKeyConnectionID;
        set => privateKeyConnectionID = value;
    }

    private string PrivateKeyDynamicDescription
    {
        get => privateKeyDescription;
        // Keeps the dynamic-value link button's label in step: the description when there is one,
        // the default caption when it is null or empty.
        set
        {
            privateKeyDescription = value;
            butPrivateKeyDynamicValue.Label = string.IsNullOrEmpty(value) ? UIResources.butCredentialDynamicValue : value;
        }
    }

    private string PrivateKeyDynamicValue { get; set; }

    /// <summary>
    /// Validates the form for the selected type and shows a validation message on the offending
    /// widget for the first problem found. After a Manual key is loaded, the view holds placeholder
    /// text, so the empty-data check passes even if the user has not touched it.
    /// </summary>
    public bool CanSave()
    {
        PrivateKeyType privateKeyType = WidgetUtils.GetSelectedValue<PrivateKeyType>(cbPrivateKeyType);
        if (privateKeyType == PrivateKeyType.Manual && string.IsNullOrEmpty(txtPrivateKeyData.Buffer.Text))
        {
            UIManager.ShowValidationErrorMessage(MsgResources.PrivateKeyDataIsRequired, txtPrivateKeyData);
            return false;
        }
        if (privateKeyType == PrivateKeyType.File && string.IsNullOrEmpty(txtPrivateKeyFilename.Text))
        {
            UIManager.ShowValidationErrorMessage(MsgResources.PrivateKeyFilenameIsRequired, txtPrivateKeyFilename);
            return false;
        }
        // The path is checked only after expanding variables, while the unexpanded text is what
        // gets stored.
        if (privateKeyType == PrivateKeyType.File && !File.Exists(VariableManager.ExpandVariables(Engine, txtPrivateKeyFilename.Text)))
        {
            UIManager.ShowValidationErrorMessage(MsgResources.PrivateKeyFileDoesNotExist, txtPrivateKeyFilename);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Copies the form into an override object, returning false with nothing written if CanSave
    /// fails. Search has no case here; LoadPrivateKeyType removes it from the choices in override
    /// mode.
    /// </summary>
    public bool SaveConnectionOverride(BaseConnectionOverride connectionOverride)
    {
        if (!CanSave())
        {
            return false;
        }

        // The prompt flag is copied for every type, and the passphrase is reset first so it stays
        // empty unless a File or Manual branch fills it below.
        connectionOverride.PrivateKeyPromptForPassPhrase = chkAlwaysPromptForPassphrase.Active;
        connectionOverride.PrivateKeyPassPhrase = string.Empty;

        connectionOverride.PrivateKeyType = WidgetUtils.GetSelectedValue<PrivateKeyType>(cbPrivateKeyType);
        switch (connectionOverride.PrivateKeyType)
        {
            case PrivateKeyType.None:
                connectionOverride.PrivateKeyType = PrivateKeyType.None;
                connectionOverride.PrivateKeyFileName = string.Empty;
                connectionOverride.PrivateKeyData = string.Empty;
                connectionOverride.PrivateKeyPassPhrase = string.Empty;
                connectionOverride.PrivateKeyConnectionID = string.Empty;
                connectionOverride.PrivateKeyDynamicDescription = string.Empty;
                connectionOverride.PrivateKeyDynamicValue = string.Empty;
                connectionOverride.PrivateKeyOverrideUsername = string.Empty;
                break;
            case PrivateKeyType.File:
                connectionOverride.PrivateKeyType = PrivateKeyType.File;
                connectionOverride.PrivateKeyFileName = txtPrivateKeyFilename.Text;
                connectionOverride.PrivateKeyData = string.Empty;
                connectionOverride.PrivateKeyOverrideUsername = txtOverrideUsername.Text;
                if (!chkAlwaysPromptForPassphrase.Active)
                {
                    connectionOverride.PrivateKeyPassPhrase = txtPrivateKeyPassPhrase.Password;
                }
                connectionOverride.PrivateKeyConnectionID = string.Empty;
                connectionOverride.PrivateKeyDynamicDescription = string.Empty;
                connectionOverride.PrivateKeyDynamicValue = string.Empty;
                break;
            case PrivateKeyType.Manual:
                connectionOverride.PrivateKeyType = PrivateKeyType.Manual;
                connectionOverride.PrivateKeyFileName = privateKeyFileName;
                connectionOverride.PrivateKeyData = privateKeyData;
                // The override username is kept only for File and Manual, the two types for which
                // SetControlStates shows that field in override mode.
                connectionOverride.PrivateKeyOverrideUsername = txtOverrideUsername.Text;
                if (!chkAlwaysPromptForPassphrase.Active)
                {
                    connectionOverride.PrivateKeyPassPhrase = txtPrivateKeyPassPhrase.Password;
                }
                connectionOverride.PrivateKeyConnectionID = string.Empty;
                connectionOverride.PrivateKeyDynamicDescription = string.Empty;
                connectionOverride.PrivateKeyDynamicValue = string.Empty;
                break;
            case PrivateKeyType.PersonalLocalVault:
                connectionOverride.PrivateKeyType = PrivateKeyType.PersonalLocalVault;
                connectionOverride.PrivateKeyFileName = string.Empty;
                connectionOverride.PrivateKeyData = string.Empty;
                connectionOverride.PrivateKeyPassPhrase = string.Empty;
                connectionOverride.PrivateKeyConnectionID = PrivateKeyConnectionID;
                connectionOverride.PrivateKeyDynamicDescription = PrivateKeyDynamicDescription;
                connectionOverride.PrivateKeyDynamicValue = PrivateKeyDynamicValue;
                connectionOverride.PrivateKeyOverrideUsername = string.Empty;
                break;
            case PrivateKeyType.PersonalHashicorpVault:
                connectionOverride.PrivateKeyType = PrivateKeyType.PersonalHashicorpVault;
                connectionOverride.PrivateKeyFileName = string.Empty;
                connectionOverride.PrivateKeyData = string.Empty;
                connectionOverride.PrivateKeyPassPhrase = string.Empty;
                connectionOverride.PrivateKeyConnectionID = string.Empty;
                connectionOverride.PrivateKeyDynamicDescription = string.Empty;
                connectionOverride.PrivateKeyDynamicValue = string.Empty;
                connectionOverride.PrivateKeyOverrideUsername = string.Empty;
                break;
            case PrivateKeyType.VaultName:
                connectionOverride.PrivateKeyType = PrivateKeyType.VaultName;
                connectionOverride.PrivateKeyFileName = string.Empty;
                connectionOverride.PrivateKeyData = string.Empty;
                connectionOverride.PrivateKeyPassPhrase = string.Empty;
                connectionOverride.PrivateKeyConnectionID = PrivateKeyConnectionID;
                connectionOverride.PrivateKeyDynamicDescription = PrivateKeyDynamicDescription;
                connectionOverride.PrivateKeyDynamicValue = PrivateKeyDynamicValue;
                connectionOverride.PrivateKeyOverrideUsername = string.Empty;
                break;
        }

        return true;
    }

    /// <summary>
    /// Fills the form from a stored key. The order matters: the type combo is filled before the
    /// vault list, because the vault list depends on CurrentPrivateKeyType; the vault list is
    /// filled before PrivateKeyConnectionID is set, because setting it looks up a row in that list.
    /// </summary>
    public void LoadPrivateKey(ConnectionEngine engine, DataPrivateKey privateKey, Connection connection, bool isOverride = false)
    {
        // Lets the helper replace a null engine, and the result is loaded into the view before
        // anything else uses Engine.
        EngineCurrencyManager.AssertNotNull(ref engine, true);
        LoadEngine(engine);
        this.isOverride = isOverride;
        loadedConnection = connection;

        LoadPrivateKeyType(privateKey);

        txtPrivateKeyFilename.Text = privateKey.PrivateKeyFileName;
        privateKeyData = privateKey.PrivateKeyData;
        privateKeyFileName = privateKey.PrivateKeyFileName;
        // At this point the selected type is the loaded one, so the vault list matches it.
        LoadPrivateKeySessionList();
        txtPrivateKeyPassPhrase.Password = privateKey.PrivateKeyPassPhrase;
        chkAlwaysPromptForPassphrase.Active = privateKey.PrivateKeyPromptForPassPhrase;

        switch (privateKey.PrivateKeyType)
        {
            case PrivateKeyType.File:
                txtPrivateKeyFilename.Text = privateKey.PrivateKeyFileName;
                break;
            case PrivateKeyType.Manual:
                // The saved key text stays in privateKeyData, and the view only shows a message
                // that a key exists.
                txtPrivateKeyData.Buffer.Text = MsgResources.PrivateKeyPreviouslySaved;
                break;
            case PrivateKeyType.PersonalLocalVault:
                PrivateKeyConnectionID = privateKey.PrivateKeyConnectionID;
                PrivateKeyDynamicDescription = privateKey.PrivateKeyDynamicDescription;
                PrivateKeyDynamicValue = privateKey.PrivateKeyDynamicValue;
                break;
            case PrivateKeyType.VaultName:
                PrivateKeyConnectionID = privateKey.PrivateKeyConnectionID;
                PrivateKeyDynamicDescription = privateKey.PrivateKeyDynamicDescription;
                PrivateKeyDynamicValue = privateKey.PrivateKeyDynamicValue;
                break;
            case PrivateKeyType.Search:
                txtPrivateKeyName.Text = privateKey.PrivateKeySearchString;
                break;
        }

        // In override mode this block is skipped, so the tracked dynamic connection ID keeps
        // whatever it held before. Otherwise the dynamic fields are taken from the connection
        // itself, replacing the values set in the switch above.
        if (!this.isOverride)
        {
            PrivateKeyDynamicConnectionID = connection?.PrivateKeyConnectionID;
            PrivateKeyDynamicDescription = connection?.PrivateKeyDynamicDescription;
            PrivateKeyDynamicValue = connection?.PrivateKeyDynamicValue;
        }

        // Only now may control states be computed, since every widget has been filled.
        disableSetControlStates = false;
        SetControlStates();
    }

    /// <summary>
    /// Sets each widget's enabled and visible state for the selected type. The passphrase entry is
    /// editable only for File and Manual, and only when always-prompt is off. The dynamic-value
    /// controls can only appear for the two vault types.
    /// </summary>
    public void SetControlStates()
    {
        if (disableSetControlStates)
        {
            return;
        }

        bool showDynamicValue = false;
        // Permission to reveal a password decides whether the view button is shown at all; the
        // switch below only decides whether it is enabled.
        butViewPrivateKey.Visible = Engine.Security.AllowRevealPassword(loadedConnection);

        // Hidden by default, then shown only for File and Manual in override mode.
        lblOverrideUsername.Visible = txtOverrideUsername.Visible = false;
        switch (CurrentPrivateKeyType)
        {
            case PrivateKeyType.None:
                txtPrivateKeyFilename.Sensitive = false;
                butViewPrivateKey.Sensitive = false;

                butClear.Sensitive = false;
                butGenerateKey.Sensitive = false;
                butPaste.Sensitive = false;
                butBrowsePrivateKeyData.Sensitive = false;
                txtPrivateKeyData.Sensitive = false;
                cbPrivateKeyConnectionID.Sensitive = false;
                txtPrivateKeyPassPhrase.Sensitive = false;
                chkAlwaysPromptForPassphrase.Sensitive = false;
                
                lblVault.Visible = true;
                cbPrivateKeyConnectionID.Visible = true;
                txtPrivateKeyName.Visible = false;
                butBrowsePrivateKeyFile.Visible = false;
                break;
            case PrivateKeyType.File:
                txtPrivateKeyFilename.Sensitive = true;
                butViewPrivateKey.Sensitive = false;

                butClear.Sensitive = false;
                butGenerateKey.Sensitive = false;
                butPaste.Sensitive = false;
                butBrowsePrivateKeyData.Sensitive = false;
                txtPrivateKeyData.Sensitive = false;
                cbPrivateKeyConnectionID.Sensitive = false;
                txtPrivateKeyPassPhrase.Sensitive = !chkAlwaysPromptForPassphrase.Active;
                chkAlwaysPromptForPassphrase.Sensitive = true;
                
                lblVault.Visible = true;
                cbPrivateKeyConnectionID.Visible = true;
                txtPrivateKeyName.Visible = false;
                butBrowsePrivateKeyFile.Visible = true;
                lblOverrideUsername.Visible = txtOverrideUsername.Visible = isOverride;
                break;
            case PrivateKeyType.Manual:
                txtPrivateKeyFilename.Sensitive = false;
                butViewPrivateKey.Sensitive = true;

                butClear.Sensitive = true;
                butGenerateKey.Sensitive = true;
                butPaste.Sensitive = true;
                butBrowsePrivateKeyData.Sensitive = true;
                txtPrivateKeyData.Sensitive = true;
                cbPrivateKeyConnectionID.Sensitive = false;
                txtPrivateKeyPassPhrase.Sensitive = !chkAlwaysPromptForPassphrase.Active;
                chkAlwaysPromptForPassphrase.Sensitive = true;
                
                lblVault.Visible = true;
                cbPrivateKeyConnectionID.Visible = true;
                txtPrivateKeyName.Visible = false;
                butBrowsePrivateKeyFile.Visible = false;
                lblOverrideUsername.Visible = txtOverrideUsername.Visible = isOverride;
                break;
            case PrivateKeyType.PersonalLocalVault:
                txtPrivateKeyFilename.Sensitive = false;
                butViewPrivateKey.Sensitive = false;

                butClear.Sensitive = false;
                butGenerateKey.Sensitive = false;
                butPaste.Sensitive = false;
                butBrowsePrivateKeyData.Sensitive = false;
                txtPrivateKeyData.Sensitive = false;
                cbPrivateKeyConnectionID.Sensitive = true;
                txtPrivateKeyPassPhrase.Sensitive = false;
                chkAlwaysPromptForPassphrase.Sensitive = false;
                
                lblVault.Visible = true;
                cbPrivateKeyConnectionID.Visible = true;
                txtPrivateKeyName.Visible = false;
                butBrowsePrivateKeyFile.Visible = false;
                // Shows the dynamic-value button only if the selected vault supports dynamic
                // values; this call passes false, while the VaultName case passes true.
                showDynamicValue = CredentialTypeManager.SupportCredentialDynamicValue(Engine, PrivateKeyConnectionID, false);
                break;
            case PrivateKeyType.PersonalHashicorpVault:
                txtPrivateKeyFilename.Sensitive = false;
                butViewPrivateKey.Sensitive = false;

                butClear.Sensitive = false;
                butGenerateKey.Sensitive = false;
                butPaste.Sensitive = false;
                butBrowsePrivateKeyData.Sensitive = false;
                txtPrivateKeyData.Sensitive = false;
                cbPrivateKeyConnectionID.Sensitive = false;
                txtPrivateKeyPassPhrase.Sensitive = false;
                chkAlwaysPromptForPassphrase.Sensitive = false;

                lblVault.Visible = true;
                cbPrivateKeyConnectionID.Visible = true;
                txtPrivateKeyName.Visible = false;
                butBrowsePrivateKeyFile.Visible = false;
                break;
            case PrivateKeyType.VaultName:
                txtPrivateKeyFilename.Sensitive = false;
                butViewPrivateKey.Sensitive = false;

                butClear.Sensitive = false;
                butGenerateKey.Sensitive = false;
                butPaste.Sensitive = false;
                butBrowsePrivateKeyData.Sensitive = false;
                txtPrivateKeyData.Sensitive = false;
                cbPrivateKeyConnectionID.Sensitive = true;
                txtPrivateKeyPassPhrase.Sensitive = false;
                chkAlwaysPromptForPassphrase.Sensitive = false;
                
                lblVault.Visible = true;
                cbPrivateKeyConnectionID.Visible = true;
                txtPrivateKeyName.Visible = false;
                butBrowsePrivateKeyFile.Visible = false;
                showDynamicValue = CredentialTypeManager.SupportCredentialDynamicValue(Engine, PrivateKeyConnectionID, true);
                break;
            case PrivateKeyType.Search:
                txtPrivateKeyFilename.Sensitive = false;
                butViewPrivateKey.Sensitive = false;

                butClear.Sensitive = false;
                butGenerateKey.Sensitive = false;
                butPaste.Sensitive = false;
                butBrowsePrivateKeyData.Sensitive = false;
                txtPrivateKeyData.Sensitive = false;
                cbPrivateKeyConnectionID.Sensitive = false;
                txtPrivateKeyPassPhrase.Sensitive = false;
                chkAlwaysPromptForPassphrase.Sensitive = false;
                
                lblVault.Visible = false;
                cbPrivateKeyConnectionID.Visible = false;
                txtPrivateKeyName.Visible = true;
                butBrowsePrivateKeyFile.Visible = false;
                break;
        }

        butPrivateKeyDynamicValue.Visible = showDynamicValue;
        // The clear button and description label appear only when a description exists and the
        // button is shown. Otherwise the label falls back to the default caption, even if a
        // description is stored.
        if (!string.IsNullOrEmpty(PrivateKeyDynamicDescription) & showDynamicValue)
        {
            butPrivateKeyDynamicValue.Label = PrivateKeyDynamicDescription;
            butClearPrivateKeyDynamicValue.Visible = true;
        }
        else
        {
            butPrivateKeyDynamicValue.Label = UIResources.butCredentialDynamicValue;
            butClearPrivateKeyDynamicValue.Visible = false;
        }

        // Each caption label follows the enabled state of the control it describes.
        lblVault.Sensitive = cbPrivateKeyConnectionID.Sensitive;
        lblPassphrase.Sensitive = txtPrivateKeyPassPhrase.Sensitive;
        lblFile.Sensitive = txtPrivateKeyFilename.Sensitive;
        lblPrivateKey.Sensitive = butViewPrivateKey.Sensitive;

        SetTrueStatesValues();
    }

    /// <summary>
    /// Must run after the view button's state is final, since it caches that state for
    /// OnPrivateKeyView.
    /// </summary>
    private void SetTrueStatesValues()
    {
        canPressViewPrivateKey = butViewPrivateKey.Sensitive && butViewPrivateKey.Visible;
    }

    /// <summary>
    /// Refills the vault combo for the current type. Only the two vault types get rows; every other
    /// type leaves the store empty.
    /// </summary>
    private void LoadPrivateKeySessionList()
    {
        var store = cbPrivateKeyConnectionID.Model as Gtk.ListStore;
        if (store == null)
        {
            return;
        }
        store.Clear();
        switch (CurrentPrivateKeyType)
        {
            case PrivateKeyType.PersonalLocalVault:
                var repositories = new List<Connection>();
                // Keeps only credentials that can hold a private key, sorted by full name with an
                // ordinal compare, so "Zeta" sorts before "alpha" because upper-case letters come
                // first.
                Engine.CredentialsWithSubConnections.Where(CredentialTypeManager.SupportPrivateKey).ForEach(credential => repositories.Add(credential));
                repositories.Sort((a, b) => string.Compare(a.GetNameFull(Engine), b.GetNameFull(Engine), StringComparison.Ordinal));
                repositories.ForEach(value => store.AppendValues(value.GetNameFull(Engine), value));
                break;
            case PrivateKeyType.VaultName:
                var vaultRepositories = new List<Connection>();
                Engine.CredentialsWithSubConnections.Where(CredentialTypeManager.SupportPrivateKey).ForEach(credential => vaultRepositories.Add(credential));
                vaultRepositories.Sort((a, b) => string.Compare(a.GetNameFull(Engine), b.GetNameFull(Engine), StringComparison.Ordinal));
                vaultRepositories.ForEach(value => store.AppendValues(value.GetNameFull(Engine), value));
                break;
        }
    }

    /// <summary>
    /// Refills the type combo, leaving out the types the engine excludes, plus Search when editing
    /// an override. The row whose type equals the stored key's type is selected.
    /// </summary>
    private void LoadPrivateKeyType(DataPrivateKey privateKey)
    {
        var store = cbPrivateKeyType.Model as Gtk.ListStore;
        if (store == null)
        {
            return;
        }

        store.Clear();

        var excludedKeyTypes = PrivateKeyManager.GetExcludedKeyTypes(Engine).ToList();

        if (isOverride)
        {
            excludedKeyTypes.Add(PrivateKeyType.Search);
        }

        WidgetUtils.PopulateLocalized(cbPrivateKeyType, privateKeyType => privateKeyType == privateKey.PrivateKeyType, excludedKeyTypes.ToArray());
    }

    /// <summary>
    /// Scans the vault rows and selects the first one whose ID matches, ignoring case through
    /// ToUpper on both sides. Returns false for an empty ID, a missing store, or no match, and
    /// leaves the selection unchanged in each of these cases.
    /// </summary>
    private bool SelectVaultOrRepository(string connectionId)
    {
        var store = cbPrivateKeyConnectionID.Model as Gtk.ListStore;

        if (store == null || string.IsNullOrEmpty(connectionId))
        {
            return false;
        }

        if (store.GetIterFirst(out Gtk.TreeIter iter))
        {
            do
            {
                if (((Connection)store.GetValue(iter, COMBOBOX_COLUMN_VALUE)).ID.ToString().ToUpper() == connectionId.ToUpper())
                {
                    cbPrivateKeyConnectionID.SetActiveIter(iter);
                    return true;
                }

            } while (store.IterNext(ref iter));
        }

        return false;
    }

    /// <summary>
    /// Linear scan of the type rows that selects the first row equal to the given type; returns
    /// false if the store is missing or no row matches.
    /// </summary>
    private bool SelectPrivateKeyType(PrivateKeyType type)
    {
        var store = cbPrivateKeyType.Model as Gtk.ListStore;

        if (store == null)
        {
            return false;
        }

        if (store.GetIterFirst(out Gtk.TreeIter iter))
        {
            do
            {
                if ((PrivateKeyType)store.GetValue(iter, COMBOBOX_COLUMN_VALUE) == type)
                {
                    cbPrivateKeyType.SetActiveIter(iter);
                    return true;
                }
            } while (store.IterNext(ref iter));
        }

        return false;
    }

    #region signal handlers
    /// <summary>
    /// Toggling always-prompt changes whether the passphrase entry is editable.
    /// </summary>
    private void OnAlwaysPromptForPassphrase(object sender, EventArgs args)
    {
        SetControlStates();
    }

    /// <summary>
    /// Opens a file picker and takes the first chosen file. For File, only the path is stored. For
    /// other types, the file's contents become the key text.
    /// </summary>
    private void OnBrowsePrivateKeyFile(object sender, EventArgs args)
    {
        UIManager.ShowOpenPanel(FilterConsts.PRIVATE_KEY_FILTER_PRI_PPK_ALL, false, filenames =>
        {
            if (ArrayUtils.IsNullOrEmpty(filenames))
            {
                return;
            }
            if (CurrentPrivateKeyType == PrivateKeyType.File)
            {
                txtPrivateKeyFilename.Text = filenames[0];
            }
            else
            {
                string privateKeyText = File.ReadAllText(filenames[0]);

                // TrimEnd removes every trailing newline character, not only one line ending, so
                // "KEY\n\n" becomes "KEY" where the new line is "\n".
                if (privateKeyText.EndsWith(Environment.NewLine))
                {
                    privateKeyText = privateKeyText.TrimEnd(Environment.NewLine.ToCharArray());
                }

                txtPrivateKeyData.Buffer.Text = privateKeyText;
                // Read back from the buffer so the field holds exactly what the view shows.
                privateKeyData = txtPrivateKeyData.Buffer.Text;
                privateKeyFileName = filenames[0];
            }
            SetControlStates();
        });
    }

    /// <summary>
    /// Lets the user pick a vault in a selection window that lists the same connections as the
    /// vault combo, then selects the chosen one in the combo.
    /// </summary>
    private void OnBrowsePrivateKeyRepository(object sender, EventArgs args)
    {
        var list = cbPrivateKeyConnectionID.Model as Gtk.ListStore;

        if (list == null)
        {
            return;
        }

        var win = new Windows.Select.SelectEntryWindow(Engine)
        {
            HeaderTitle = UIResources.lblPrivateKey
        };

        var connections = new List<Connection>();
        // Returning false from the callback keeps the walk going, so every row is visited; rows
        // without a Connection value are skipped.
        list.Foreach((model, path, iter) =>
        {
            if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Connection connection))
            {
                return false;
            }
            connections.Add(connection);
            return false;
        });

        win.LoadConnectionList(connections.ToArray());
        using (win)
        {
            // Cancelling or closing without a selection leaves the combo unchanged.
            if (win.Run() != (int)Gtk.ResponseType.Ok || win.SelectedConnection == null)
            {
                return;
            }
            SelectVaultOrRepository(win.SelectedConnection.ID.ToString());
        }
    }

    private void OnEditPersonalPrivateKey(object sender, EventArgs args)
    {
        ActionService.EditMyPersonalPrivateKey(Engine);
    }

    /// <summary>
    /// Replaces the key text with a newly generated key, but only if the window returned Ok and
    /// reports that a key was generated.
    /// </summary>
    private void OnGenerateKey(object sender, EventArgs args)
    {
        using (var win = new Windows.SSHKeyGeneratorWindow(loadedConnection))
        {
            if (win.Run() != (int)Gtk.ResponseType.Ok)
            {
                return;
            }
            if (!win.PrivateKeyGenerated)
            {
                return;
            }
            txtPrivateKeyData.Buffer.Text = win.PrivateKeyText;
            privateKeyData = txtPrivateKeyData.Buffer.Text;
            // A generated key comes from no file, so the remembered source file is emptied.
            privateKeyFileName = string.Empty;
        }
    }

    private void OnPrivateKeyClear(object sender, EventArgs args)
    {
        // Asks for confirmation only when there is key text to lose; declining keeps everything.
        if (!string.IsNullOrEmpty(privateKeyData) && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToDeletePrivateKeyInformations, icon: MessageBoxIcon.Warning))
        {
            return;
        }
        txtPrivateKeyData.Buffer.Clear();
        privateKeyData = string.Empty;
        privateKeyFileName = string.Empty;
    }

    /// <summary>
    /// Replaces the key text with the clipboard text, asking first if key text already exists.
    /// </summary>
    private void OnPrivateKeyPaste(object sender, EventArgs args)
    {
        if (!string.IsNullOrEmpty(privateKeyData) && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToOverridePrivateKeyInformations, icon: MessageBoxIcon.Warning))
        {
            return;
        }
        txtPrivateKeyData.Buffer.Text = ClipboardManager.GetText();
        privateKeyData = txtPrivateKeyData.Buffer.Text;
        privateKeyFileName = string.Empty;
    }

    /// <summary>
    /// The vault list depends on the type, so it is refilled before the control states are
    /// recomputed.
    /// </summary>
    private void OnPrivateKeyTypeChange(object sender, EventArgs args)
    {
        LoadPrivateKeySessionList();
        SetControlStates();
    }

    private void OnPrivateKeyView(object sender, EventArgs args)
    {
        // Relies on the flag cached by SetControlStates. It shows privateKeyData, which holds the
        // real saved key even while the view shows the placeholder.
        if (canPressViewPrivateKey)
        {
            if (string.IsNullOrEmpty(privateKeyData))
            {
                return;
            }
            using (var privateKeyWin = new Windows.ShowPrivateKeyWindow
            {
                PrivateKeyData = privateKeyData
            })
            {
                privateKeyWin.Run();
            }
        }
    }

    private void ShowPasswordGenerator(object sender, EventArgs args)
    {
        // If the generator returns an empty string, the current passphrase is kept.
        string generatedPassphrase = UIManager.ShowPasswordGenerator(Engine, true,
            PasswordComplexityManager.GetPasswordComplexity(Engine, loadedConnection.Security.PasswordComplexityId));
        txtPrivateKeyPassPhrase.Password =
            !string.IsNullOrEmpty(generatedPassphrase) ? generatedPassphrase : txtPrivateKeyPassPhrase.Password;

    }

    /// <summary>
    /// Drops the dynamic value and forgets the vault it belonged to, then refreshes the controls so
    /// the label goes back to its default caption.
    /// </summary>
    private void OnClearPrivateKey(object sender, EventArgs args)
    {
        PrivateKeyDynamicValue = string.Empty;
        PrivateKeyDynamicDescription = string.Empty;
        PrivateKeyDynamicConnectionID = string.Empty;
        SetControlStates();
    }

    /// <summary>
    /// Lets the user browse a dynamic value within the selected vault. On success, it records the
    /// vault ID too, so the PrivateKey getter keeps the value while this vault stays selected.
    /// </summary>
    private void OnBrowsePrivateKey(object sender, EventArgs args)
    {
        var browse = CredentialTypeManager.BrowseDynamicValue(Engine, loadedConnection, Engine.FindConnection(PrivateKeyConnectionID), PrivateKeyDynamicValue,
            PrivateKeyDynamicDescription);
        if (browse == null || !browse.Result)
        {
            return;
        }
        PrivateKeyDynamicValue = browse.Value;
        PrivateKeyDynamicDescription = browse.Description;
        PrivateKeyDynamicConnectionID = PrivateKeyConnectionID;
        SetControlStates();
    }

    /// <summary>
    /// On a vault change, only the dynamic-value button's visibility is updated; the label and the
    /// clear button keep their state until the next SetControlStates call.
    /// </summary>
    private void OnConnectionChanged(object sender, EventArgs args)
    {
        switch (CurrentPrivateKeyType)
        {
            case PrivateKeyType.PersonalLocalVault:
                butPrivateKeyDynamicValue.Visible = CredentialTypeManager.SupportCredentialDynamicValue(Engine, PrivateKeyConnectionID, false);
                break;
            case PrivateKeyType.VaultName:
                butPrivateKeyDynamicValue.Visible = CredentialTypeManager.SupportCredentialDynamicValue(Engine, PrivateKeyConnectionID, true);
                break;
            default:
                butPrivateKeyDynamicValue.Visible = false;
                break;
        }
    }
    #endregion
}
