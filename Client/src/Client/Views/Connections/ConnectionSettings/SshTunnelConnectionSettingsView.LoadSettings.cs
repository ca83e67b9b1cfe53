using System;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings;

public partial class SshTunnelConnectionSettingsView
{
    /// <summary>
    /// The page's notebook (general, private key, proxy, SSH gateways, advanced, logs), which CanSave turns to the
    /// page of the field it refuses.
    /// </summary>
    [Builder.ObjectAttribute]
    private readonly Notebook notebook = null;

    /// <summary>
    /// The key types the page offers, less those PrivateKeyManager leaves out for the engine.
    /// </summary>
    private static readonly PrivateKeyType[] PrivateKeyTypes =
    {
        PrivateKeyType.NoKey, PrivateKeyType.MyDefault, PrivateKeyType.File, PrivateKeyType.Data,
        PrivateKeyType.Link, PrivateKeyType.PrivateVault, PrivateKeyType.IdentityFromSearch,
    };

    /// <summary>
    /// The key type whose entries storePrivateKeyConnectionID holds (the data source's credentials for Link, the
    /// user vault's for PrivateVault), so the list is refilled only when that changes.
    /// </summary>
    private PrivateKeyType privateKeyConnectionsType = PrivateKeyType.NoKey;

    /// <summary>
    /// Fills every control from the entry: the first of its forwards, the terminal's host, credentials, key, proxy,
    /// gateways, advanced and log settings, and the VPN's dynamic port. Each combo selects the entry's value (the
    /// Is...Selected helpers), else its first row.
    /// </summary>
    private void LoadSettings()
    {
        var terminal = this.Connection.Terminal;

        this.txtHost.Text = terminal.Host ?? string.Empty;
        this.butPort.Port = terminal.HostPort;
        this.txtUsername.Text = terminal.Username ?? string.Empty;
        this.txtPassword.Password = terminal.Password;
        this.chkAlwaysAskPassword.Active = terminal.AlwaysAskForPassword;
        this.txtPasswordPromptString.Text = terminal.ExpectedPasswordPrompt ?? string.Empty;
        this.txtOTPPromptString.Text = terminal.ExpectedOTPPrompt ?? string.Empty;
        this.chkUseSmartcard.Active = terminal.UseSmartcard;
        this.cbCertificateMethod.PopulateLocalized<SmartCardCertificateMethod>(this.IsCertificateMethodSelected);
        this.txtPIN.Password = terminal.SmartcardPin;

        // An entry without a forward shows a local forward from the loopback address on the selectors' default ports.
        var forward = terminal.PortForwards?.FirstOrDefault();
        this.cbMode.PopulateLocalized<PortForwardMode>(value => forward != null && value == forward.Mode);
        this.storeSourceAddress.AppendValues("127.0.0.1", "127.0.0.1");
        this.cbSourceAddress.Entry.Text = string.IsNullOrEmpty(forward?.Source) ? "127.0.0.1" : forward.Source;
        if (forward != null)
        {
            this.butSourcePort.Port = forward.SourcePort;
            this.txtDestinationHost.Text = forward.Destination ?? string.Empty;
            this.butDestinationPort.Port = forward.DestinationPort;
        }

        this.chkUseDynamicPort.Active = this.Connection.VPN.UseDynamicPort;
        this.cbForceLocalhost.PopulateLocalized<DefaultBoolean>(this.IsForceLocalhostSelected);

        this.cbPrivateKeyType.PopulateLocalizedFromList(PrivateKeyTypes, this.IsPrivateKeyTypeSelected, PrivateKeyManager.GetExludedKeyTypes(this.Engine.IsPrivate));
        this.PrivateKeyConnectionID = this.Connection.PrivateKeyConnectionID;
        this.txtPrivateKeyName.Text = this.Connection.PrivateKeySearchString ?? string.Empty;
        this.txtPrivateKeyFilename.Text = terminal.PrivateKeyType == PrivateKeyType.File ? terminal.PrivateKeyFileName ?? string.Empty : string.Empty;
        if (terminal.PrivateKeyType == PrivateKeyType.Data)
        {
            this.privateKeyData = terminal.PrivateKeyData ?? string.Empty;
            this.privateKeyFileName = terminal.PrivateKeyFileName ?? string.Empty;
            this.txtPrivateKeyData.Buffer.Text = this.privateKeyData;
        }

        this.txtPrivateKeyPassPhrase.Password = terminal.PrivateKeyPassPhrase;
        this.chkAlwaysPromptForPassphrase.Active = terminal.PrivateKeyPromptForPassPhrase;

        this.cbProxyMode.PopulateLocalized<ProxyMode>(this.IsProxyModeSelected);
        ConnectionManager.Connections.Where(c => c.ConnectionType == ConnectionType.ProxyTunnel).ToList().ForEach(this.AddLinkedProxy);
        this.cbProxyType.PopulateLocalized<TelnetTerminalProxyType>(this.IsProxyTypeSelected);
        this.txtProxyHost.Text = terminal.ProxyHost ?? string.Empty;
        this.butProxyPort.Port = terminal.ProxyHostPort;
        this.txtProxyUsername.Text = terminal.ProxyUsername ?? string.Empty;
        this.txtProxyPassword.Password = terminal.ProxyPassword;
        this.chkAlwaysAskPassword2.Active = terminal.ProxyPromptForPassword;
        this.chkConsiderProxyingLocalHostConnections.Active = terminal.ProxyLocalHostConnections;
        this.cbProxyDnsLookup.PopulateLocalized<TelnetTerminalDnsLookupType>(this.IsProxyDnsLookupTypeSelected);
        this.txtProxyTelnetCommand.Text = terminal.ProxyTelnetCommand ?? string.Empty;
        this.txtProxyExcludedHosts.Text = terminal.ProxyExcludedHosts ?? string.Empty;

        this.chkUseSSHGateway.Active = terminal.UseSSHGateway;
        (terminal.SSHGateways ?? Array.Empty<SSHGateway>()).ToList().ForEach(this.AddSshGateway);

        this.cbInternetProtocol.PopulateLocalized<InternetProtocol>(this.IsInternetProtocolSelected);
        this.cbInteractiveAuthenticationInTerminal.PopulateLocalized<DefaultBoolean>(this.IsInteractiveAuthenticationInTerminalSelected);
        this.cbDisconnectAction.PopulateLocalized<TerminalDisconnectAction>(this.IsDisconnectActionSelected);
        this.sbReconnectDelay.Value = terminal.ReconnectDelay;
        this.cbDisplayErrorMessages.PopulateLocalized<DefaultBoolean>(this.IsDisplayErrorMessagesSelected);
        this.cbAlwaysAcceptFingerPrint.PopulateLocalized<DefaultBoolean>(this.IsAlwaysAcceptFingerPrintSelected);
        this.cbAlgorithmSupportMode.PopulateLocalized<TerminalAlgorithmSupportMode>(this.IsAlgorithmSupportModeSelected);
        this.cbMinimumDiffieHellmanKeySizeMode.PopulateLocalized<TerminalMinimumDiffieHellmanKeySizeMode>(this.IsMinimumDiffieHellmanKeySizeModeSelected);
        this.sbMinimumDiffieHellmanKeySize.Value = terminal.MinimumDiffieHellmanKeySizeValue;
        this.cbIgnoreSubstituteCharacter.PopulateLocalized<DefaultBoolean>(this.IsIgnoreSubstituteCharacterSelected);
        this.chkShowLogs.Active = terminal.ShowLogs;
        this.chkHideWhenConnectionSuccessful.Active = terminal.HideOnConnect;
        this.chkEnableTCPKeepalives.Active = terminal.EnableTCPKeepalives;
        this.sbKeepaliveInterval.Value = terminal.TCPKeepaliveInterval;
        this.chkEnableGssApiAuthentication.Active = terminal.GssApiAuthentication;
        this.chkEnableGssApiCredentialDelegation.Active = terminal.GssApiCredentialDelegation;
        this.chkUseSshAuthenticationAgent.Active = terminal.TryAgent;
        this.chkAllowSshAuthenticationAgentForwarding.Active = terminal.AllowAgentForwarding;
        this.chkNoShell.Active = terminal.NoShell;
        this.chkSkipEnvironmentVariableSetup.Active = terminal.SkipEnvironmentVariableSetup;
        this.chkDisableNaglesAlgorithm.Active = terminal.TCPDisableNagle;

        this.chkEnableLogging.Active = terminal.EnableLogging;
        this.cbLogPathType.PopulateLocalized<TerminalLogPathType>(this.IsLogPathTypeSelected);
        this.txtLogPath.Text = terminal.LogPath ?? string.Empty;
        this.txtLogFilename.Text = terminal.LogFilename ?? string.Empty;
        this.sbVerbose.Value = terminal.VerboseLevel;

        this.OnSetControlStates(this, EventArgs.Empty);
        this.OnSetControlStatesPrivateKey(this, EventArgs.Empty);
        this.OnSetControlStatesProxy(this, EventArgs.Empty);
        this.OnSetControlStatesSshGateway(this, EventArgs.Empty);
        this.OnSetControlStatesAdvanced(this, EventArgs.Empty);
        this.OnSetControlStatesLogs(this, EventArgs.Empty);
    }

