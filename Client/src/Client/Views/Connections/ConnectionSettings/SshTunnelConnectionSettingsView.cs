/*
 * Lets the user edit an SSH tunnel connection through GTK widgets for port forwarding,
 * authentication, private key, proxy, gateway chain, logging and advanced terminal options, and
 * writes them back into a Connection. The constructor creates the port selectors and password
 * entries that carry no builder attribute and then calls LoadSettings. Combo stores hold a display
 * text in column 0 and a typed value in column 1, which SaveInConnection and the handlers read
 * back and cast. The private key handlers keep the privateKeyData and privateKeyFileName fields in
 * step with the key text view, and SaveInConnection saves those fields after CanSave has checked
 * the view's buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.Select;
using Client.Wrappers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Localizations;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Task = System.Threading.Tasks.Task;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Views.Connections.ConnectionSettings;

[EditorForTypeDescriptor(typeof(NativeSshTunnelConnectionTypeDescriptor))]
public partial class SshTunnelConnectionSettingsView : BaseConnectionSettingsView
{
    /// <summary>
    /// Column indexes shared by the two-column combo stores in this view: the shown text sits in
    /// column 0, and the enum value or Connection that the save code casts back sits in column 1.
    /// </summary>
    private const int COMBOBOX_NAME  = 0;
    private const int COMBOBOX_VALUE = 1;

    /// <summary>
    /// Column indexes of storeSSHGateway: host and port are kept for display, and the SSHGateway
    /// object itself sits in column 2, where SshGatewaysList and OnEditSSHGateway read it back.
    /// </summary>
    private const int SSH_GATEWAY_HOST  = 0;
    private const int SSH_GATEWAY_PORT  = 1;
    private const int SSH_GATEWAY_VALUE = 2;

    /// <summary>
    /// Fields marked Builder.ObjectAttribute are filled by the GTK builder from objects with
    /// matching names, so their null initialisers are only placeholders for the readonly fields.
    /// </summary>
    [Builder.ObjectAttribute]
    private readonly Entry txtHost = null;
    [Builder.ObjectAttribute]
    private readonly Box boxPort = null;
    /// <summary>
    /// Has no builder attribute because the constructor creates it with default port 22 and puts it
    /// into boxPort, so it must not be used before that point.
    /// </summary>
    private readonly PortSelectorButton butPort = null;
    [Builder.ObjectAttribute]
    private readonly Entry txtUsername = null;
    /// <summary>
    /// Built in the constructor by wrapping the raw builder entry together with its visibility
    /// toggle button.
    /// </summary>
    private readonly PasswordEntry txtPassword = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkAlwaysAskPassword = null;
    [Builder.ObjectAttribute]
    private readonly Entry txtPasswordPromptString = null;
    [Builder.ObjectAttribute]
    private readonly Entry txtOTPPromptString = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkUseSmartcard = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbCertificateMethod = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeCertificateMethod = null;
    /// <summary>
    /// Saved to SmartcardPin only while chkUseSmartcard is active; otherwise an empty PIN is
    /// stored.
    /// </summary>
    private readonly PasswordEntry txtPIN = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbMode = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkUseDynamicPort = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeMode = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbSourceAddress = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeSourceAddress = null;
    /// <summary>
    /// This label and cbForceLocalhost are shown or hidden together by the IsVpn setter.
    /// </summary>
    [Builder.ObjectAttribute]
    private readonly Label lblForceLocalhost = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbForceLocalhost = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeForceLocalhost = null;
    [Builder.ObjectAttribute]
    private readonly Box boxSourcePort = null;
    private readonly PortSelectorButton butSourcePort = null;
    [Builder.ObjectAttribute]
    private readonly Entry txtDestinationHost = null;
    [Builder.ObjectAttribute]
    private readonly Box boxDestinationPort = null;
    private readonly PortSelectorButton butDestinationPort = null;
    [Builder.ObjectAttribute]
    private readonly SizeGroup sgPassword = null;
    [Builder.ObjectAttribute]
    private readonly SizeGroup sgSmartcard = null;
    [Builder.ObjectAttribute]
    private readonly SizeGroup sgOutgoingTunnelDestination = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbPrivateKeyType = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storePrivateKeyType = null;
    [Builder.ObjectAttribute]
    private readonly Button butEditPersonalPrivateKey = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbPrivateKeyConnectionID = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storePrivateKeyConnectionID = null;
    [Builder.ObjectAttribute]
    private readonly Button butBrowsePrivateKeyRepository = null;
    [Builder.ObjectAttribute]
    private readonly Label lblPrivateKeyName = null;
    [Builder.ObjectAttribute]
    private readonly Entry txtPrivateKeyName = null;
    /// <summary>
    /// Its text is stored only for the File and Data key types, and only when
    /// chkAlwaysPromptForPassphrase is off.
    /// </summary>
    private readonly PasswordEntry txtPrivateKeyPassPhrase = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkAlwaysPromptForPassphrase = null;
    [Builder.ObjectAttribute]
    private readonly Entry txtPrivateKeyFilename = null;
    [Builder.ObjectAttribute]
    private readonly Button butPrivateKey = null;
    [Builder.ObjectAttribute]
    private readonly Box boxPrivateKeyData = null;
    /// <summary>
    /// CanSave checks this buffer for the Data key type, but SaveInConnection stores the
    /// privateKeyData field instead of the buffer.
    /// </summary>
    [Builder.ObjectAttribute]
    private readonly TextView txtPrivateKeyData = null;
    [Builder.ObjectAttribute]
    private readonly SizeGroup sgVault = null;
    [Builder.ObjectAttribute]
    private readonly SizeGroup sgPrivateKeyPassphrase = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbProxyMode = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeProxyMode = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbLinkedProxy = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeLinkedProxy = null;
    [Builder.ObjectAttribute]
    private readonly Box boxProxyCustom = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbProxyType = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeProxyType = null;
    [Builder.ObjectAttribute]
    private readonly Entry txtProxyHost = null;
    [Builder.ObjectAttribute]
    private readonly Box boxProxyPort = null;
    private readonly PortSelectorButton butProxyPort = null;
    [Builder.ObjectAttribute]
    private readonly Entry txtProxyUsername = null;
    /// <summary>
    /// Stored only when the proxy mode is Custom; the None and Link modes save an empty proxy
    /// password.
    /// </summary>
    private readonly PasswordEntry txtProxyPassword = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkAlwaysAskPassword2 = null;
    [Builder.ObjectAttribute]
    private readonly Entry txtProxyExcludedHosts = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkConsiderProxyingLocalHostConnections = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbProxyDnsLookup = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeProxyDnsLookup = null;
    [Builder.ObjectAttribute]
    private readonly Entry txtProxyTelnetCommand = null;
    [Builder.ObjectAttribute]
    private readonly SizeGroup sgLinkedProxy = null;
    [Builder.ObjectAttribute]
    private readonly SizeGroup sgCustomProxyPassword = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkUseSSHGateway = null;
    [Builder.ObjectAttribute]
    private readonly Frame frmSSHGatewayList = null;
    [Builder.ObjectAttribute]
    private readonly Button butEditSSHGateway = null;
    [Builder.ObjectAttribute]
    private readonly Button butDeleteSSHGateway = null;
    [Builder.ObjectAttribute]
    private readonly Button butMoveUpSSHGateway = null;
    [Builder.ObjectAttribute]
    private readonly Button butMoveDownSSHGateway = null;
    /// <summary>
    /// Gateways are saved in the same order as the rows of storeSSHGateway, and the move up and
    /// down handlers change that order.
    /// </summary>
    [Builder.ObjectAttribute]
    private readonly TreeView tvSSHGateway = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeSSHGateway = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkEnableLogging = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbLogPathType = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeLogPathType = null;
    [Builder.ObjectAttribute]
    private readonly Entry txtLogPath = null;
    [Builder.ObjectAttribute]
    private readonly Entry txtLogFilename = null;
    [Builder.ObjectAttribute]
    private readonly SpinButton sbVerbose = null;
    [Builder.ObjectAttribute]
    private readonly SizeGroup sgLogPath = null;
    [Builder.ObjectAttribute]
    private readonly SizeGroup sgLogFilename = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbInternetProtocol = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeInternetProtocol = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbInteractiveAuthenticationInTerminal = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeInteractiveAuthenticationInTerminal = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbDisconnectAction = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeDisconnectAction = null;
    [Builder.ObjectAttribute]
    private readonly SpinButton sbReconnectDelay = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbDisplayErrorMessages = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeDisplayErrorMessages = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbAlwaysAcceptFingerPrint = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeAlwaysAcceptFingerPrint = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbAlgorithmSupportMode = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeAlgorithmSupportMode = null;
    [Builder.ObjectAttribute]
    private readonly Button butAlgorithmSupportSettings = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbMinimumDiffieHellmanKeySizeMode = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeMinimumDiffieHellmanKeySizeMode = null;
    [Builder.ObjectAttribute]
    private readonly Box boxMinimumDiffieHellmanKeySize = null;
    [Builder.ObjectAttribute]
    private readonly SpinButton sbMinimumDiffieHellmanKeySize = null;
    [Builder.ObjectAttribute]
    private readonly ComboBox cbIgnoreSubstituteCharacter = null;
    [Builder.ObjectAttribute]
    private readonly ListStore storeIgnoreSubstituteCharacter = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkShowLogs = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkHideWhenConnectionSuccessful = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkEnableTCPKeepalives = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkEnableGssApiAuthentication = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkEnableGssApiCredentialDelegation = null;
    [Builder.ObjectAttribute]
    private readonly Box boxKeepaliveInterval = null;
    [Builder.ObjectAttribute]
    private readonly SpinButton sbKeepaliveInterval = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkUseSshAuthenticationAgent = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkAllowSshAuthenticationAgentForwarding = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkNoShell = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkSkipEnvironmentVariableSetup = null;
    [Builder.ObjectAttribute]
    private readonly CheckButton chkDisableNaglesAlgorithm = null;
    /// <summary>
    /// Shown by OnSetControlStatesAdvanced whenever the agent or agent forwarding checkbox is
    /// active; the constructor puts the info text into it.
    /// </summary>
    [Builder.ObjectAttribute]
    private readonly Box boxTheEntrysPrivateKeyWillBeIgnoredToAvoidConflictWithTheAgent = null;

    /// <summary>
    /// Backing field of IsVpn; SaveInConnection reads it through the property to decide whether
    /// UseDynamicPort can be true.
    /// </summary>
    private bool   isVpn;
    /// <summary>
    /// Key text saved for PrivateKeyType.Data. OnPrivateKey, OnPastePrivateKeyData and
    /// OnGenerateKeyPrivateKeyData set it from the text view, and OnClearPrivateKeyData empties it.
    /// </summary>
    private string privateKeyData     = string.Empty;
    /// <summary>
    /// Path of the file that privateKeyData was read from; pasting, generating or clearing a key
    /// resets it to empty because that data has no source file.
    /// </summary>
    private string privateKeyFileName = string.Empty;

    /// <summary>
    /// Setting this also shows or hides the dynamic port checkbox and the force-localhost label and
    /// combo, so both rows appear only for VPN use.
    /// </summary>
    public bool IsVpn
    {
        get => this.isVpn;
        set
        {
            this.isVpn                             = value;
            this.chkUseDynamicPort.Visible         = value;
            // Chained assignment: the label and the combo receive the same visibility.
            this.lblForceLocalhost.Visible = this.cbForceLocalhost.Visible = value;
        }
    }

    /// <summary>
    /// Gives the ID that SaveInConnection stores for the chosen key source: empty for MyDefault,
    /// File and Data, which need no linked entry; the selected connection's ID for Repository and
    /// PrivateVault; and null for any other type or when no type is selected.
    /// </summary>
    private string PrivateKeyConnectionID
    {
        get
        {
            if (!this.cbPrivateKeyType.GetActiveIter(out TreeIter privateKeyTypeIter))
                return null;

            switch ((PrivateKeyType)this.storePrivateKeyType.GetValue(privateKeyTypeIter, COMBOBOX_VALUE))
            {
                case PrivateKeyType.MyDefault:
                case PrivateKeyType.File:
                case PrivateKeyType.Data:
                    return string.Empty;
                case PrivateKeyType.Repository:
                case PrivateKeyType.PrivateVault:
                    // Null when no key entry is selected or the selected row's value is not a
                    // Connection, so a Repository or PrivateVault save can store a null ID.
                    if (!this.cbPrivateKeyConnectionID.GetActiveIter(out TreeIter privateKeyIter) ||
                        (this.storePrivateKeyConnectionID.GetValue(privateKeyIter, COMBOBOX_VALUE) is not Connection connection))
                        return null;

                    return connection.ID.ToString();
                default:
                    return null;
            }
        }
        set
        {
            // A null or empty value leaves the current selection alone.
            if (string.IsNullOrEmpty(value))
                return;

            // The selection is cleared first so that an ID that is not found leaves the combo
            // empty instead of showing the earlier entry.
            this.cbPrivateKeyConnectionID.Active = -1;

            bool found = false;

            // Returning true stops the GTK Foreach walk, so the first row whose ID matches is
            // selected and later duplicates are skipped.
            this.storePrivateKeyConnectionID.Foreach((model, path, iter) =>
            {
                var connection = model.GetValue(iter, COMBOBOX_VALUE) as Connection;

                if (connection == null)
                    return false;

                // Both sides are upper-cased, so the match ignores case: a lowercase GUID string
                // still matches the connection's ID.ToString().
                if (connection.ID.ToString().ToUpper() != value.ToUpper())
                    return false;

                this.cbPrivateKeyConnectionID.SetActiveIter(iter);
                found = true;
                return true;

            });

            if (found) return;

            // When no row matched, the combo stays empty, so the getter then returns null, and the
            // user sees a validation message.
            UIManager.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToFindThePrivateKeyThisSettingWillBeLost);
        }
    }

    /// <summary>
    /// Builds a new list on each read in store order, skipping rows whose column 2 is not an
    /// SSHGateway; the lambda returns false so the walk goes on through every row.
    /// </summary>
    private List<SSHGateway> SshGatewaysList
    {
        get
        {
            var list = new List<SSHGateway>();

            this.storeSSHGateway.Foreach((model, path, iter) =>
            {
                var gateway = model.GetValue(iter, SSH_GATEWAY_VALUE) as SSHGateway;

                if (gateway == null) return false;

                list.Add(gateway);
                return false;
            });

            return list;
        }
    }

    /// <summary>
    /// Creates the widgets that the builder does not bind and only then calls LoadSettings, so
    /// every field is set before loading begins. The default ports are 22 for the host, 3390 for
    /// the source, 3389 for the destination and 0 for the proxy.
    /// </summary>
    public SshTunnelConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionSettings/SshTunnelConnectionSettingsView.cs")
    {
        this.butPort = new PortSelectorButton(22);
        this.boxPort.Add(this.butPort);

        this.butSourcePort = new PortSelectorButton(3390);
        this.boxSourcePort.Add(this.butSourcePort);

        this.butDestinationPort = new PortSelectorButton(3389);
        this.boxDestinationPort.Add(this.butDestinationPort);

        this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPasswordVisibility")));
        // The strength meter is bound to txtPassword and not kept in a field; only its constructor
        // call ties the two together.
        new PasswordStrengthEntry(this.Builder.GetRawOwnedObject("txtPasswordStrength"), this.txtPassword);

        this.txtPIN = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPIN"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPINVisibility")));

        this.txtPrivateKeyPassPhrase = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPrivateKeyPassPhrase"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPrivateKeyPassPhraseVisibility")));

        this.txtProxyPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtProxyPassword"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butProxyPasswordVisibility")));

        // Default 0, which is also the proxy port that SaveInConnection stores for the None and
        // Link proxy modes.
        this.butProxyPort = new PortSelectorButton(0);
        this.boxProxyPort.Add(this.butProxyPort);

        this.boxTheEntrysPrivateKeyWillBeIgnoredToAvoidConflictWithTheAgent.Add(new InfoTextView() {Text = UIResources.lblTheEntrysPrivateKeyWillBeIgnoredToAvoidConflictWithTheAgent});

        this.LoadSettings();
    }

    /// <summary>
    /// Runs CanSave, then copies each group of widgets into connectionToSave and returns true. A
    /// required combo with no active row makes it return false, possibly after earlier fields were
    /// already written. Optional combos with no active row skip their assignment and leave the
    /// stored value as it was.
    /// </summary>
    public override bool SaveInConnection(Connection connectionToSave)
    {
        if (!this.CanSave()) return false;

        // (Another version rewrote a misspelt SSH tunnel type here; this version has the one type,
        // SSHTunnel, and nothing to upgrade.)

        string       connectionToHost = this.txtDestinationHost.Text;
        int          connectionToPort = this.butDestinationPort.Port;

        if (!this.cbMode.GetActiveIter(out TreeIter portForwardModelIter)) return false;

        PortForwardMode portForwardMode = (PortForwardMode)this.storeMode.GetValue(portForwardModelIter, COMBOBOX_VALUE);

        // Dynamic forwarding has no fixed destination, so the host is saved empty and the port
        // falls back to the destination selector's default, 3389 as set in the constructor.
        if (portForwardMode == PortForwardMode.Dynamic)
        {
            connectionToHost = string.Empty;
            connectionToPort = this.butDestinationPort.DefaultPort;
        }

        // Each save replaces PortForwards with an array of exactly one rule built from the source
        // address combo's entry text, the source port, the destination and the mode.
        connectionToSave.Terminal.PortForwards = new[]
        {
            new Daldevel.RemoteDesktopManager.Business.PortForward(this.cbSourceAddress.Entry.Text, this.butSourcePort.Port, connectionToHost, connectionToPort, portForwardMode, string.Empty)
        };

        connectionToSave.Terminal.Host = this.txtHost.Text;

        connectionToSave.Terminal.HostPort = this.butPort.Port;

        // A username is saved only while its entry is sensitive; an insensitive entry saves an
        // empty string, and the password follows the same rule.
        connectionToSave.Terminal.Username = this.txtUsername.Sensitive ? this.txtUsername.Text : string.Empty;

        connectionToSave.Terminal.Password = this.txtPassword.Sensitive ? this.txtPassword.Password : string.Empty;

        // Needs both the active state and sensitivity, so a checked box that is disabled saves
        // false.
        connectionToSave.Terminal.AlwaysAskForPassword = this.chkAlwaysAskPassword.Active && this.chkAlwaysAskPassword.Sensitive;

        connectionToSave.Terminal.ExpectedPasswordPrompt = this.txtPasswordPromptString.Text;

        connectionToSave.Terminal.ExpectedOTPPrompt = this.txtOTPPromptString.Text;

        connectionToSave.Terminal.UseSmartcard = this.chkUseSmartcard.Active;
        // The certificate method combo must have an active row even when smartcard use is off;
        // without one the save stops here.
        if (!this.cbCertificateMethod.GetActiveIter(out TreeIter smartcardSelectionIter)) return false;

        // With the smartcard off, SmartCardCertificateMethod.Default is stored whatever the combo
        // shows.
        connectionToSave.Terminal.SmartcardCertificateMethod = this.chkUseSmartcard.Active ? (SmartCardCertificateMethod)this.storeCertificateMethod.GetValue(smartcardSelectionIter, COMBOBOX_VALUE) :  SmartCardCertificateMethod.Default;

        connectionToSave.Terminal.SmartcardPin = this.chkUseSmartcard.Active ? this.txtPIN.Password : string.Empty;

        connectionToSave.VPN.UseDynamicPort = this.IsVpn && this.chkUseDynamicPort.Active;

        // The force-localhost combo is required whether or not IsVpn is set, and its value is
        // saved in both cases.
        if (!this.cbForceLocalhost.GetActiveIter(out TreeIter forceLocalhostSelectionIter)) return false;

        connectionToSave.VPN.ForceLocalhostWithDynamicPort = (DefaultBoolean)this.storeForceLocalhost.GetValue(forceLocalhostSelectionIter, COMBOBOX_VALUE);

        if (!this.cbPrivateKeyType.GetActiveIter(out TreeIter privateKeyIter)) return false;

        connectionToSave.Terminal.PrivateKeyType = (PrivateKeyType)this.storePrivateKeyType.GetValue(privateKeyIter, COMBOBOX_VALUE);
        // Prompting for a passphrase applies only to File and Data keys; for example, a checked
        // box with a Repository key saves false.
        connectionToSave.Terminal.PrivateKeyPromptForPassPhrase = this.chkAlwaysPromptForPassphrase.Active && (connectionToSave.Terminal.PrivateKeyType == PrivateKeyType.File || connectionToSave.Terminal.PrivateKeyType == PrivateKeyType.Data);
        // Reset first so that every key type except File and Data ends with an empty passphrase.
        connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;

        // Each case re-assigns the same type and clears the fields that belong to the other key
        // sources, so only the chosen source's data stays in the connection. An enum value not
        // listed here leaves those fields unchanged.
        switch (connectionToSave.Terminal.PrivateKeyType)
        {
            case PrivateKeyType.MyDefault:
                connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.MyDefault;
                connectionToSave.PrivateKeyConnectionID  = string.Empty;
                connectionToSave.PrivateKeySearchString  = string.Empty;
                connectionToSave.Terminal.PrivateKeyFileName = string.Empty;
                connectionToSave.Terminal.PrivateKeyData     = string.Empty;
                connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
                break;
            case PrivateKeyType.File:
                connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.File;
                connectionToSave.PrivateKeyConnectionID  = string.Empty;
                connectionToSave.PrivateKeySearchString  = string.Empty;
                connectionToSave.Terminal.PrivateKeyFileName   = this.txtPrivateKeyFilename.Text;
                connectionToSave.Terminal.PrivateKeyData       = string.Empty;
                // When the user chose to be prompted every time, the typed passphrase is dropped
                // and an empty one is stored.
                connectionToSave.Terminal.PrivateKeyPassPhrase = this.chkAlwaysPromptForPassphrase.Active ? string.Empty : this.txtPrivateKeyPassPhrase.Password;
                break;
            case PrivateKeyType.Data:
                connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.Data;
                connectionToSave.PrivateKeyConnectionID  = string.Empty;
                connectionToSave.PrivateKeySearchString  = string.Empty;
                // Uses the privateKeyFileName and privateKeyData fields, not the text view's
                // buffer.
                connectionToSave.Terminal.PrivateKeyFileName   = this.privateKeyFileName;
                connectionToSave.Terminal.PrivateKeyData       = this.privateKeyData;
                connectionToSave.Terminal.PrivateKeyPassPhrase = this.chkAlwaysPromptForPassphrase.Active ? string.Empty : this.txtPrivateKeyPassPhrase.Password;
                break;
            case PrivateKeyType.Repository:
                connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.Repository;
                // Comes from the PrivateKeyConnectionID getter, so it is null when no key entry is
                // selected.
                connectionToSave.PrivateKeyConnectionID  = this.PrivateKeyConnectionID;
                connectionToSave.PrivateKeySearchString  = string.Empty;
                connectionToSave.Terminal.PrivateKeyFileName   = string.Empty;
                connectionToSave.Terminal.PrivateKeyData       = string.Empty;
                connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
                break;
            case PrivateKeyType.NoKey:
                connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.NoKey;
                connectionToSave.PrivateKeyConnectionID  = string.Empty;
                connectionToSave.PrivateKeySearchString  = string.Empty;
                connectionToSave.Terminal.PrivateKeyFileName   = string.Empty;
                connectionToSave.Terminal.PrivateKeyData       = string.Empty;
                connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
                break;
            case PrivateKeyType.PrivateVault:
                connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.PrivateVault;
                connectionToSave.PrivateKeyConnectionID  = this.PrivateKeyConnectionID;
                connectionToSave.PrivateKeySearchString  = string.Empty;
                connectionToSave.Terminal.PrivateKeyFileName   = string.Empty;
                connectionToSave.Terminal.PrivateKeyData       = string.Empty;
                connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
                break;
            case PrivateKeyType.IdentityFromSearch:
                connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.IdentityFromSearch;
                connectionToSave.PrivateKeyConnectionID  = string.Empty;
                // The text in txtPrivateKeyName becomes the search string used to find the
                // identity.
                connectionToSave.PrivateKeySearchString  = this.txtPrivateKeyName.Text;
                connectionToSave.Terminal.PrivateKeyFileName   = string.Empty;
                connectionToSave.Terminal.PrivateKeyData       = string.Empty;
                connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
                break;
        }

        if (!this.cbProxyMode.GetActiveIter(out TreeIter proxyModeIter)) return false;

        connectionToSave.Terminal.ProxyMode = (ProxyMode)this.storeProxyMode.GetValue(proxyModeIter, COMBOBOX_VALUE);

        // None and Link reset every custom proxy field to fixed defaults (Socks5, port 0,
        // Automatic DNS lookup, empty strings), while Custom clears LinkedProxyID, so only one
        // proxy source is stored.
        switch (connectionToSave.Terminal.ProxyMode)
        {
            case ProxyMode.None:
                connectionToSave.Terminal.LinkedProxyID = string.Empty;
                connectionToSave.Terminal.ProxyType = TelnetTerminalProxyType.Socks5;
                connectionToSave.Terminal.ProxyHost = string.Empty;
                connectionToSave.Terminal.ProxyHostPort = 0;
                connectionToSave.Terminal.ProxyUsername = string.Empty;
                connectionToSave.Terminal.ProxyPassword = string.Empty;
                connectionToSave.Terminal.ProxyPromptForPassword = false;
                connectionToSave.Terminal.ProxyLocalHostConnections = false;
                connectionToSave.Terminal.ProxyDnsLookupType = TelnetTerminalDnsLookupType.Automatic;
                connectionToSave.Terminal.ProxyTelnetCommand = string.Empty;
                connectionToSave.Terminal.ProxyExcludedHosts = string.Empty;
                break;
            case ProxyMode.Link:
                // With no active row the earlier LinkedProxyID is kept; a row whose value is not a
                // Connection stores an empty ID.
                if (this.cbLinkedProxy.GetActiveIter(out TreeIter linkedProxyIter))
                    connectionToSave.Terminal.LinkedProxyID = this.storeLinkedProxy.GetValue(linkedProxyIter, COMBOBOX_VALUE) is Connection PrivateKeyConnection ? PrivateKeyConnection.ID.ToString() : string.Empty;

                connectionToSave.Terminal.ProxyType = TelnetTerminalProxyType.Socks5;
                connectionToSave.Terminal.ProxyHost = string.Empty;
                connectionToSave.Terminal.ProxyHostPort = 0;
                connectionToSave.Terminal.ProxyUsername = string.Empty;
                connectionToSave.Terminal.ProxyPassword = string.Empty;
                connectionToSave.Terminal.ProxyPromptForPassword = false;
                connectionToSave.Terminal.ProxyLocalHostConnections = false;
                connectionToSave.Terminal.ProxyDnsLookupType = TelnetTerminalDnsLookupType.Automatic;
                connectionToSave.Terminal.ProxyTelnetCommand = string.Empty;
                connectionToSave.Terminal.ProxyExcludedHosts = string.Empty;
                break;
            case ProxyMode.Custom:
                // The proxy type and DNS lookup combos are optional: with no active row the
                // previous values stay.
                if (this.cbProxyType.GetActiveIter(out TreeIter proxyTypeIter))
                    connectionToSave.Terminal.ProxyType = (TelnetTerminalProxyType)this.storeProxyType.GetValue(proxyTypeIter, COMBOBOX_VALUE);

                connectionToSave.Terminal.ProxyHost = this.txtProxyHost.Text;
                connectionToSave.Terminal.ProxyHostPort = this.butProxyPort.Port;
                connectionToSave.Terminal.ProxyUsername = this.txtProxyUsername.Text;
                connectionToSave.Terminal.ProxyPassword = this.txtProxyPassword.Password;
                connectionToSave.Terminal.ProxyPromptForPassword = this.chkAlwaysAskPassword2.Active;
                connectionToSave.Terminal.ProxyLocalHostConnections = this.chkConsiderProxyingLocalHostConnections.Active;
                if (this.cbProxyDnsLookup.GetActiveIter(out TreeIter proxyLookupIter))
                    connectionToSave.Terminal.ProxyDnsLookupType = (TelnetTerminalDnsLookupType)this.storeProxyDnsLookup.GetValue(proxyLookupIter, COMBOBOX_VALUE);
                connectionToSave.Terminal.ProxyTelnetCommand = this.txtProxyTelnetCommand.Text;
                connectionToSave.Terminal.ProxyExcludedHosts = this.txtProxyExcludedHosts.Text;

                connectionToSave.Terminal.LinkedProxyID = string.Empty;

                break;
        }

        // Gateways are saved only when the checkbox is on and the list has rows; for example, a
        // checked box with zero rows saves UseSSHGateway false and an empty array.
        var sshGateways = this.SshGatewaysList;
        connectionToSave.Terminal.UseSSHGateway              = this.chkUseSSHGateway.Active && sshGateways.Count > 0;
        connectionToSave.Terminal.SSHGateways                = this.chkUseSSHGateway.Active && sshGateways.Count > 0 ? sshGateways.ToArray() : Array.Empty<SSHGateway>();
        // The single-gateway fields are reset on every save, so the SSHGateways array holds all of
        // the gateway data that is kept.
        connectionToSave.Terminal.SSHGatewayHost             = string.Empty;
        connectionToSave.Terminal.SSHGatewayPort             = 0;
        connectionToSave.Terminal.SSHGatewayUsername         = string.Empty;
        connectionToSave.Terminal.SSHGatewayPassword         = string.Empty;
        connectionToSave.Terminal.SSHGatewayCredentialSource = ToolCredentialSource.Inherited;
        connectionToSave.Terminal.SSHGatewayCredentialConnectionID = string.Empty;
        connectionToSave.Terminal.SSHGatewayCredentialDynamicValue = string.Empty;
        connectionToSave.Terminal.SSHGatewayCredentialDynamicDescription = string.Empty;
        connectionToSave.Terminal.SSHGatewayCredentialConnectionGroup = string.Empty;
        connectionToSave.Terminal.SSHGatewayPrivateKeyType       = PrivateKeyType.MyDefault;
        connectionToSave.Terminal.SSHGatewayPrivateKeyConnectionID = string.Empty;
        connectionToSave.Terminal.SSHGatewayPrivateKeyFileName   = string.Empty;
        connectionToSave.Terminal.SSHGatewayPrivateKeyData       = string.Empty;
        connectionToSave.Terminal.SSHGatewayPrivateKeyPassPhrase = string.Empty;
        connectionToSave.Terminal.SSHGatewayPrivateKeyPromptForPassPhrase = true;
        connectionToSave.Terminal.SSHGatewayPrivateVaultString   = string.Empty;
        connectionToSave.Terminal.SSHGatewayPublicKeyValue       = string.Empty;
        connectionToSave.Terminal.SSHGatewayPublicKeyComment     = string.Empty;
           
        // The log path type combo is required. LogPath is kept only for the File type and
        // LogFilename only for GeneratedName, and both also need logging to be enabled.
        if (!this.cbLogPathType.GetActiveIter(out TreeIter logTypeIter)) return false;

        connectionToSave.Terminal.LogPathType   = (TerminalLogPathType)this.storeLogPathType.GetValue(logTypeIter, COMBOBOX_VALUE);
        connectionToSave.Terminal.EnableLogging = this.chkEnableLogging.Active;
        connectionToSave.Terminal.LogPath       = this.chkEnableLogging.Active && connectionToSave.Terminal.LogPathType == TerminalLogPathType.File          ? this.txtLogPath.Text : string.Empty;
        connectionToSave.Terminal.LogFilename   = this.chkEnableLogging.Active && connectionToSave.Terminal.LogPathType == TerminalLogPathType.GeneratedName ? this.txtLogFilename.Text : string.Empty;
        connectionToSave.Terminal.VerboseLevel  = this.sbVerbose.ValueAsInt;

        if (this.cbAlwaysAcceptFingerPrint.GetActiveIter(out TreeIter alwaysAcceptFingerPrintIter))
            connectionToSave.Terminal.AlwaysAcceptFingerprintDefaultBoolean = (DefaultBoolean)this.storeAlwaysAcceptFingerPrint.GetValue(alwaysAcceptFingerPrintIter, COMBOBOX_VALUE);

        if (this.cbInternetProtocol.GetActiveIter(out TreeIter internetProtocolIter))
            connectionToSave.Terminal.InternetProtocol = (InternetProtocol)this.storeInternetProtocol.GetValue(internetProtocolIter, COMBOBOX_VALUE);

        if (this.cbInteractiveAuthenticationInTerminal.GetActiveIter(out TreeIter interactiveAuthenticationInTerminalIter))
            connectionToSave.Terminal.InteractiveAuthOnTerminal = (DefaultBoolean)this.storeInteractiveAuthenticationInTerminal.GetValue(interactiveAuthenticationInTerminalIter, COMBOBOX_VALUE);

        connectionToSave.Terminal.ShowLogs = this.chkShowLogs.Active;
        
        if (!this.cbAlgorithmSupportMode.GetActiveIter(out TreeIter algorithmSupportModeIter)) return false;
        
        connectionToSave.Terminal.AlgorithmSupportMode = (TerminalAlgorithmSupportMode)this.storeAlgorithmSupportMode.GetValue(algorithmSupportModeIter, COMBOBOX_VALUE);

        // Any mode other than Custom clears the four algorithm lists. With Custom they are left as
        // they are; OnAlgorithmSupportSettings writes them straight onto this.Connection.
        if (connectionToSave.Terminal.AlgorithmSupportMode != TerminalAlgorithmSupportMode.Custom)
        {
            connectionToSave.Terminal.SshAlgorithmCipherList  = string.Empty;
            connectionToSave.Terminal.SshAlgorithmHostKeyList = string.Empty;
            connectionToSave.Terminal.SshAlgorithmKexList     = string.Empty;
            connectionToSave.Terminal.SshAlgorithmMacList     = string.Empty;
        }

        if (!this.cbMinimumDiffieHellmanKeySizeMode.GetActiveIter(out TreeIter minimumDiffieHellmanKeySizeModeIter)) return false;

        TerminalMinimumDiffieHellmanKeySizeMode minimumDiffieHellmanKeySizeMode = (TerminalMinimumDiffieHellmanKeySizeMode)this.storeMinimumDiffieHellmanKeySizeMode.GetValue(minimumDiffieHellmanKeySizeModeIter, COMBOBOX_VALUE);

        connectionToSave.Terminal.MinimumDiffieHellmanKeySizeMode = minimumDiffieHellmanKeySizeMode;
        // The spin button counts only in Custom mode; any other mode stores 1024.
        connectionToSave.Terminal.MinimumDiffieHellmanKeySizeValue = minimumDiffieHellmanKeySizeMode == TerminalMinimumDiffieHellmanKeySizeMode.Custom ? this.sbMinimumDiffieHellmanKeySize.ValueAsInt : 1024;

        if (this.cbIgnoreSubstituteCharacter.GetActiveIter(out TreeIter ignoreSubstituteCharacterIter))
            connectionToSave.Terminal.IgnoreSubstituteCharacter = (DefaultBoolean)this.storeIgnoreSubstituteCharacter.GetValue(ignoreSubstituteCharacterIter, COMBOBOX_VALUE);

        // These values are fixed for this connection type: CloseOnDisconnect is always true and,
        // below, SilentMode is always false.
        connectionToSave.Terminal.CloseOnDisconnect = true;

        if (this.cbDisconnectAction.GetActiveIter(out TreeIter disconnectActionIter))
            connectionToSave.Terminal.DisconnectAction          = (TerminalDisconnectAction)this.storeDisconnectAction.GetValue(disconnectActionIter, COMBOBOX_VALUE);

        connectionToSave.Terminal.ReconnectDelay       = this.sbReconnectDelay.ValueAsInt;
        connectionToSave.Terminal.EnableTCPKeepalives  = this.chkEnableTCPKeepalives.Active;
        connectionToSave.Terminal.TCPKeepaliveInterval = this.sbKeepaliveInterval.ValueAsInt;

        connectionToSave.Terminal.HideOnConnect = this.chkHideWhenConnectionSuccessful.Active;

        connectionToSave.Terminal.TryAgent             = this.chkUseSshAuthenticationAgent.Active;
        connectionToSave.Terminal.AllowAgentForwarding = this.chkAllowSshAuthenticationAgentForwarding.Active;

        connectionToSave.Terminal.NoShell = this.chkNoShell.Active;
        connectionToSave.Terminal.SkipEnvironmentVariableSetup = this.chkSkipEnvironmentVariableSetup.Active;

        connectionToSave.Terminal.GssApiAuthentication      = this.chkEnableGssApiAuthentication.Active;
        connectionToSave.Terminal.GssApiCredentialDelegation = this.chkEnableGssApiCredentialDelegation.Active;

        connectionToSave.Terminal.TCPDisableNagle = this.chkDisableNaglesAlgorithm.Active;

        connectionToSave.Terminal.SilentMode = false;

        if (this.cbDisplayErrorMessages.GetActiveIter(out TreeIter displayErrorMessagesIter))
            connectionToSave.Terminal.ErrorDisplayMode = (DefaultBoolean)this.storeDisplayErrorMessages.GetValue(displayErrorMessagesIter, COMBOBOX_VALUE);

        return true;
    }

    /// <summary>
    /// Checks run in a fixed order, and the first failure shows one message and returns false. The
    /// source address must be filled, the destination only while its entry is sensitive, and the
    /// host unless UseHostRepository is set. Then the key data or file is checked, and last the log
    /// settings when logging is on.
    /// </summary>
    private bool CanSave()
    {
        if (string.IsNullOrEmpty(this.cbSourceAddress.Entry.Text))
        {
            UIManager.ShowValidationMessage(MsgResources.TheSourceCannotBeEmpty);
            return false;
        }

        if (string.IsNullOrEmpty(this.txtDestinationHost.Text) && this.txtDestinationHost.Sensitive)
        {
            UIManager.ShowValidationMessage(MsgResources.TheDestinationCannotBeEmpty);
            return false;
        }

        if (string.IsNullOrEmpty(this.txtHost.Text) && !this.UseHostRepository)
        {
            UIManager.ShowValidationMessage(MsgResources.TheHostIsRequired);
            return false;
        }

        // A missing key type selection returns false without showing any message.
        if (!this.cbPrivateKeyType.GetActiveIter(out TreeIter privateKeyIter)) return false;

        PrivateKeyType privateKeySelection = (PrivateKeyType)this.storePrivateKeyType.GetValue(privateKeyIter, COMBOBOX_VALUE);

        // Before showing a key error the notebook switches to page index 1; the log errors below
        // switch to page index 5.
        if (privateKeySelection == PrivateKeyType.Data && string.IsNullOrEmpty(this.txtPrivateKeyData.Buffer.Text))
        {
            this.notebook.Page = 1;
            UIManager.ShowValidationMessage(MsgResources.PrivateKeyDataIsRequired);
            return false;
        }

        if (privateKeySelection == PrivateKeyType.File && string.IsNullOrEmpty(this.txtPrivateKeyFilename.Text))
        {
            this.notebook.Page = 1;
            UIManager.ShowValidationMessage(MsgResources.PrivateKeyFilenameIsRequired);
            return false;
        }

        // Variables in the path are expanded before the existence check, but SaveInConnection
        // stores the text exactly as typed.
        if (privateKeySelection == PrivateKeyType.File && !File.Exists(VariableManager.ExpandVariables(this.txtPrivateKeyFilename.Text)))
        {
            this.notebook.Page = 1;
            UIManager.ShowValidationMessage(MsgResources.PrivateKeyFileDoesNotExist);
            return false;
        }

        if (this.chkEnableLogging.Active)
        {
            if (!this.cbLogPathType.GetActiveIter(out TreeIter logTypeIter)) return false;

            TerminalLogPathType logType = (TerminalLogPathType)this.storeLogPathType.GetValue(logTypeIter, COMBOBOX_VALUE);

            // Types other than File and GeneratedName need no path or name, so they pass.
            switch (logType)
            {
                case TerminalLogPathType.File when string.IsNullOrEmpty(this.txtLogPath.Text):
                    this.notebook.Page = 5;
                    UIManager.ShowValidationMessage(MsgResources.TheLogFilePathIsRequired);
                    return false;
                case TerminalLogPathType.GeneratedName when string.IsNullOrEmpty(this.txtLogFilename.Text):
                    this.notebook.Page = 5;
                    UIManager.ShowValidationMessage(MsgResources.TheLogFileNameIsRequired);
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// An empty result from the generator, such as after a cancel, leaves the field unchanged; the
    /// PIN, passphrase and proxy password handlers below follow the same pattern.
    /// </summary>
    private void OnPasswordGenerator(object sender, EventArgs args)
    {
        string password = UIManager.ShowPasswordGenerator();

        if (string.IsNullOrEmpty(password))
            return;

        this.txtPassword.Password = password;
    }

    private void OnPINGenerator(object sender, EventArgs args)
    {
        string password = UIManager.ShowPasswordGenerator();

        if (string.IsNullOrEmpty(password))
            return;

        this.txtPIN.Password = password;
    }

    private void OnPrivateKeyPassPhraseGenerator(object sender, EventArgs args)
    {
        string password = UIManager.ShowPasswordGenerator();

        if (string.IsNullOrEmpty(password))
            return;

        this.txtPrivateKeyPassPhrase.Password = password;
    }

    private void OnProxyPasswordGenerator(object sender, EventArgs args)
    {
        string password = UIManager.ShowPasswordGenerator();

        if (string.IsNullOrEmpty(password))
            return;

        this.txtProxyPassword.Password = password;
    }

    /// <summary>
    /// Passes the engine on to ActionManager; this view's fields are not changed.
    /// </summary>
    private void OnEditPersonalPrivateKey(object sender, EventArgs args)
    {
        ActionManager.EditMyPersonalPrivateKey(this.Engine);
    }

    /// <summary>
    /// The picker lists only the connections already loaded in storePrivateKeyConnectionID, and the
    /// chosen ID goes through the PrivateKeyConnectionID setter, which selects the matching combo
    /// row.
    /// </summary>
    private void OnBrowsePrivateKeyRepository(object sender, EventArgs args)
    {
        using var selectWindow = new SelectEntryWindow(ConnectionContent.SSH)
        {
            HeaderTitle = UIResources.lblPrivateKey
        };

        List<Connection> connections = new List<Connection>();
        this.storePrivateKeyConnectionID.Foreach((model, path, iter) =>
        {
            if (model.GetValue(iter, COMBOBOX_VALUE) is not Connection connection)
                return false;

            connections.Add(connection);
            return false;
        });
        selectWindow.LoadConnectionList(connections.ToArray());

        // A cancel or a missing selection leaves the current key entry as it is.
        if (selectWindow.Run() != (int)ResponseType.Ok || selectWindow.SelectedConnection == null) return;

        this.PrivateKeyConnectionID = selectWindow.SelectedConnection.ID.ToString();
    }

    /// <summary>
    /// The key type row is taken before the open panel appears, and the callback reads the type
    /// from that row. For File only the path is filled in; for any other type the file's text is
    /// loaded into the view and both backing fields. Then OnSetControlStatesPrivateKey runs.
    /// </summary>
    private void OnPrivateKey(object sender, EventArgs args)
    {
        if (!this.cbPrivateKeyType.GetActiveIter(out TreeIter iter)) return;

        UIManager.ShowOpenPanel(FilterConsts.PRIVATE_KEY_FILTER_PRI_PPK_ALL, false, (string[] filenames) =>
        {
            // Only the first selected file is used, and an empty or blank result does nothing.
            if (ArrayUtils.IsNullOrEmpty(filenames) || string.IsNullOrWhiteSpace(filenames[0])) return;

            if ((PrivateKeyType)this.storePrivateKeyType.GetValue(iter, COMBOBOX_VALUE) == PrivateKeyType.File)
            {
                this.txtPrivateKeyFilename.Text = filenames[0];
            }
            else
            {
                this.txtPrivateKeyData.Buffer.Text = FileUtils.ReadAllText(filenames[0]);
                this.privateKeyData = this.txtPrivateKeyData.Buffer.Text;
                this.privateKeyFileName = filenames[0];
            }

            this.OnSetControlStatesPrivateKey(sender, args);
        });
    }

    /// <summary>
    /// Opens the viewer with privateKeyData, not the text view's buffer.
    /// </summary>
    private void OnViewPrivateKeyData(object sender, EventArgs args)
    {
        //Do not display empty key
        if (string.IsNullOrEmpty(this.privateKeyData)) return;

        using var window = new ShowPrivateKeyWindow { PrivateKeyData = this.privateKeyData};
        window.Run();
    }

    /// <summary>
    /// Asks for confirmation only when key data exists, and a refusal changes nothing. With no
    /// data, the view and both fields are simply cleared.
    /// </summary>
    private void OnClearPrivateKeyData(object sender, EventArgs args)
    {
        if (!string.IsNullOrEmpty(this.privateKeyData))
        {
            if (!UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToDeletePrivateKeyInformations)) return;
        }
        this.txtPrivateKeyData.Buffer.Text = string.Empty;
        this.privateKeyData                = string.Empty;
        this.privateKeyFileName            = string.Empty;
    }

    /// <summary>
    /// Replaces the key with clipboard text after the same confirmation; the file name is cleared
    /// because pasted text has no source file.
    /// </summary>
    private void OnPastePrivateKeyData(object sender, EventArgs args)
    {
        if (!string.IsNullOrEmpty(this.privateKeyData))
        {
            if (!UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToOverridePrivateKeyInformations)) return;
        }
        this.txtPrivateKeyData.Buffer.Text = ClipboardManager.GetText(ClipboardManager.Selection.Clipboard);
        this.privateKeyData                = this.txtPrivateKeyData.Buffer.Text;
        this.privateKeyFileName            = string.Empty;
    }

    /// <summary>
    /// Returns without change when the dialog is not confirmed with OK or when no key was actually
    /// generated.
    /// </summary>
    private void OnGenerateKeyPrivateKeyData(object sender, EventArgs args)
    {
        using var window = new SSHKeyGeneratorWindow(this.Connection);
        if (window.Run() != (int)ResponseType.Ok) return;
        if (!window.PrivateKeyGenerated) return;
        this.txtPrivateKeyData.Buffer.Text = window.PrivateKeyText;
        // The generated key replaces the current data without a confirmation and, having no
        // source file, clears privateKeyFileName.
        this.privateKeyData                = this.txtPrivateKeyData.Buffer.Text;
        this.privateKeyFileName            = string.Empty;
    }

    /// <summary>
    /// Lists ProxyTunnel connections from ConnectionManager, but the choice takes effect only when
    /// a row with the same ID already exists in storeLinkedProxy; otherwise the combo stays as it
    /// was.
    /// </summary>
    private void OnBrowseProxyLink(object sender, EventArgs args)
    {
        using var selectWindow = new SelectEntryWindow(ConnectionContent.SSH) {HeaderTitle = UIResources.lblProxy};
        selectWindow.LoadConnectionList(ConnectionManager.Connections.Where(c => c.ConnectionType == ConnectionType.ProxyTunnel).ToArray());

        if (selectWindow.Run() != (int)ResponseType.Ok || selectWindow.SelectedConnection == null) return;

        Connection selectedConnect = selectWindow.SelectedConnection;

        this.storeLinkedProxy.Foreach((model, path, iter) =>
        {
            if (model.GetValue(iter, COMBOBOX_VALUE) is not Connection connection)
                return false;

            if (selectedConnect.ID != connection.ID)
                return false;

            this.cbLinkedProxy.SetActiveIter(iter);
            return true;
        });
    }

    /// <summary>
    /// The dialog edits a new SSHGateway. The finally block disposes it even on cancel, and a
    /// cancel's return inside try also skips the button state refresh after it.
    /// </summary>
    private void OnAddSSHGateway(object sender, EventArgs args)
    {
        var gatewayWindow = new EditSSHGatewayWindow(new SSHGateway(), this.Connection);
        try
        {
            if (gatewayWindow.Run() != (int) ResponseType.Ok) return;

            var gateway = gatewayWindow.GetSSHGateway();
            this.storeSSHGateway.AppendValues(gateway.Host, gateway.Port, gateway);
        }
        finally
        {
            gatewayWindow.Dispose();
        }

        this.OnSetControlStatesSshGateway(sender, args);
    }

    private void OnEditSSHGateway(object sender, EventArgs args)
    {
        // Needs a selected row whose column 2 holds an SSHGateway; otherwise nothing opens.
        if (!this.tvSSHGateway.Selection.GetSelected(out TreeIter gatewayIter) || this.storeSSHGateway.GetValue(gatewayIter, SSH_GATEWAY_VALUE) is not SSHGateway gatewaySelected)
            return;

        var gatewayWindow = new EditSSHGatewayWindow(gatewaySelected, this.Connection);
        try
        {
            if (gatewayWindow.Run() != (int) ResponseType.Ok) return;

            var gateway = gatewayWindow.GetSSHGateway();
            // Updates the selected row in place, so the gateway keeps its position in the chain.
            this.storeSSHGateway.SetValues(gatewayIter, gateway.Host, gateway.Port, gateway);
        }
        finally
        {
            gatewayWindow.Dispose();
        }

        this.OnSetControlStatesSshGateway(sender, args);
    }

    private void OnDeleteSSHGateway(object sender, EventArgs args)
    {
        if (!this.tvSSHGateway.Selection.GetSelected(out TreeIter gatewayIter)) return;

        // Only an explicit Yes removes the row.
        if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) != System.Windows.Forms.DialogResult.Yes) return;

        this.storeSSHGateway.Remove(ref gatewayIter);

        this.OnSetControlStatesSshGateway(sender, args);
    }

    /// <summary>
    /// Steps a copy of the iter back one row and moves the selected row before it.
    /// OnSetControlStatesSshGateway enables this button only when a previous row exists.
    /// </summary>
    private void OnMoveUpSSHGateway(object sender, EventArgs args)
    {
        if(!this.tvSSHGateway.Selection.GetSelected(out TreeIter gatewayIter)) return;

        TreeIter previousGatewayIter = gatewayIter;
        this.storeSSHGateway.IterPrevious(ref previousGatewayIter);
        this.storeSSHGateway.MoveBefore(gatewayIter, previousGatewayIter);

        this.OnSetControlStatesSshGateway(sender, args);
    }

    /// <summary>
    /// Mirrors the move up handler: a copy of the iter steps forward one row and the selected row
    /// moves after it, and the button is enabled only when a next row exists.
    /// </summary>
    private void OnMoveDownSSHGateway(object sender, EventArgs args)
    {
        if(!this.tvSSHGateway.Selection.GetSelected(out TreeIter gatewayIter)) return;

        TreeIter nextGatewayIter = gatewayIter;
        this.storeSSHGateway.IterNext(ref nextGatewayIter);
        this.storeSSHGateway.MoveAfter(gatewayIter, nextGatewayIter);

        this.OnSetControlStatesSshGateway(sender, args);
    }

    /// <summary>
    /// The panel opens at the current log path. A picked file replaces the path and then
    /// OnSetControlStatesLogs runs.
    /// </summary>
    private void OnBrowseLogPath(object sender, EventArgs args)
    {
        UIManager.ShowOpenPanel(FilterConsts.LOG_FILTER, false, filenames =>
        {
            if (ArrayUtils.IsNullOrEmpty(filenames) || string.IsNullOrWhiteSpace(filenames[0])) return;

            this.txtLogPath.Text = filenames[0];
            this.OnSetControlStatesLogs(sender, args);
            
        }, this.txtLogPath.Text);
        
    }

    /// <summary>
    /// Loads from and saves to this.Connection directly, not to the object later passed to
    /// SaveInConnection, and writes only when the dialog returns OK.
    /// </summary>
    private void OnAlgorithmSupportSettings(object sender, EventArgs args)
    {
        var window = new TerminalAlgorithmSupportSettingsWindow();
        window.LoadConnectionInControls(this.Connection);

        try
        {
            if (window.Run() != (int)ResponseType.Ok)
                return;

            window.SaveConnectionFromControls(this.Connection);
        }
        finally
        {
            window.Dispose();
        }
    }

    /// <summary>
    /// The list frame follows the gateway checkbox. Edit and delete need a selected row, move up
    /// needs a previous row and move down a next row; for example, with three rows and the first
    /// selected, up is off and down is on.
    /// </summary>
    private void OnSetControlStatesSshGateway(object sender, EventArgs args)
    {
        this.frmSSHGatewayList.Sensitive = this.chkUseSSHGateway.Active;

        if (!this.tvSSHGateway.Selection.GetSelected(out TreeIter selectedIter))
        {
            this.butEditSSHGateway.Sensitive = false;
            this.butDeleteSSHGateway.Sensitive = false;
            this.butMoveUpSSHGateway.Sensitive = false;
            this.butMoveDownSSHGateway.Sensitive = false;
        }
        else
        {
            this.butEditSSHGateway.Sensitive = true;
            this.butDeleteSSHGateway.Sensitive = true;

            // Copies are needed because IterPrevious and IterNext move the iter passed by ref, and
            // selectedIter must stay on the selected row.
            TreeIter previousIter = selectedIter;
            TreeIter nextIter = selectedIter;
            bool previousIterExists = this.storeSSHGateway.IterPrevious(ref previousIter);
            bool nextIterExists = this.storeSSHGateway.IterNext(ref nextIter);
            this.butMoveUpSSHGateway.Sensitive = previousIterExists;
            this.butMoveDownSSHGateway.Sensitive = nextIterExists;
        }
    }
    
    /// <summary>
    /// Shows the algorithm settings button and the key size box only for their Custom modes,
    /// enables the keepalive interval only with TCP keepalives, and shows the agent note when
    /// either agent option is checked.
    /// </summary>
    private void OnSetControlStatesAdvanced(object sender, EventArgs args)
    {
        if (this.cbAlgorithmSupportMode.GetActiveIter(out TreeIter algorithmSupportModeIter))
            this.butAlgorithmSupportSettings.Visible = (TerminalAlgorithmSupportMode)this.storeAlgorithmSupportMode.GetValue(algorithmSupportModeIter, COMBOBOX_VALUE) == TerminalAlgorithmSupportMode.Custom;

        if (this.cbMinimumDiffieHellmanKeySizeMode.GetActiveIter(out TreeIter minimumDiffieHellmanKeySizeModeIter))
            this.boxMinimumDiffieHellmanKeySize.Visible = (TerminalMinimumDiffieHellmanKeySizeMode)this.storeMinimumDiffieHellmanKeySizeMode.GetValue(minimumDiffieHellmanKeySizeModeIter, COMBOBOX_VALUE) == TerminalMinimumDiffieHellmanKeySizeMode.Custom;

        this.boxKeepaliveInterval.Sensitive = this.chkEnableTCPKeepalives.Active;
        this.boxTheEntrysPrivateKeyWillBeIgnoredToAvoidConflictWithTheAgent.Visible = this.chkUseSshAuthenticationAgent.Active || this.chkAllowSshAuthenticationAgentForwarding.Active;
    }

    #region Certificate Method
    /// <summary>
    /// Each Is...Selected predicate returns true when the candidate value equals the matching
    /// setting stored on this.Connection, so it marks the option that was saved.
    /// </summary>
    private bool IsCertificateMethodSelected(SmartCardCertificateMethod value) => value == this.Connection.Terminal.SmartcardCertificateMethod;

    #endregion
    private bool IsForceLocalhostSelected(DefaultBoolean value) => value == this.Connection.VPN.ForceLocalhostWithDynamicPort;


    private bool IsPrivateKeyTypeSelected(PrivateKeyType value) => value == this.Connection.Terminal.PrivateKeyType;

    private bool IsProxyModeSelected(ProxyMode value) => value == this.Connection.Terminal.ProxyMode;
    private bool IsProxyTypeSelected(TelnetTerminalProxyType value) => value == this.Connection.Terminal.ProxyType;

    private bool IsProxyDnsLookupTypeSelected(TelnetTerminalDnsLookupType value) => value == this.Connection.Terminal.ProxyDnsLookupType;

    /// <summary>
    /// Every added proxy is looked up against the saved LinkedProxyID, and its row becomes active
    /// only when conn is the same object that FindConnection returns (reference equality, not ID
    /// comparison).
    /// </summary>
    private void AddLinkedProxy(Connection conn)
    {
        var iter = this.storeLinkedProxy.AppendValues(conn.GetNameFull(), conn);

        Connection proxy = EngineCurrencyManager.DataSourceEngine.FindConnection(this.Connection.Terminal.LinkedProxyID);
        if (proxy != null && conn == proxy)
            this.cbLinkedProxy.SetActiveIter(iter);
    }

    /// <summary>
    /// The port is stored as text here, and column 2 keeps the SSHGateway that SshGatewaysList
    /// reads back when saving.
    /// </summary>
    private void AddSshGateway(SSHGateway gateway)
    {
        this.storeSSHGateway.AppendValues(gateway.Host, gateway.Port.ToString(), gateway);
    }

    private bool IsLogPathTypeSelected(TerminalLogPathType value) => value == this.Connection.Terminal.LogPathType;

    private bool IsInternetProtocolSelected(InternetProtocol value) => value == this.Connection.Terminal.InternetProtocol;

    private bool IsInteractiveAuthenticationInTerminalSelected(DefaultBoolean value) => value == this.Connection.Terminal.InteractiveAuthOnTerminal;

    private bool IsDisconnectActionSelected(TerminalDisconnectAction value) => value == this.Connection.Terminal.DisconnectAction;

    private bool IsDisplayErrorMessagesSelected(DefaultBoolean value) => value == this.Connection.Terminal.ErrorDisplayMode;

    private bool IsAlwaysAcceptFingerPrintSelected(DefaultBoolean value) => value == this.Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean;
    
    private bool IsAlgorithmSupportModeSelected(TerminalAlgorithmSupportMode value) => value == this.Connection.Terminal.AlgorithmSupportMode;

    private bool IsMinimumDiffieHellmanKeySizeModeSelected(TerminalMinimumDiffieHellmanKeySizeMode value) => value == this.Connection.Terminal.MinimumDiffieHellmanKeySizeMode;

    private bool IsIgnoreSubstituteCharacterSelected(DefaultBoolean value) => value == this.Connection.Terminal.IgnoreSubstituteCharacter;

    /// <summary>
    /// Appends the full name and the Connection, so the row can be found by the
    /// PrivateKeyConnectionID setter and listed by OnBrowsePrivateKeyRepository.
    /// </summary>
    private void AddPrivateKeyConnection(Connection conn)
    {
        this.storePrivateKeyConnectionID.AppendValues(conn.GetNameFull(), conn);
    }

    /// <summary>
    /// Appends exactly the same kind of row as AddPrivateKeyConnection.
    /// </summary>
    private void AddPrivateKeyConnectionEntry(Connection conn)
    {
        this.storePrivateKeyConnectionID.AppendValues(conn.GetNameFull(), conn);
    }
}
