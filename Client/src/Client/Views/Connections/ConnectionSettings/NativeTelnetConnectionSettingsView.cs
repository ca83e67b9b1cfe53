/*
 * Shows a connection's telnet terminal settings in a GTK form and writes them back into a
 * Connection. The constructor wraps the two password entries, then LoadSettings copies
 * Connection.Terminal into the widgets, and SetControlStates enables or hides widgets from the
 * checkbox and combo values just loaded. SaveInConnection checks the host and the log target, then
 * writes every widget value into the Terminal of the connection it is given. Each combo box keeps
 * its enum value (or a Connection) in model column 1, which the Current* properties read. The host
 * and proxy ports are held in fields and changed only through the port dialogs and generators.
 * OptionChanged and OnHostChanged exchange host and credential changes with other views through
 * the option-change mechanism.
 */
using TerminalLogMode = Daldevel.Hub.Interoperability.Common.TerminalLogMode;
using TerminalLogOverwriteMode = Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode;
namespace Client.Views.Connections.ConnectionSettings;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;

using Core;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

[EditorForTypeDescriptor(typeof(NativeTelnetConnectionTypeDescriptor))]
public class NativeTelnetConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
{
    /// <summary>
    /// Host port treated as the default: LoadSettings leaves the port button's builder label in
    /// place for 0 or 23, and the port handlers show the translated default text whenever the port
    /// equals 23.
    /// </summary>
    private const int DEFAULT_PORT = 23;
    /// <summary>
    /// Proxy port treated as the default, handled the same way as DEFAULT_PORT but for the proxy
    /// port button: 0 or 80 keeps the default label.
    /// </summary>
    private const int DEFAULT_PROXY_PORT = 80;
    /// <summary>
    /// Model column holding each combo row's value; every Current* getter and the
    /// ProxyCredentialConnectionID setter read this column.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE = 1;