    /// <summary>
    /// A dynamic forward has no destination; the password is not typed while it is always asked, nor the smartcard's
    /// method and PIN while no smartcard is used.
    /// </summary>
    private void OnSetControlStates(object sender, EventArgs args)
    {
        var dynamic = this.cbMode.GetActiveIter(out TreeIter modeIter) && (PortForwardMode)this.storeMode.GetValue(modeIter, COMBOBOX_VALUE) == PortForwardMode.Dynamic;
        this.sgOutgoingTunnelDestination.Widgets.ToList().ForEach(widget => widget.Sensitive = !dynamic);
        this.txtDestinationHost.Sensitive = !dynamic;

        this.sgPassword.Widgets.ToList().ForEach(widget => widget.Sensitive = !this.chkAlwaysAskPassword.Active);
        this.txtPassword.Sensitive = !this.chkAlwaysAskPassword.Active;
        this.sgSmartcard.Widgets.ToList().ForEach(widget => widget.Sensitive = this.chkUseSmartcard.Active);
    }

    /// <summary>
    /// Each key type enables its own controls: the personal key's editor, the linked entry (its list refilled for
    /// Link or PrivateVault), the search name, the file, or the key data; the passphrase serves File and Data, and
    /// is typed only while it is not always asked.
    /// </summary>
    private void OnSetControlStatesPrivateKey(object sender, EventArgs args)
    {
        if (!this.cbPrivateKeyType.GetActiveIter(out TreeIter typeIter)) return;

        var type = (PrivateKeyType)this.storePrivateKeyType.GetValue(typeIter, COMBOBOX_VALUE);
        var linked = type == PrivateKeyType.Link || type == PrivateKeyType.PrivateVault;

        if (linked && type != this.privateKeyConnectionsType)
        {
            this.storePrivateKeyConnectionID.Clear();
            var engine = type == PrivateKeyType.Link ? EngineCurrencyManager.DataSourceEngine : PrivateConnectionManager.Engine;
            var connections = engine.CredentialsWithSubConnections.Where(CredentialTypeManager.SupportPrivateKey).ToList();
            connections.ForEach(type == PrivateKeyType.Link ? (Action<Connection>)this.AddPrivateKeyConnection : this.AddPrivateKeyConnectionEntry);
            this.privateKeyConnectionsType = type;
        }

        this.butEditPersonalPrivateKey.Visible = type == PrivateKeyType.MyDefault;
        this.sgVault.Widgets.ToList().ForEach(widget => widget.Sensitive = linked);
        this.lblPrivateKeyName.Visible = this.txtPrivateKeyName.Visible = type == PrivateKeyType.IdentityFromSearch;
        this.txtPrivateKeyFilename.Sensitive = type == PrivateKeyType.File;
        this.butPrivateKey.Sensitive = type == PrivateKeyType.File || type == PrivateKeyType.Data;
        this.boxPrivateKeyData.Sensitive = type == PrivateKeyType.Data;

        this.chkAlwaysPromptForPassphrase.Sensitive = type == PrivateKeyType.File || type == PrivateKeyType.Data;
        this.sgPrivateKeyPassphrase.Widgets.ToList().ForEach(widget => widget.Sensitive = this.chkAlwaysPromptForPassphrase.Sensitive && !this.chkAlwaysPromptForPassphrase.Active);
    }

    /// <summary>
    /// The linked proxy shows for the Link mode, the custom proxy for Custom; the custom proxy's password is not
    /// typed while it is always asked.
    /// </summary>
    private void OnSetControlStatesProxy(object sender, EventArgs args)
    {
        if (!this.cbProxyMode.GetActiveIter(out TreeIter modeIter)) return;

        var mode = (ProxyMode)this.storeProxyMode.GetValue(modeIter, COMBOBOX_VALUE);
        this.sgLinkedProxy.Widgets.ToList().ForEach(widget => widget.Visible = mode == ProxyMode.Link);
        this.boxProxyCustom.Visible = mode == ProxyMode.Custom;
        this.sgCustomProxyPassword.Widgets.ToList().ForEach(widget => widget.Sensitive = !this.chkAlwaysAskPassword2.Active);
    }

    /// <summary>
    /// The log's type and verbosity serve only while logging is on; the path serves the File type, the file name
    /// the generated name.
    /// </summary>
    private void OnSetControlStatesLogs(object sender, EventArgs args)
    {
        var enabled = this.chkEnableLogging.Active;
        var type = this.cbLogPathType.GetActiveIter(out TreeIter typeIter) ? (TerminalLogPathType?)this.storeLogPathType.GetValue(typeIter, COMBOBOX_VALUE) : null;

        this.cbLogPathType.Sensitive = this.sbVerbose.Sensitive = enabled;
        this.sgLogPath.Widgets.ToList().ForEach(widget => widget.Sensitive = enabled && type == TerminalLogPathType.File);
        this.sgLogFilename.Widgets.ToList().ForEach(widget => widget.Sensitive = enabled && type == TerminalLogPathType.GeneratedName);
    }
}