    [Builder.Object] private readonly Label lblHost;
    [Builder.Object] private readonly Label lblUserName;
    [Builder.Object] private readonly Label lblPassword;
    [Builder.Object] private readonly Label lblPasswordAgoValue;
    [Builder.Object] private readonly Entry txtHost;
    [Builder.Object] private readonly Entry txtUserName;
    [Builder.Object] private readonly Entry txtExpectedUserPrompt;
    [Builder.Object] private readonly Entry txtExpectedPasswordPrompt;
    [Builder.Object] private readonly Entry txtOTPPromptString;
    [Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
    [Builder.Object] private readonly Button butPort;
    [Builder.Object] private readonly Button butPortGenerator;
    [Builder.Object] private readonly Button butPasswordGenerator;
    [Builder.Object] private readonly Button butRevealPassword;
    [Builder.Object] private readonly SpinButton sbPasswordDelay;

    /// <summary>
    /// Not bound from the builder: the constructor builds it around the raw "txtPassword" object
    /// and pairs it with the reveal button.
    /// </summary>
    private readonly PasswordEntry txtPassword;

    [Builder.Object] private readonly Entry txtCommand1;
    [Builder.Object] private readonly Entry txtCommand2;
    [Builder.Object] private readonly Entry txtCommand3;
    [Builder.Object] private readonly Entry txtCommand4;
    [Builder.Object] private readonly Entry txtCommand5;
    [Builder.Object] private readonly TextView txtMoreCommands;
    [Builder.Object] private readonly CheckButton chkAutomaticEnterAfterCommand;
    [Builder.Object] private readonly Button butHelpTypingMacro;
    [Builder.Object] private readonly SpinButton sbAfterConnectMacroDelay;

    [Builder.Object] private readonly Grid gridProxy;
    [Builder.Object] private readonly Label lblProxyUserName;
    [Builder.Object] private readonly Label lblProxyPassword;
    [Builder.Object] private readonly Entry txtProxyHost;
    [Builder.Object] private readonly Entry txtProxyUsername;
    [Builder.Object] private readonly Entry txtProxyExcludedHosts;
    [Builder.Object] private readonly Entry txtProxyTelnetCommand;
    [Builder.Object] private readonly ComboBox cbProxyType;
    [Builder.Object] private readonly ComboBox cbPortalCredentialSession;
    [Builder.Object] private readonly ComboBox cbProxyDnsLookup;
    [Builder.Object] private readonly CheckButton chkProxyUseCredentialRepository;
    [Builder.Object] private readonly CheckButton chkConsiderProxyingLocalHostConnections;
    [Builder.Object] private readonly Button butCredentialSession;
    [Builder.Object] private readonly Button butProxyPort;
    [Builder.Object] private readonly Button butProxyPortGenerator;
    [Builder.Object] private readonly Button butRevealProxyPassword;
    /// <summary>
    /// Built in the constructor around the raw "txtProxyPassword" object, like txtPassword;
    /// LoadSettings fills it and SaveInConnection reads its Password.
    /// </summary>
    private readonly PasswordEntry txtProxyPassword;

    [Builder.Object] private readonly Label lblColumns;
    [Builder.Object] private readonly Label lblRows;

    [Builder.Object] private readonly Entry txtOverrideTerminalType;
    [Builder.Object] private readonly Entry txtDoubleClickDelimiters;
    [Builder.Object] private readonly ComboBox cbEncoding;
    [Builder.Object] private readonly ComboBox cbAutoWrap;
    [Builder.Object] private readonly ComboBox cbLocalEcho;
    [Builder.Object] private readonly ComboBox cbInitialKeypadMode;
    [Builder.Object] private readonly ComboBox cbDisableApplicationKeypadMode;
    [Builder.Object] private readonly ComboBox cbCursorType;
    [Builder.Object] private readonly ComboBox cbCursorBlink;
    [Builder.Object] private readonly ComboBox cbResetScrollOnDisplay;
    [Builder.Object] private readonly ComboBox cbTerminalSize;
    [Builder.Object] private readonly CheckButton chkForceNonDestructiveBackspace;
    [Builder.Object] private readonly CheckButton chkImplicitCarriageReturnInLinefeed;
    [Builder.Object] private readonly CheckButton chkImplicitLinefeedInCarriageReturn;
    [Builder.Object] private readonly CheckButton chkOverrideTerminalType;
    [Builder.Object] private readonly CheckButton chkReturnKeySendsNewLineInsteadOfCarriageReturn;
    [Builder.Object] private readonly SpinButton sbMaxScrollbackLines;
    [Builder.Object] private readonly SpinButton sbColumns;
    [Builder.Object] private readonly SpinButton sbRows;

    [Builder.Object] private readonly ComboBox cbCursorKeyMode;
    [Builder.Object] private readonly ComboBox cbBackspaceKeyMode;
    [Builder.Object] private readonly ComboBox cbHomeEndKeyMode;
    [Builder.Object] private readonly ComboBox cbFunctionKeysMode;

    [Builder.Object] private readonly Label lblLogFilename;
    [Builder.Object] private readonly Label lblLogPath;
    [Builder.Object] private readonly Label lblLogMode;
    [Builder.Object] private readonly Label lblLogOverwriteMode;
    [Builder.Object] private readonly Entry txtLogFileName;
    [Builder.Object] private readonly Entry txtLogPath;
    [Builder.Object] private readonly ComboBox cbLogPathType;
    [Builder.Object] private readonly ComboBox cbLogMode;
    [Builder.Object] private readonly ComboBox cbLogOverwriteMode;
    [Builder.Object] private readonly CheckButton chkEnableLogging;
    [Builder.Object] private readonly Button butBrowseLogPath;

    [Builder.Object] private readonly SpinButton sbVerbose;
    [Builder.Object] private readonly Label lblPingString;
    [Builder.Object] private readonly Entry txtPingCharacter;
    [Builder.Object] private readonly ComboBox cbInternetProtocol;
    [Builder.Object] private readonly ComboBox cbDisplayErrorMessages;
    [Builder.Object] private readonly ComboBox cbIgnoreSubstituteCharacter;
    [Builder.Object] private readonly CheckButton chkCloseOnDisconnectOrError;
    [Builder.Object] private readonly CheckButton chkEnableTCPKeepalives;
    [Builder.Object] private readonly SpinButton sbPingInterval;
    /// <summary>
    /// Linked to txtPassword in the constructor, after txtPassword has been created.
    /// </summary>
    [Builder.Object] private readonly PasswordStrength txtPasswordStrength;

    /// <summary>
    /// Current host port, kept here because no entry widget holds it; LoadSettings sets it from the
    /// terminal, the port dialog and generator change it, and SaveInConnection writes it as
    /// HostPort. It may be 0 when the connection stored none.
    /// </summary>
    private int port;
    /// <summary>
    /// Current proxy port, with the same life cycle as port; SaveInConnection writes 0 instead when
    /// the proxy type is None.
    /// </summary>
    private int portProxy;

    /// <summary>
    /// Reads the active row's value as the proxy type, or the enum default when no row is active.
    /// SetControlStates hides the proxy grid and SaveInConnection blanks the proxy fields when this
    /// is None.
    /// </summary>
    private TelnetTerminalProxyType CurrentProxyType
    {
        get
        {
            TreeIter iter;
            return cbProxyType.GetActiveIter(out iter) ? 
                (TelnetTerminalProxyType)cbProxyType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    /// <summary>
    /// Returns the Connection stored in the active row, or null when no row is active or the row's
    /// value is not a Connection (the "as" cast yields null).
    /// </summary>
    private Connection CurrentPortalCredentialSession
    {
        get
        {
            TreeIter iter;
            return cbPortalCredentialSession.GetActiveIter(out iter) ? 
                cbPortalCredentialSession.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection : 
                null;
        }
    }

    private TelnetTerminalDnsLookupType CurrentProxyDnsLookup
    {
        get
        {
            TreeIter iter;
            return cbProxyDnsLookup.GetActiveIter(out iter) ? 
                (TelnetTerminalDnsLookupType)cbProxyDnsLookup.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    /// <summary>
    /// Every getter from here on works the same way: cast the active row's column-1 value to the
    /// property's type, or return that type's default when nothing is selected.
    /// </summary>
    private TerminalEncoding CurrentEncoding
    {
        get
        {
            TreeIter iter;
            return cbEncoding.GetActiveIter(out iter) ? 
                (TerminalEncoding)cbEncoding.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private TerminalAutoWrap CurrentAutoWrap
    {
        get
        {
            TreeIter iter;
            return cbAutoWrap.GetActiveIter(out iter) ? 
                (TerminalAutoWrap)cbAutoWrap.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private TerminalLocalEcho CurrentLocalEcho
    {
        get
        {
            TreeIter iter;
            return cbLocalEcho.GetActiveIter(out iter) ? 
                (TerminalLocalEcho)cbLocalEcho.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private TerminalKeypadMode CurrentInitialKeypadMode
    {
        get
        {
            TreeIter iter;
            return cbInitialKeypadMode.GetActiveIter(out iter) ? 
                (TerminalKeypadMode)cbInitialKeypadMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private DefaultBoolean CurrentDisableApplicationKeypadMode
    {
        get
        {
            TreeIter iter;
            return cbDisableApplicationKeypadMode.GetActiveIter(out iter) ? 
                (DefaultBoolean)cbDisableApplicationKeypadMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private TerminalCursorType CurrentCursorType
    {
        get
        {
            TreeIter iter;
            return cbCursorType.GetActiveIter(out iter) ? 
                (TerminalCursorType)cbCursorType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private TerminalCursorBlink CurrentCursorBlink
    {
        get
        {
            TreeIter iter;
            return cbCursorBlink.GetActiveIter(out iter) ? 
                (TerminalCursorBlink)cbCursorBlink.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private DefaultBoolean CurrentResetScrollOnDisplay
    {
        get
        {
            TreeIter iter;
            return cbResetScrollOnDisplay.GetActiveIter(out iter) ? 
                (DefaultBoolean)cbResetScrollOnDisplay.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    /// <summary>
    /// When this is TerminalSize.Default, SaveInConnection writes 0 columns and rows, and
    /// SetControlStates shows the column and row spinners only for Custom.
    /// </summary>
    private TerminalSize CurrentTerminalSize
    {
        get
        {
            TreeIter iter;
            return cbTerminalSize.GetActiveIter(out iter) ? 
                (TerminalSize)cbTerminalSize.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private TerminalCursorKeyMode CurrentCursorKeyMode
    {
        get
        {
            TreeIter iter;
            return cbCursorKeyMode.GetActiveIter(out iter) ? 
                (TerminalCursorKeyMode)cbCursorKeyMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private TerminalBackspaceKeyMode CurrentBackspaceKeyMode
    {
        get
        {
            TreeIter iter;
            return cbBackspaceKeyMode.GetActiveIter(out iter) ? 
                (TerminalBackspaceKeyMode)cbBackspaceKeyMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private TerminalHomeEndKeyMode CurrentHomeEndKeyMode
    {
        get
        {
            TreeIter iter;
            return cbHomeEndKeyMode.GetActiveIter(out iter) ? 
                (TerminalHomeEndKeyMode)cbHomeEndKeyMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private TerminalFunctionKeysMode CurrentFunctionKeysMode
    {
        get
        {
            TreeIter iter;
            return cbFunctionKeysMode.GetActiveIter(out iter) ? 
                (TerminalFunctionKeysMode)cbFunctionKeysMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private TerminalLogPathType CurrentLogPathType
    {
        get
        {
            TreeIter iter;
            return cbLogPathType.GetActiveIter(out iter) ? 
                (TerminalLogPathType)cbLogPathType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private TerminalLogMode CurrentLogMode
    {
        get
        {
            TreeIter iter;
            return cbLogMode.GetActiveIter(out iter) ? 
                (TerminalLogMode)cbLogMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private TerminalLogOverwriteMode CurrentLogOverwriteMode
    {
        get
        {
            TreeIter iter;
            return cbLogOverwriteMode.GetActiveIter(out iter) ? 
                (TerminalLogOverwriteMode)cbLogOverwriteMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private InternetProtocol CurrentInternetProtocol
    {
        get
        {
            TreeIter iter;
            return cbInternetProtocol.GetActiveIter(out iter) ? 
                (InternetProtocol)cbInternetProtocol.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private DefaultBoolean CurrentDisplayErrorMessages
    {
        get
        {
            TreeIter iter;
            return cbDisplayErrorMessages.GetActiveIter(out iter) ? 
                (DefaultBoolean)cbDisplayErrorMessages.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    private DefaultBoolean CurrentIgnoreSubstituteCharacter
    {
        get
        {
            TreeIter iter;
            return cbIgnoreSubstituteCharacter.GetActiveIter(out iter) ? 
                (DefaultBoolean)cbIgnoreSubstituteCharacter.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 
                default;
        }
    }

    /// <summary>
    /// Getter: null when the combo is absent, when the credential-repository checkbox is off, or
    /// when no Connection row is active; otherwise the selected session's ID as text. Setter:
    /// selects the row whose Connection ID matches, warning when none does.
    /// </summary>
    private string ProxyCredentialConnectionID
    {
        get
        {
            if (this.cbPortalCredentialSession == null)
                return null;

            if (!chkProxyUseCredentialRepository.Active)
                return null;

            Connection credentialsSession = CurrentPortalCredentialSession;

            return credentialsSession?.ID.ToString();
        }
        set
        {
            if (this.cbPortalCredentialSession == null)
                return;

            // Clears the selection first so that an empty, static or unmatched ID leaves no
            // earlier session selected.
            cbPortalCredentialSession.Active = -1;
            // Empty IDs and static credential IDs are not searched for, so they leave the combo
            // cleared and show no warning.
            if (String.IsNullOrEmpty(value) || Connection.IsStaticCredentialID(value))
                return;

            // Set by the Foreach callback so the warning below fires only when no row matched.
            bool credentialFound = false;
            cbPortalCredentialSession.Model.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Connection connection))
                    return false;

                // Case-insensitive comparison done by upper-casing both sides, so an ID stored in
                // lower case still matches the same ID in upper case.
                if (connection.ID.ToString().ToUpper() != value.ToUpper())
                    return false;

                cbPortalCredentialSession.SetActiveIter(iter);
                credentialFound = true;
                // Returning true stops Foreach, so only the first matching row is selected.
                return true;
            });

            // Tells the user the stored session was not found; the combo stays cleared, so the
            // next save writes a null ID.
            if (!credentialFound)
                UIManager.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionThisSettingWillBeLost);
        }
    }

    /// <summary>
    /// Both PasswordEntry wrappers are created before LoadSettings, because LoadSettings assigns
    /// their Password values and the strength widget needs txtPassword.
    /// </summary>
    public NativeTelnetConnectionSettingsView(ConnectionEngine engine, Connection connection,
                                              ConnectionEditMode connectionEditMode) :
        base(engine, connection, connectionEditMode)
    {
        new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword"));
        // TouchConnection is set to the edited Connection; the reveal button is looked up by the
        // same builder name as the butRevealPassword field.
        txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butRevealPassword") as Button) { TouchConnection = Connection };
        txtPasswordStrength.PasswordEntry = txtPassword;

        new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealProxyPassword"));
        this.txtProxyPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtProxyPassword"), Builder.GetObject("butRevealProxyPassword") as Button) { TouchConnection = Connection };

        // LoadSettings must run before SetControlStates, which reads the checkboxes and combos
        // that LoadSettings fills.
        LoadSettings();
        SetControlStates();
    }

    /// <summary>
    /// Reacts to changes signalled by other settings views. Only two names are handled, each only
    /// when the option has the expected type; any other name or type is ignored.
    /// </summary>
    public void OptionChanged(string optionName, object option)
    {
        switch (optionName)
        {
            case "CredentialConnectionID" when option is CredentialSourceMode credentialsSourceMode:
                // Fields are editable only in Specify mode; any other credential source disables
                // username, password, generator, reveal and always-ask. SaveInConnection then
                // saves empty username and password for the disabled fields.
                bool canEdit = credentialsSourceMode == CredentialSourceMode.Specify;
                txtUserName.Sensitive = canEdit;
                txtPassword.Sensitive = canEdit;
                butPasswordGenerator.Sensitive = canEdit;
                butRevealPassword.Sensitive = canEdit;
                chkAlwaysAskPassword.Sensitive = canEdit;
                // Returns directly, while the other case breaks; neither case runs anything after
                // the switch, so the result is the same.
                return;
            case "UseHostRepository" when option is bool useHostRepository:
                // Stored so that SaveInConnection skips the host-required check; the host entry is
                // disabled while the repository is used, but its label is left as it is.
                UseHostRepository = useHostRepository;
                txtHost.Sensitive = !useHostRepository;
                break;
        }
    }

    /// <summary>
    /// Checks the input first and returns false before changing connectionToSave when a check
    /// fails; otherwise it copies every widget value into connectionToSave.Terminal and returns
    /// true.
    /// </summary>
    public override bool SaveInConnection(Connection connectionToSave)
    {
        // The host is required unless the form edits a template or default settings, or the host
        // comes from the host repository.
        if (String.IsNullOrEmpty(txtHost.Text) && !IsTemplateOrDefaultSettingsMode && !UseHostRepository)
        {
            UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
            return false;
        }

        // The log target is checked only when logging is on and not in template or default mode:
        // FileBased needs a path, NameBased a file name, and any other path type passes.
        if (chkEnableLogging.Active && !IsTemplateOrDefaultSettingsMode)
        {
            switch (CurrentLogPathType)
            {
                case TerminalLogPathType.FileBased when string.IsNullOrEmpty(txtLogPath.Text):
                    UIManager.ShowErrorMessage(MsgResources.TheLogFilePathIsRequired);
                    return false;
                case TerminalLogPathType.NameBased when string.IsNullOrEmpty(txtLogFileName.Text):
                    UIManager.ShowErrorMessage(MsgResources.TheLogFileNameIsRequired);
                    return false;
            }
        }

        // A connection loaded from PuTTY settings (converted in LoadSettings) is saved as a Telnet
        // connection from then on.
        if (connectionToSave.ConnectionType == ConnectionType.Putty)
            connectionToSave.ConnectionType = ConnectionType.Telnet;
        
        connectionToSave.Terminal.Host = txtHost.Text;
        connectionToSave.Terminal.HostPort = port;
        // Disabled credential fields are saved as empty strings, so text left in a disabled field
        // is not stored.
        connectionToSave.Terminal.Username = txtUserName.Sensitive ? txtUserName.Text : string.Empty;
        connectionToSave.Terminal.Password = txtPassword.Sensitive ? txtPassword.Password : string.Empty;
        connectionToSave.Terminal.ExpectedUserPrompt = txtExpectedUserPrompt.Text;
        connectionToSave.Terminal.ExpectedPasswordPrompt = txtExpectedPasswordPrompt.Text;
        connectionToSave.Terminal.ExpectedOTPPrompt = txtOTPPromptString.Text;
        // Always-ask is saved only when the box is both ticked and enabled; OptionChanged disables
        // it for credential sources other than Specify.
        connectionToSave.Terminal.AlwaysAskForPassword = chkAlwaysAskPassword.Active && chkAlwaysAskPassword.Sensitive;
        connectionToSave.Terminal.InternetProtocol = CurrentInternetProtocol;
        connectionToSave.Terminal.VerboseLevel = sbVerbose.ValueAsInt;
        connectionToSave.Terminal.PasswordDelay = sbPasswordDelay.ValueAsInt;
        connectionToSave.Terminal.EnableLogging = chkEnableLogging.Active;
        // The path is kept only for FileBased logging with logging enabled, and the file name
        // below only for NameBased, so the unused field is saved empty.
        connectionToSave.Terminal.LogPath = chkEnableLogging.Active && CurrentLogPathType == TerminalLogPathType.FileBased ? txtLogPath.Text : string.Empty;
        connectionToSave.Terminal.LogPathType = CurrentLogPathType;
        connectionToSave.Terminal.LogFilename = chkEnableLogging.Active && CurrentLogPathType == TerminalLogPathType.NameBased ? txtLogFileName.Text : string.Empty;
        connectionToSave.Terminal.LogMode = CurrentLogMode;
        connectionToSave.Terminal.LogOverwriteMode = CurrentLogOverwriteMode;
        connectionToSave.Terminal.CloseOnDisconnect = chkCloseOnDisconnectOrError.Active;
        connectionToSave.Terminal.MaxScrollbackLines = sbMaxScrollbackLines.ValueAsInt;
        connectionToSave.Terminal.TerminalSize = CurrentTerminalSize;
        // A Default terminal size stores 0 columns and rows; LoadSettings then shows 80 by 24 in
        // the spinners.
        connectionToSave.Terminal.Columns = CurrentTerminalSize == TerminalSize.Default ? 0 : sbColumns.ValueAsInt;
        connectionToSave.Terminal.Rows = CurrentTerminalSize == TerminalSize.Default ? 0 : sbRows.ValueAsInt;
        // Silent mode is always cleared on save; LoadSettings turns a silent connection into an
        // error display of False, so that choice carries over into ErrorDisplayMode.
        connectionToSave.Terminal.SilentMode = false;
        connectionToSave.Terminal.ErrorDisplayMode = CurrentDisplayErrorMessages;
        connectionToSave.Terminal.EnableTCPKeepalives = chkEnableTCPKeepalives.Active;
        connectionToSave.Terminal.TCPKeepaliveInterval = sbPingInterval.ValueAsInt;
        connectionToSave.Terminal.PingCharacter = txtPingCharacter.Text;

        // With proxy type None, the proxy host, ports, DNS lookup, command and excluded hosts are
        // saved empty or 0. ProxyMode is always Custom, and the repository flag is saved
        // regardless of the type.
        bool useProxy = CurrentProxyType != TelnetTerminalProxyType.None;
        connectionToSave.Terminal.ProxyType = CurrentProxyType;
        connectionToSave.Terminal.ProxyMode = ProxyMode.Custom;
        connectionToSave.Terminal.ProxyHost = useProxy ? txtProxyHost.Text : string.Empty;
        connectionToSave.Terminal.ProxyHostPort = useProxy ? portProxy : 0;
        connectionToSave.Terminal.ProxyUseCredentialRepository = chkProxyUseCredentialRepository.Active;
        connectionToSave.Terminal.ProxyLocalHostConnections = useProxy && chkConsiderProxyingLocalHostConnections.Active;
        connectionToSave.Terminal.ProxyDnsLookupType = useProxy ? CurrentProxyDnsLookup : 0;
        connectionToSave.Terminal.ProxyTelnetCommand = useProxy ? txtProxyTelnetCommand.Text : string.Empty;
        connectionToSave.Terminal.ProxyExcludedHosts = useProxy ? txtProxyExcludedHosts.Text : string.Empty;
        connectionToSave.Terminal.DoubleClickDelimiters = txtDoubleClickDelimiters.Text;
        // The getter is evaluated here and again on the next line. A non-empty ID clears the typed
        // proxy credentials. If the checkbox is on but no session is selected, the ID is null and
        // the typed username and password are kept.
        connectionToSave.Terminal.ProxyCredentialConnectionID = ProxyCredentialConnectionID;
        if (string.IsNullOrEmpty(ProxyCredentialConnectionID))
        {
            connectionToSave.Terminal.ProxyUsername = txtProxyUsername.Text;
            connectionToSave.Terminal.ProxyPassword = txtProxyPassword.Password;
        }
        else
        {
            connectionToSave.Terminal.ProxyUsername = string.Empty;
            connectionToSave.Terminal.ProxyPassword = string.Empty;
        }

        // The checkbox is stored inverted; the override name text is saved even when the checkbox
        // is off.
        connectionToSave.Terminal.UseDefaultOverrideTerminalName = !chkOverrideTerminalType.Active;
        connectionToSave.Terminal.OverrideTerminalName = txtOverrideTerminalType.Text;
        connectionToSave.Terminal.Encoding = CurrentEncoding;
        connectionToSave.Terminal.AutoWrap = CurrentAutoWrap;
        connectionToSave.Terminal.LocalEcho = CurrentLocalEcho;
        connectionToSave.Terminal.KeypadMode = CurrentInitialKeypadMode;
        connectionToSave.Terminal.DisableKeypadMode = CurrentDisableApplicationKeypadMode;
        connectionToSave.Terminal.CursorType = CurrentCursorType;
        connectionToSave.Terminal.CursorBlink = CurrentCursorBlink;
        connectionToSave.Terminal.ResetScrollOnDisplay = CurrentResetScrollOnDisplay;
        connectionToSave.Terminal.ForceNonDestructiveBackspace = chkForceNonDestructiveBackspace.Active;
        connectionToSave.Terminal.ImplicitCRinLF = chkImplicitCarriageReturnInLinefeed.Active;
        connectionToSave.Terminal.ImplicitLFinCR = chkImplicitLinefeedInCarriageReturn.Active;
        connectionToSave.Terminal.SendTelnetNewLine = chkReturnKeySendsNewLineInsteadOfCarriageReturn.Active;
        connectionToSave.Terminal.CursorKeyMode = CurrentCursorKeyMode;
        connectionToSave.Terminal.BackspaceKeyMode = CurrentBackspaceKeyMode;
        connectionToSave.Terminal.HomeEndKeyMode = CurrentHomeEndKeyMode;
        connectionToSave.Terminal.FunctionKeysMode = CurrentFunctionKeysMode;

        // The two older macro arrays are emptied; all commands are now saved only in
        // AfterConnectTerminalMacros, and LoadSettings merges all three arrays.
        connectionToSave.Terminal.AfterConnectMacros = [];
        connectionToSave.Terminal.AfterConnectMacrosMore = [];

        // The first list holds the trimmed, non-empty single-line entries in order; the second
        // holds the non-empty lines of the multi-line box.
        List<string> commandsList = this.GetAfterConnectCommands();
        List<string> moreCommandsList = this.GetAfterConnectMoreCommands();

        // Joins both lists into one array: with 2 entry commands and 3 box lines, the array has
        // length 5, with the entries at 0–1 and the lines at 2–4.
        int indexStart = 0;
        var joinedCommandsList = new string[commandsList.Count + moreCommandsList.Count];

        // CollectionsMarshal.AsSpan exposes the list's backing storage without copying; the lists
        // are not changed while their spans are in use.
        Span<string> commandsSpan = CollectionsMarshal.AsSpan(commandsList);
        commandsSpan.CopyTo(joinedCommandsList.AsSpan().Slice(indexStart, commandsSpan.Length));
        indexStart += commandsSpan.Length;

        Span<string> moreCommandsSpan = CollectionsMarshal.AsSpan(moreCommandsList);
        moreCommandsSpan.CopyTo(joinedCommandsList.AsSpan().Slice(indexStart, moreCommandsSpan.Length));
        indexStart += moreCommandsSpan.Length;
        
        // Each command becomes a TerminalMacro with an empty second argument and 0 as the third.
        connectionToSave.Terminal.AfterConnectTerminalMacros = joinedCommandsList
            .Select(command => new TerminalMacro(command, string.Empty, 0))
            .ToArray();
        
        connectionToSave.Terminal.AfterConnectMacroDelay = sbAfterConnectMacroDelay.ValueAsInt;
        connectionToSave.Terminal.AfterConnectMacroEnterAfterCommand = chkAutomaticEnterAfterCommand.Active;
        connectionToSave.Terminal.IgnoreSubstituteCharacter = CurrentIgnoreSubstituteCharacter;

        return true;
    }

    /// <summary>
    /// Copies Connection.Terminal into the widgets. Combos are filled with PopulateLocalized, whose
    /// predicate marks the entry equal to the stored value. The credential session list is loaded
    /// before the stored proxy session ID is applied.
    /// </summary>
    private void LoadSettings()
    {
        if (Connection.ConnectionType == ConnectionType.Putty)
        {
            // Replaces the connection's Terminal with one built from its PuTTY settings, so the
            // rest of this method and the later save work on terminal data only.
            Connection.Terminal = DaldevelTerminalManager.FromPuttyConnection(Connection.Putty);
        }

        txtHost.Text = Connection.Terminal.Host;
        port = Connection.Terminal.HostPort;
        // Only a port other than 0 and 23 replaces the button label with its number; otherwise the
        // builder's default label stays.
        if (port != 0 && port != DEFAULT_PORT)
        {
            butPort.Label = port.ToString();
        }
        txtUserName.Text = Connection.Terminal.Username;
        txtPassword.Password = Connection.Terminal.Password;
        lblPasswordAgoValue.Text = Connection.PasswordAgoLabel;
        // The password-age label is shown only when a password was loaded.
        lblPasswordAgoValue.Visible = !string.IsNullOrEmpty(txtPassword.Password);
        chkAlwaysAskPassword.Active = Connection.Terminal.AlwaysAskForPassword;
        txtExpectedUserPrompt.Text = Connection.Terminal.ExpectedUserPrompt;
        txtExpectedPasswordPrompt.Text = Connection.Terminal.ExpectedPasswordPrompt;
        txtOTPPromptString.Text = Connection.Terminal.ExpectedOTPPrompt;
        WidgetUtils.PopulateLocalized<InternetProtocol>(cbInternetProtocol, value => value == Connection.Terminal.InternetProtocol);
        
        sbVerbose.Value = Connection.Terminal.VerboseLevel;
        sbPasswordDelay.Value = Connection.Terminal.PasswordDelay;
        chkEnableLogging.Active = Connection.Terminal.EnableLogging;
        WidgetUtils.PopulateLocalized<TerminalLogMode>(cbLogMode, value => value == Connection.Terminal.LogMode);
        WidgetUtils.PopulateLocalized<TerminalLogOverwriteMode>(cbLogOverwriteMode, value => value == Connection.Terminal.LogOverwriteMode);
        txtLogPath.Text = Connection.Terminal.LogPath;
        txtLogFileName.Text = Connection.Terminal.LogFilename;
        chkCloseOnDisconnectOrError.Active = Connection.Terminal.CloseOnDisconnect;
        sbMaxScrollbackLines.Value = Connection.Terminal.MaxScrollbackLines;
        WidgetUtils.PopulateLocalized<TerminalSize>(cbTerminalSize, value => value == Connection.Terminal.TerminalSize);
        // A Default size shows 80 columns and 24 rows; every other size shows the stored values,
        // although SetControlStates shows the spinners only for Custom.
        sbColumns.Value = Connection.Terminal.TerminalSize == TerminalSize.Default ? 80 : Connection.Terminal.Columns;
        sbRows.Value = Connection.Terminal.TerminalSize == TerminalSize.Default ? 24 : Connection.Terminal.Rows;
        WidgetUtils.PopulateLocalized(cbLogPathType, value => value == Connection.Terminal.LogPathType, new[] { default(TerminalLogPathType) });

        // A connection in silent mode shows error display as False, whatever ErrorDisplayMode
        // holds.
        if (Connection.Terminal.SilentMode)
        {
            WidgetUtils.PopulateLocalized<DefaultBoolean>(cbDisplayErrorMessages, value => value == DefaultBoolean.False);
        }
        else
        {
            WidgetUtils.PopulateLocalized<DefaultBoolean>(cbDisplayErrorMessages, value => value == Connection.Terminal.ErrorDisplayMode);
        }

        chkEnableTCPKeepalives.Active = Connection.Terminal.EnableTCPKeepalives;
        sbPingInterval.Value = Connection.Terminal.TCPKeepaliveInterval;
        txtPingCharacter.Text = Connection.Terminal.PingCharacter;

        // Must come before the ProxyCredentialConnectionID assignment below, because that setter
        // searches this combo's rows and warns when the ID is not there.
        LoadCredentialSessions(addPromptOnConnection: true);

        WidgetUtils.PopulateLocalized<Daldevel.Hub.Interoperability.Common.TelnetTerminalProxyType>(cbProxyType, value => value == Connection.Terminal.ProxyType);
        txtProxyHost.Text = Connection.Terminal.ProxyHost;
        portProxy = Connection.Terminal.ProxyHostPort;
        // Same labelling rule as the host port, with 80 as the default.
        if (portProxy != 0 && portProxy != DEFAULT_PROXY_PORT)
        {
            butProxyPort.Label = portProxy.ToString();
        }
        txtProxyUsername.Text = Connection.Terminal.ProxyUsername;
        txtProxyPassword.Password = Connection.Terminal.ProxyPassword;
        chkConsiderProxyingLocalHostConnections.Active = Connection.Terminal.ProxyLocalHostConnections;
        WidgetUtils.PopulateLocalized<Daldevel.Hub.Interoperability.Common.TelnetTerminalDnsLookupType>(cbProxyDnsLookup, value => value == Connection.Terminal.ProxyDnsLookupType);
        txtProxyTelnetCommand.Text = Connection.Terminal.ProxyTelnetCommand;
        txtProxyExcludedHosts.Text = Connection.Terminal.ProxyExcludedHosts;
        chkProxyUseCredentialRepository.Active = Connection.Terminal.ProxyUseCredentialRepository;
        // Runs after the checkbox above is set; the setter selects the matching session row or
        // warns and leaves the combo cleared.
        ProxyCredentialConnectionID = Connection.Terminal.ProxyCredentialConnectionID;

        // An empty stored name falls back to the global terminal option, so the entry is filled
        // even when the override checkbox ends up off.
        txtOverrideTerminalType.Text = string.IsNullOrEmpty(Connection.Terminal.OverrideTerminalName) ?
            OptionManager.Options.Terminal.OverrideTerminalName : Connection.Terminal.OverrideTerminalName;
        WidgetUtils.PopulateLocalized<Daldevel.Hub.Interoperability.Common.TerminalEncoding>(cbEncoding, value => value == Connection.Terminal.Encoding);
        WidgetUtils.PopulateLocalized<Daldevel.Hub.Interoperability.Common.TerminalAutoWrap>(cbAutoWrap, value => value == Connection.Terminal.AutoWrap);
        WidgetUtils.PopulateLocalized<Daldevel.Hub.Interoperability.Common.TerminalLocalEcho>(cbLocalEcho, value => value == Connection.Terminal.LocalEcho);
        WidgetUtils.PopulateLocalized<Daldevel.Hub.Interoperability.Common.TerminalKeypadMode>(cbInitialKeypadMode, value => value == Connection.Terminal.KeypadMode);
        WidgetUtils.PopulateLocalized<DefaultBoolean>(cbDisableApplicationKeypadMode, value => value == Connection.Terminal.DisableKeypadMode);
        WidgetUtils.PopulateLocalized<Daldevel.Hub.Interoperability.Common.TerminalCursorType>(cbCursorType, value => value == Connection.Terminal.CursorType);
        WidgetUtils.PopulateLocalized<Daldevel.Hub.Interoperability.Common.TerminalCursorBlink>(cbCursorBlink, value => value == Connection.Terminal.CursorBlink);
        WidgetUtils.PopulateLocalized<DefaultBoolean>(cbResetScrollOnDisplay, value => value == Connection.Terminal.ResetScrollOnDisplay);
        chkForceNonDestructiveBackspace.Active = Connection.Terminal.ForceNonDestructiveBackspace;
        chkImplicitCarriageReturnInLinefeed.Active = Connection.Terminal.ImplicitCRinLF;
        chkImplicitLinefeedInCarriageReturn.Active = Connection.Terminal.ImplicitLFinCR;
        chkReturnKeySendsNewLineInsteadOfCarriageReturn.Active = Connection.Terminal.SendTelnetNewLine;

        // The override box is ticked when the default is not used or when a name is stored, even
        // if the stored flag says to use the default.
        chkOverrideTerminalType.Active = !Connection.Terminal.UseDefaultOverrideTerminalName || !string.IsNullOrEmpty(Connection.Terminal.OverrideTerminalName);
        txtDoubleClickDelimiters.Text = Connection.Terminal.DoubleClickDelimiters;

        WidgetUtils.PopulateLocalized<Daldevel.Hub.Interoperability.Common.TerminalCursorKeyMode>(cbCursorKeyMode, value => value == Connection.Terminal.CursorKeyMode);
        WidgetUtils.PopulateLocalized<Daldevel.Hub.Interoperability.Common.TerminalBackspaceKeyMode>(cbBackspaceKeyMode, value => value == Connection.Terminal.BackspaceKeyMode);
        WidgetUtils.PopulateLocalized<Daldevel.Hub.Interoperability.Common.TerminalHomeEndKeyMode>(cbHomeEndKeyMode, value => value == Connection.Terminal.HomeEndKeyMode);
        WidgetUtils.PopulateLocalized<Daldevel.Hub.Interoperability.Common.TerminalFunctionKeysMode>(cbFunctionKeysMode, value => value == Connection.Terminal.FunctionKeysMode);

        sbAfterConnectMacroDelay.Value = Connection.Terminal.AfterConnectMacroDelay;
        chkAutomaticEnterAfterCommand.Active = Connection.Terminal.AfterConnectMacroEnterAfterCommand;

        // Merges the older plain arrays and the newer terminal macros in this order:
        // AfterConnectMacros, the Macro text of AfterConnectTerminalMacros, then
        // AfterConnectMacrosMore.
        List<string> commands = [];
        commands.AddRange(Connection.Terminal.AfterConnectMacros);
        commands.AddRange(Connection.Terminal.AfterConnectTerminalMacros.Select(macro => macro.Macro));
        commands.AddRange(Connection.Terminal.AfterConnectMacrosMore);

        string[] allCommands = commands.ToArray();

        if (!ArrayUtils.IsNullOrEmpty(allCommands))
        {
            string moreCommandsString = string.Empty;

            // The first five commands go into the five entries and the rest into the text box,
            // each line ending in CRLF: with 7 commands, entries 1–5 get commands 0–4 and the box
            // gets "c5\r\nc6\r\n".
            for (int i = 0; i < allCommands.Length; i++)
            {
                string command = allCommands[i];

                switch (i)
                {
                    case 0:
                        txtCommand1.Text = command;
                        break;
                    case 1:
                        txtCommand2.Text = command;
                        break;
                    case 2:
                        txtCommand3.Text = command;
                        break;
                    case 3:
                        txtCommand4.Text = command;
                        break;
                    case 4:
                        txtCommand5.Text = command;
                        break;
                    default:
                        moreCommandsString += command + "\r\n";
                        break;
                }
            }

            // The box text is replaced only when more than five commands exist; otherwise the box
            // keeps its builder content.
            if (!string.IsNullOrEmpty(moreCommandsString))
            {
                txtMoreCommands.Buffer.Text = moreCommandsString;
            }
        }
        WidgetUtils.PopulateLocalized<DefaultBoolean>(cbIgnoreSubstituteCharacter, value => value == Connection.Terminal.IgnoreSubstituteCharacter);
    }

    /// <summary>
    /// Derives every widget's Sensitive and Visible state from the repository flags and the current
    /// checkbox and combo values. It changes no setting, so it can be called again after any widget
    /// change.
    /// </summary>
    private void SetControlStates()
    {
        txtHost.Sensitive = !UseHostRepository;
        lblHost.Sensitive = txtHost.Sensitive;
        txtUserName.Sensitive = !UseCredentialRepository;
        lblUserName.Sensitive = txtUserName.Sensitive;
        // The password is editable only when no credential repository is used, "always ask" is
        // off, and the data source does not disable shared passwords; the label and both password
        // buttons follow this state.
        txtPassword.Sensitive = !UseCredentialRepository && !chkAlwaysAskPassword.Active && 
            !ConnectionManager.DataSourceSettings.DisableSharedPassword;
        lblPassword.Sensitive = txtPassword.Sensitive;
        butRevealPassword.Sensitive = txtPassword.Sensitive;
        butPasswordGenerator.Sensitive = txtPassword.Sensitive;
        chkAlwaysAskPassword.Sensitive = !UseCredentialRepository;

        txtOverrideTerminalType.Sensitive = chkOverrideTerminalType.Active;
        butBrowseLogPath.Sensitive = chkEnableLogging.Active;
        cbLogMode.Sensitive = chkEnableLogging.Active;
        lblLogMode.Sensitive = cbLogMode.Sensitive;
        // The overwrite mode is offered only when logging is on and the log mode is
        // AllPrintableOutput.
        cbLogOverwriteMode.Sensitive = chkEnableLogging.Active && CurrentLogMode == TerminalLogMode.AllPrintableOutput;
        lblLogOverwriteMode.Sensitive = cbLogOverwriteMode.Sensitive;

        cbLogPathType.Sensitive = chkEnableLogging.Active;
        // Path widgets are visible only for FileBased and file-name widgets only for NameBased;
        // for any other path type both sets are hidden.
        butBrowseLogPath.Visible = CurrentLogPathType == TerminalLogPathType.FileBased;
        txtLogPath.Visible = CurrentLogPathType == TerminalLogPathType.FileBased;
        txtLogPath.Sensitive = chkEnableLogging.Active;
        lblLogPath.Visible = CurrentLogPathType == TerminalLogPathType.FileBased;
        lblLogPath.Sensitive = txtLogPath.Sensitive;
        txtLogFileName.Visible = CurrentLogPathType == TerminalLogPathType.NameBased;
        txtLogFileName.Sensitive = chkEnableLogging.Active;
        lblLogFilename.Visible = CurrentLogPathType == TerminalLogPathType.NameBased;
        lblLogFilename.Sensitive = txtLogFileName.Sensitive;

        // The proxy grid is hidden for None. The proxy username, password and reveal button are
        // disabled when the credential repository is used or the type is None.
        gridProxy.Visible = CurrentProxyType != TelnetTerminalProxyType.None;
        txtProxyUsername.Sensitive = !chkProxyUseCredentialRepository.Active && CurrentProxyType != TelnetTerminalProxyType.None;
        lblProxyUserName.Sensitive = txtProxyUsername.Sensitive;
        butRevealProxyPassword.Sensitive = txtProxyUsername.Sensitive;
        txtProxyPassword.Sensitive = !chkProxyUseCredentialRepository.Active && CurrentProxyType != TelnetTerminalProxyType.None;
        lblProxyPassword.Sensitive = txtProxyPassword.Sensitive;
        // The session combo and browse button follow the repository checkbox alone, without regard
        // to the proxy type.
        cbPortalCredentialSession.Sensitive = chkProxyUseCredentialRepository.Active;
        butCredentialSession.Sensitive = chkProxyUseCredentialRepository.Active;

        // The ping string is editable only with a positive keepalive interval.
        txtPingCharacter.Sensitive = sbPingInterval.Value > 0;
        lblPingString.Sensitive = txtPingCharacter.Sensitive;
        // Column and row spinners and their labels appear only for the Custom terminal size.
        var showScalableFontSize = CurrentTerminalSize == TerminalSize.Custom;
        lblColumns.Visible = showScalableFontSize;
        sbColumns.Visible = showScalableFontSize;
        lblRows.Visible = showScalableFontSize;
        sbRows.Visible = showScalableFontSize;
    }

    /// <summary>
    /// Collects the five command entries, trimmed, skipping blank ones, so gaps close up: if only
    /// entries 1 and 3 are filled, the list has two items in that order.
    /// </summary>
    private List<string> GetAfterConnectCommands()
    {
        List<string> list = [];
        if (!(string.IsNullOrEmpty(txtCommand1.Text.Trim())))
            list.Add(txtCommand1.Text.Trim());
        if (!(string.IsNullOrEmpty(txtCommand2.Text.Trim())))
            list.Add(txtCommand2.Text.Trim());
        if (!(string.IsNullOrEmpty(txtCommand3.Text.Trim())))
            list.Add(txtCommand3.Text.Trim());
        if (!(string.IsNullOrEmpty(txtCommand4.Text.Trim())))
            list.Add(txtCommand4.Text.Trim());
        if (!(string.IsNullOrEmpty(txtCommand5.Text.Trim())))
            list.Add(txtCommand5.Text.Trim());

        return list;
    }

    /// <summary>
    /// Splits the multi-line box into commands. A box holding only whitespace yields an empty list.
    /// Each line's text runs from its start to the start of the next line, with CR and LF removed.
    /// Empty lines are skipped, but the lines are not trimmed, so a line of spaces is kept.
    /// </summary>
    private List<string> GetAfterConnectMoreCommands()
    {
        List<string> list = [];
        if (!(string.IsNullOrEmpty(this.txtMoreCommands.Buffer.Text.Trim())))
        {
            for (int currentLine = 0; currentLine < (int)this.txtMoreCommands.Buffer.LineCount; currentLine++)
            {
                TextIter startOfCurrentLineIter = this.txtMoreCommands.Buffer.GetIterAtLine(currentLine);
                TextIter startOfNextLineIter = this.txtMoreCommands.Buffer.GetIterAtLine(currentLine + 1);
                string text = this.txtMoreCommands.Buffer.GetText(startOfCurrentLineIter, startOfNextLineIter, false).Replace("\r", string.Empty).Replace("\n", string.Empty);

                if (!(string.IsNullOrEmpty(text)))
                    list.Add(text);
            }
        }

        return list;
    }
    
    /// <summary>
    /// Refills the credential session combo with the Changed handler detached, so filling it does
    /// not run SetControlStates; the finally block reattaches the handler even if loading throws.
    /// </summary>
    private void LoadCredentialSessions(Connection[] connections = null, bool addPromptOnConnection = true)
    {
        try
        {
            this.cbPortalCredentialSession.Changed -= SetControlStates;
            UIHelper.LoadCredentialSessions(this.Engine, this.cbPortalCredentialSession, connections, addPromptOnConnection, false);
        }
        finally
        {
            this.cbPortalCredentialSession.Changed += SetControlStates;
        }
    }

    /// <summary>
    /// Adapts SetControlStates to the event-handler signature used by the widget signals.
    /// </summary>
    private void SetControlStates(object sender, EventArgs args)
    {
        SetControlStates();
    }

    /// <summary>
    /// A null or blank selection leaves the log path unchanged; widget states are refreshed after
    /// the panel call returns.
    /// </summary>
    private void OnBrowseLogPath(object sender, EventArgs args)
    {
        UIManager.ShowSavePanel(FilterConsts.LOG_FILTER, null, fileSelected =>
        {
            if (string.IsNullOrWhiteSpace(fileSelected))
                return;

            this.txtLogPath.Text = fileSelected;
        });

        SetControlStates();
    }

    /// <summary>
    /// A null result leaves the current selection untouched; otherwise the setter selects the
    /// returned session, or warns when it is not in the combo's list.
    /// </summary>
    private void OnCredentialSession(object sender, EventArgs args)
    {
        Connection credentialsSession = ActionManager.BrowseCredentials(this.Engine, null, this.Engine.DataSource.IsSealedLinkedCredentialsSupported);
        if (credentialsSession != null)
        {
            this.ProxyCredentialConnectionID = credentialsSession.ID.ToString();
        }
    }

    private void OnHelpTypingMacro(object sender, EventArgs args)
    {
        ActionManager.BrowseHelpTypingMacro();
    }

    /// <summary>
    /// The generator receives the current port; -1 keeps it. The label shows the translated default
    /// text for 23 (80 for the proxy) and the number otherwise.
    /// </summary>
    private void OnPortGenerator(object sender, EventArgs args)
    {
        if (sender == butPortGenerator)
        {
            int generatedPort = UIService.GeneratePort(Engine, [port]);
            port = generatedPort == -1 ? port : generatedPort;
            butPort.Label = port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture) : port.ToString();
        }
        if (sender == butProxyPortGenerator)
        {
            int generatedPort = UIService.GeneratePort(Engine, [portProxy]);
            portProxy = generatedPort == -1 ? portProxy : generatedPort;
            butProxyPort.Label = portProxy == DEFAULT_PROXY_PORT ? LocalizationManager.Source.GetTranslationWithNull(butProxyPort.Name, LocalizationManager.UICulture) : portProxy.ToString();
        }
    }

    /// <summary>
    /// Apply takes the dialog's chosen port, Accept resets to the default port and label, and any
    /// other response leaves the port as it was; the dialog is disposed after each response.
    /// </summary>
    private void OnSelectPort(object sender, EventArgs args)
    {
        if (sender == butPort)
        {
            string defaultPortTranslation = LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture);
            var portSelectionWindow = new PortSelectionWindow(DEFAULT_PORT, port);

            int moveTo = portSelectionWindow.Run();

            if (moveTo == (int)ResponseType.Apply)
            {
                port = portSelectionWindow.Port;
                butPort.Label = port == DEFAULT_PORT ? defaultPortTranslation : port.ToString();
            }
            else if(moveTo == (int)ResponseType.Accept)
            {
                port = portSelectionWindow.DefaultPort;
                butPort.Label = defaultPortTranslation;
            }
            portSelectionWindow.Dispose();
        }
        if (sender == butProxyPort)
        {
            string defaultProxyPortTranslation = LocalizationManager.Source.GetTranslationWithNull(butProxyPort.Name, LocalizationManager.UICulture);
            var proxyPortSelectionWindow = new PortSelectionWindow(DEFAULT_PROXY_PORT, portProxy);
            int moveTo = proxyPortSelectionWindow.Run();

            if (moveTo == (int)ResponseType.Apply)
            {
                portProxy = proxyPortSelectionWindow.Port;
                butProxyPort.Label = portProxy == DEFAULT_PROXY_PORT ? defaultProxyPortTranslation : portProxy.ToString();
            }
            else if (moveTo == (int)ResponseType.Accept)
            {
                portProxy = proxyPortSelectionWindow.DefaultPort;
                butProxyPort.Label = defaultProxyPortTranslation;
            }
            proxyPortSelectionWindow.Dispose();
        }
    }

    /// <summary>
    /// The generator uses the connection's password complexity settings. Its result replaces the
    /// password only when the sender is the password generator button and the result is non-empty.
    /// </summary>
    private void OnShowPasswordGenerator(object sender, EventArgs args)
    {
        string password = UIManager.ShowPasswordGenerator(this.Engine, true, PasswordComplexityManager.GetPasswordComplexity(this.Engine, Connection.Security.PasswordComplexityId));

        if (sender == butPasswordGenerator)
        {
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }
    }
    
    /// <summary>
    /// Sends the host text under the "Host" name to other views, the counterpart of the option
    /// names handled in OptionChanged.
    /// </summary>
    private void OnHostChanged(object sender, EventArgs args)
    {
        OptionChangeManager.SignalChanges(this, "Host", txtHost.Text);
    }
}
