/*
 * Edits the SCP settings of a connection in a GTK form. The constructor builds the extra widgets.
 * LoadSettings then copies the connection's Scp values into the controls, migrating FTP data
 * first, and SaveInConnection checks them and writes them back. SetControlStates is the one place
 * that works out which controls are enabled or visible from the checkboxes, the repository flags
 * and the gateway selection, and most handlers end by calling it. The isLoading flag is set in the
 * constructor and cleared at the end of LoadSettings, so that these refreshes stay skipped while
 * fields are still being filled.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Views.Controls;
using Client.Interfaces;
using Client.Utils;
using Client.Windows;
using Client.Windows.Select;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings.FileBrowser;

/// <summary>
/// Implements IOptionChangeAware, so changes to the credential and host source options arrive
/// through OptionChanged and switch the matching fields on or off.
/// </summary>
[EditorForTypeDescriptor(typeof(NativeScpConnectionTypeDescriptor))]
public class NativeSCPConnectionSettingsView: BaseConnectionSettingsView, IOptionChangeAware
{
    /// <summary>
    /// Starting port of the main port selector, given to its constructor before LoadSettings
    /// replaces it with the saved port.
    /// </summary>
    private const int DEFAULT_PORT = 22;
    /// <summary>
    /// Starting port of the proxy port selector, and also the proxy port that SaveInConnection
    /// writes when the proxy checkbox is off.
    /// </summary>
    private const int DEFAULT_PROXY_PORT = 80;
    /// <summary>
    /// Column of the combo box models that holds the enum value. The AlgorithmSupportMode,
    /// ProxyType and ServerType getters read this column.
    /// </summary>
    private const int COLUMN_COMBOBOX_VALUE = 1;
    /// <summary>
    /// Column of storeSSHGateway that holds the SSHGateway object itself. Rows are appended as
    /// host, port, gateway, so columns 0 and 1 only mirror its host and port for display.
    /// </summary>
    private const int COLUMN_STORESSH_VALUE = 2;
    #pragma warning disable 649
    /// <summary>
    /// The builder fills these fields through Builder.ObjectAttribute, not code in this class,
    /// which is why warning 649 (field never assigned) is turned off around them.
    /// </summary>
    [Builder.ObjectAttribute] private readonly Grid gridGeneral;
    [Builder.ObjectAttribute] private readonly Box boxPortSelector;
    [Builder.ObjectAttribute] private readonly Button butHost;
    [Builder.ObjectAttribute] private readonly Button butShowPassword;
    [Builder.ObjectAttribute] private readonly Button butPasswordGen;
    [Builder.ObjectAttribute] private readonly Button butPort;
    [Builder.ObjectAttribute] private readonly CheckButton chkAlwaysAskPassword;
    [Builder.ObjectAttribute] private readonly CheckButton chkShowFilesInTreeView;
    [Builder.ObjectAttribute] private readonly CheckButton chkShowHiddenFiles;
    [Builder.ObjectAttribute] private readonly Entry txtHost;
    [Builder.ObjectAttribute] private readonly Entry txtOTPPromptString;
    [Builder.ObjectAttribute] private readonly Entry txtShell;
    [Builder.ObjectAttribute] private readonly Entry txtStartingLocation;
    [Builder.ObjectAttribute] private readonly Entry txtUsername;
    [Builder.ObjectAttribute] private readonly Label lblHost;
    [Builder.ObjectAttribute] private readonly Label lblPasswordAgoValue;
    [Builder.ObjectAttribute] private readonly Label lblPassword;
    [Builder.ObjectAttribute] private readonly Label lblUserName;

    [Builder.ObjectAttribute] private readonly Grid gridPrivateKey;

    [Builder.ObjectAttribute] private readonly Grid gridProxy;
    [Builder.ObjectAttribute] private readonly Box boxPortSelectorProxy;
    [Builder.ObjectAttribute] private readonly Button butProxyPort;
    [Builder.ObjectAttribute] private readonly CheckButton chkBypassProxyOnLocal;
    [Builder.ObjectAttribute] private readonly CheckButton chkUseProxy;
    [Builder.ObjectAttribute] private readonly ComboBox cbProxyType;
    [Builder.ObjectAttribute] private readonly Entry txtProxyUrl;
    [Builder.ObjectAttribute] private readonly Entry txtProxyUserName;
    [Builder.ObjectAttribute] private readonly Entry txtProxyDomain;
    [Builder.ObjectAttribute] private readonly SizeGroup sgProxy;

    [Builder.ObjectAttribute] private readonly Grid gridSSH;
    [Builder.ObjectAttribute] private readonly Frame frmSSHGatewayList;
    [Builder.ObjectAttribute] private readonly Button butEditSSHGateway;
    [Builder.ObjectAttribute] private readonly Button butDeleteSSHGateway;
    [Builder.ObjectAttribute] private readonly Button butMoveUpSSHGateway;
    [Builder.ObjectAttribute] private readonly Button butMoveDownSSHGateway;
    [Builder.ObjectAttribute] private readonly CheckButton chkUseSSHGateway;
    [Builder.ObjectAttribute] private readonly ListStore storeSSHGateway;
    [Builder.ObjectAttribute] private readonly TreeView tvSSHGateway;

    [Builder.ObjectAttribute] private readonly Grid gridAdvanced;
    [Builder.ObjectAttribute] private readonly Button butBrowse;
    [Builder.ObjectAttribute] private readonly Button butBrowseLogPath;
    [Builder.ObjectAttribute] private readonly Button butAlgorithmSupportSettings;
    [Builder.ObjectAttribute] private readonly CheckButton chkLogToFile;
    [Builder.ObjectAttribute] private readonly CheckButton chkShowLocalFiles;
    [Builder.ObjectAttribute] private readonly CheckButton chkShowLogs;
    [Builder.ObjectAttribute] private readonly CheckButton chkUseSshAuthenticationAgent;
    [Builder.ObjectAttribute] private readonly ComboBox cbAlgorithmSupportMode;
    [Builder.ObjectAttribute] private readonly ComboBox cbServerType;
    [Builder.ObjectAttribute] private readonly Entry txtLocalPath;
    [Builder.ObjectAttribute] private readonly Entry txtLogPath;
    [Builder.ObjectAttribute] private readonly Label lblLocalPath;
    [Builder.ObjectAttribute] private readonly Image imgUseSSH;
    [Builder.ObjectAttribute] private readonly Label lblVerbose;
    [Builder.ObjectAttribute] private readonly SpinButton numVerbose;
    #pragma warning restore 649

    /// <summary>
    /// Unlike the builder fields, these wrappers are created in the constructor around raw builder
    /// objects or added into builder containers.
    /// </summary>
    private readonly PasswordEntry txtPassword;
    private readonly PasswordEntry txtProxyPassword;
    private readonly PrivateKeySettingsView privateKeySettingsView;
    private readonly PortSelectorButton portSelectorButton;
    private readonly PortSelectorButton proxyPortSelectorButton;

    /// <summary>
    /// True from the start of the constructor until the end of LoadSettings. While it is set,
    /// SetControlStates returns at once, so handlers fired by filling the controls do nothing.
    /// </summary>
    private bool isLoading;

    /// <summary>
    /// Reads the enum from the active combo row. With no active row it falls back to Default, so
    /// SaveInConnection never sees an unset mode.
    /// </summary>
    private TerminalAlgorithmSupportMode AlgorithmSupportMode
    {
        get
        {
            return this.cbAlgorithmSupportMode.GetActiveIter(out TreeIter iter)
                ? (TerminalAlgorithmSupportMode)this.cbAlgorithmSupportMode.Model.GetValue(iter, COLUMN_COMBOBOX_VALUE)
                : TerminalAlgorithmSupportMode.Default;
        }
    }

    /// <summary>
    /// Falls back to Http when no row is active, which is the same type that SaveInConnection
    /// writes when the proxy is off.
    /// </summary>
    private ProxyTunnelType ProxyType
    {
        get
        {
            return this.cbProxyType.GetActiveIter(out TreeIter iter)
                ? (ProxyTunnelType)this.cbProxyType.Model.GetValue(iter, COLUMN_COMBOBOX_VALUE)
                : ProxyTunnelType.Http;
        }
    }

    /// <summary>
    /// Falls back to DefaultUtf8 when no server type row is active.
    /// </summary>
    private ProtocolsServerType ServerType
    {
        get
        {
            return this.cbServerType.GetActiveIter(out TreeIter iter)
                ? (ProtocolsServerType)this.cbServerType.Model.GetValue(iter, COLUMN_COMBOBOX_VALUE)
                : ProtocolsServerType.DefaultUtf8;
        }
    }

    /// <summary>
    /// Algorithm lists held in memory between LoadSettings, the settings dialog and
    /// SaveInConnection. They reach the connection only when the mode is Custom and are cleared in
    /// any other mode.
    /// </summary>
    private (string Ciphers, string HostKeys, string Kex, string Macs) sshAlgorithmLists;

    public NativeSCPConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode): base(engine, connection, connectionEditMode)
    {
        // Set before any widget is built or filled, so that toggle handlers raised during
        // construction skip SetControlStates.
        this.isLoading = true;

        this.portSelectorButton = new PortSelectorButton(DEFAULT_PORT);
        this.boxPortSelector.Add(this.portSelectorButton);

        this.proxyPortSelectorButton = new PortSelectorButton(DEFAULT_PROXY_PORT);
        this.boxPortSelectorProxy.Add(this.proxyPortSelectorButton);

        this.privateKeySettingsView = new PrivateKeySettingsView();
        this.gridPrivateKey.Add(this.privateKeySettingsView);

        // Only the main password entry is given TouchConnection; the proxy password wrapper is
        // built without it.
        this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butShowPassword"))) { TouchConnection = this.Connection };
        this.txtProxyPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtProxyPassword"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butProxyShowPassword")));

        // The strength widgets are built around the password entries but are not kept in fields.
        new PasswordStrengthEntry(this.Builder.GetRawOwnedObject("txtPasswordStrength"), this.txtPassword);
        new PasswordStrengthEntry(this.Builder.GetRawOwnedObject("txtProxyPasswordStrength"), this.txtProxyPassword);

        // Runs last, after every wrapper exists, because LoadSettings writes into all of them and
        // then clears isLoading.
        this.LoadSettings(connection);
    }

    public void OptionChanged(string optionName, object option)
    {
        switch (optionName)
        {
            // Any credential source other than None counts as using the repository, which disables
            // the username, password and always-ask controls.
            case "CredentialConnectionID" when option is CredentialSourceMode credSource:
                this.UseCredentialRepository = credSource != CredentialSourceMode.None;
                this.SetControlStates();
                break;
            case "UseHostRepository" when option is HostSourceMode credSource:
                // For the Repository source, the flag is set directly, then control states are
                // refreshed as in the other branch.
                if (credSource == HostSourceMode.Repository)
                {
                    this.UseHostRepository = true;
                    this.SetControlStates();
                }
                else
                {
                    // Any host source other than the enum default counts as using the host
                    // repository, which disables the host label, entry and button.
                    this.UseHostRepository = credSource != default(HostSourceMode);
                    this.SetControlStates();
                }
                break;
        }
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        // The host is required only when the user can edit it. An empty host is accepted when the
        // entry is disabled or the host comes from the repository.
        if(string.IsNullOrWhiteSpace(this.txtHost.Text) && this.txtHost.Sensitive && !this.UseHostRepository)
        {
            UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
            return false;
        }

        // The connection type decides whether the form values are saved at all. FTP is changed to
        // SCP and saved, SCP is saved, and every other type is handled by the default branch.
        switch (connectionToSave.ConnectionType)
        {
            case (Daldevel.RemoteDesktopManager.ConnectionType.Ftp):
                // Turns an FTP connection into SCP on save, matching the conversion of the Ftp
                // data that LoadSettings did when the form opened.
                connectionToSave.ConnectionType = ConnectionType.Scp;
                break;
            case (Daldevel.RemoteDesktopManager.ConnectionType.Scp):
                break;
            default:
                // For any other connection type only the basic Scp fields are blanked, and the
                // method returns true without reading the controls. Port, proxy, log, key and
                // gateway values stay as they were.
                connectionToSave.Scp.Host = string.Empty;
                connectionToSave.Scp.UserName = string.Empty;
                connectionToSave.Scp.Password = string.Empty;
                connectionToSave.Scp.AlwaysAskForPassword = false;
                connectionToSave.Scp.Directory = string.Empty;
                connectionToSave.Scp.ShowFilesInTreeView = false;
                connectionToSave.Scp.ShowHiddenFiles = false;
                connectionToSave.Scp.ExpectedOTPPrompt = string.Empty;
                connectionToSave.Scp.VerboseLevel = 0;
                connectionToSave.Scp.UseSshAuthenticationAgent = false;
                connectionToSave.Scp.OtherParams = string.Empty;
                return true;
        }

        connectionToSave.Scp.Shell = this.txtShell.Text;
        connectionToSave.Scp.Host = this.txtHost.Text;
        connectionToSave.Scp.Port = this.portSelectorButton.Port;
        connectionToSave.Scp.UserName = this.txtUsername.Text;
        connectionToSave.Scp.Password = this.txtPassword.Password;
        connectionToSave.Scp.AlwaysAskForPassword = this.chkAlwaysAskPassword.Active;
        connectionToSave.Scp.Directory = this.txtStartingLocation.Text;
        connectionToSave.Scp.ShowFilesInTreeView = this.chkShowFilesInTreeView.Active;
        connectionToSave.Scp.ShowHiddenFiles = this.chkShowHiddenFiles.Active;
        connectionToSave.Scp.ExpectedOTPPrompt = this.txtOTPPromptString.Text;

        connectionToSave.Scp.UseProxy = this.chkUseProxy.Active;

        // When the proxy is off, every proxy field is reset to its default, so values typed
        // earlier are not kept in the connection.
        if (this.chkUseProxy.Active)
        {
            connectionToSave.Scp.ProxyUrl = this.txtProxyUrl.Text;
            connectionToSave.Scp.ProxyType = this.ProxyType;
            connectionToSave.Scp.ProxyPort = this.proxyPortSelectorButton.Port;
            connectionToSave.Scp.ProxyBypassOnLocal = this.chkBypassProxyOnLocal.Active;
            connectionToSave.Scp.ProxyUserName = this.txtProxyUserName.Text;
            connectionToSave.Scp.ProxyDomain = this.txtProxyDomain.Text;
            connectionToSave.Scp.ProxyPassword = this.txtProxyPassword.Password;
        }
        else
        {
            connectionToSave.Scp.ProxyUrl = null;
            connectionToSave.Scp.ProxyType = ProxyTunnelType.Http;
            connectionToSave.Scp.ProxyPort = DEFAULT_PROXY_PORT;
            connectionToSave.Scp.ProxyBypassOnLocal = false;
            connectionToSave.Scp.ProxyUserName = string.Empty;
            connectionToSave.Scp.ProxyDomain = string.Empty;
            connectionToSave.Scp.ProxyPassword = string.Empty;
        }

        // Copies the key choice from privateKeySettingsView into both the connection-level fields
        // and the Scp fields.
        this.SavePrivateKey(this.privateKeySettingsView.PrivateKey, connectionToSave);

        // Verbosity and show-logs are made consistent in both directions before saving, and the
        // controls themselves change too. For example, verbosity 3 with show-logs off saves
        // verbosity 0, and verbosity 0 with show-logs on saves show-logs off.
        if (this.numVerbose.Value == 0)
        {
            this.chkShowLogs.Active = false;
        }

        if (!this.chkShowLogs.Active)
        {
            this.numVerbose.Value = 0;
        }

        connectionToSave.Scp.ShowLogs = this.chkShowLogs.Active;
        connectionToSave.Scp.VerboseLevel = this.numVerbose.ValueAsInt;
        connectionToSave.Scp.LogToFile = this.chkLogToFile.Active;
        // The log path is kept only when logging to file is checked; otherwise an empty path is
        // saved.
        connectionToSave.Scp.LogPath = this.chkLogToFile.Active ? this.txtLogPath.Text : string.Empty;

        connectionToSave.Scp.UseSshAuthenticationAgent = this.chkUseSshAuthenticationAgent.Active;
        connectionToSave.Scp.ShowLocalFiles = this.chkShowLocalFiles.Active;
        connectionToSave.Scp.LocalPath = this.txtLocalPath.Text;

        connectionToSave.Scp.ServerType = this.ServerType;
        connectionToSave.Scp.AlgorithmSupportMode = this.AlgorithmSupportMode;
        // Only the Custom mode stores the lists taken from the algorithm dialog. Any other mode
        // saves empty lists.
        if (connectionToSave.Scp.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Custom)
        {
            connectionToSave.Scp.SshAlgorithmCipherList = this.sshAlgorithmLists.Ciphers;
            connectionToSave.Scp.SshAlgorithmHostKeyList = this.sshAlgorithmLists.HostKeys;
            connectionToSave.Scp.SshAlgorithmKexList = this.sshAlgorithmLists.Kex;
            connectionToSave.Scp.SshAlgorithmMacList = this.sshAlgorithmLists.Macs;
        }
        else
        {
            connectionToSave.Scp.SshAlgorithmCipherList = string.Empty;
            connectionToSave.Scp.SshAlgorithmHostKeyList = string.Empty;
            connectionToSave.Scp.SshAlgorithmKexList = string.Empty;
            connectionToSave.Scp.SshAlgorithmMacList = string.Empty;
        }

        var sshGatewayList = new List<SSHGateway>();
        // Walks the store in its current row order, so moves made with the up and down buttons
        // become the saved gateway order. Returning false from the callback tells GTK to keep
        // going to the next row.
        this.storeSSHGateway.Foreach((model, path, iter) =>
        {
            sshGatewayList.Add((SSHGateway)model.GetValue(iter, COLUMN_STORESSH_VALUE));
            return false;
        });

        // Gateways count as used only if the checkbox is on and at least one row exists. For
        // example, checked with no rows saves UseSSHGateway false and an empty array, never null.
        connectionToSave.Scp.UseSSHGateway = this.chkUseSSHGateway.Active && sshGatewayList.Count > 0;
        connectionToSave.Scp.SSHGateways = connectionToSave.Scp.UseSSHGateway ? sshGatewayList.ToArray() : Array.Empty<SSHGateway>();

        return true;
    }

    private void LoadSettings(Connection connection)
    {
        // An FTP connection gets a new Scp object built from its Ftp settings before any control
        // is filled, so the reads below use the converted values.
        if (connection.ConnectionType == (Daldevel.RemoteDesktopManager.ConnectionType.Ftp))
        {
            // Migrate FTP to native SCP
            connection.Scp = connection.Ftp.ToScpConnection();
        }

        this.txtHost.Text = connection.Scp.Host;
        this.portSelectorButton.Port = connection.Scp.Port;
        this.txtUsername.Text = connection.Scp.UserName;
        this.txtPassword.Password = connection.Scp.Password;
        this.txtOTPPromptString.Text = connection.Scp.ExpectedOTPPrompt;
        this.txtShell.Text = connection.Scp.Shell;
        this.lblPasswordAgoValue.Text = connection.PasswordAgoLabel;
        // The "password age" label shows only when a password was loaded.
        this.lblPasswordAgoValue.Visible = !string.IsNullOrEmpty(this.txtPassword.Password);
        this.chkAlwaysAskPassword.Active = connection.Scp.AlwaysAskForPassword;
        this.txtStartingLocation.Text = connection.Scp.Directory;
        this.chkShowFilesInTreeView.Active = connection.Scp.ShowFilesInTreeView;
        this.chkShowHiddenFiles.Active = connection.Scp.ShowHiddenFiles;

        this.chkUseProxy.Active = connection.Scp.UseProxy;
        this.txtProxyUrl.Text = connection.Scp.ProxyUrl;
        this.chkBypassProxyOnLocal.Active = connection.Scp.ProxyBypassOnLocal;
        this.proxyPortSelectorButton.Port = connection.Scp.ProxyPort;
        this.txtProxyUserName.Text = connection.Scp.ProxyUserName;
        this.txtProxyDomain.Text = connection.Scp.ProxyDomain;
        this.txtProxyPassword.Password = connection.Scp.ProxyPassword;

        // Converts the Scp key fields into a DataPrivateKey, keeping only the fields that matter
        // for the stored key type, before handing it to the key editor.
        this.privateKeySettingsView.LoadPrivateKey(this.ToDataPrivateKey(connection), this.Connection);

        this.chkShowLogs.Active = connection.Scp.ShowLogs;
        this.numVerbose.Value = connection.Scp.VerboseLevel;
        this.chkLogToFile.Active = connection.Scp.LogToFile;
        this.txtLogPath.Text = connection.Scp.LogPath;

        this.chkUseSshAuthenticationAgent.Active = connection.Scp.UseSshAuthenticationAgent;

        // Fills each combo with localized enum values; the predicate picks the row that matches
        // the saved value. The getters above then read that value back from column 1.
        this.cbAlgorithmSupportMode.PopulateLocalized<TerminalAlgorithmSupportMode>(value => value == connection.Scp.AlgorithmSupportMode, null);
        this.cbProxyType.PopulateLocalized<ProxyTunnelType>(value => value == connection.Scp.ProxyType, null);
        this.chkShowLocalFiles.Active = connection.Scp.ShowLocalFiles;
        this.txtLocalPath.Text = connection.Scp.LocalPath;

        // The server type combo also receives a one-element array holding DefaultWindows1252 as
        // its second argument.
        this.cbServerType.PopulateLocalized<ProtocolsServerType>(value => value == connection.Scp.ServerType, new[] { ProtocolsServerType.DefaultWindows1252 });

        this.chkUseSSHGateway.Active = connection.Scp.UseSSHGateway;
        // The gateway store is cleared and refilled only when gateways are in use. A null or empty
        // gateway array leaves the store empty.
        if (connection.Scp.UseSSHGateway)
        {
            this.storeSSHGateway.Clear();
            if(!connection.Scp.SSHGateways.IsNullOrEmpty())
            {
                foreach (var gateway in connection.Scp.SSHGateways)
                {
                    // Host and port go into the display columns, and the gateway object itself
                    // goes into COLUMN_STORESSH_VALUE for GetCurrentSSHGateway and
                    // SaveInConnection.
                    this.storeSSHGateway.AppendValues(gateway.Host, gateway.Port, gateway);
                }
            }
        }

        // Keeps the saved lists in memory so the algorithm dialog opens with them and
        // SaveInConnection can write them back unchanged.
        this.sshAlgorithmLists = (
            Ciphers: connection.Scp.SshAlgorithmCipherList,
            HostKeys: connection.Scp.SshAlgorithmHostKeyList,
            Kex: connection.Scp.SshAlgorithmKexList,
            Macs: connection.Scp.SshAlgorithmMacList);

        // Clearing the flag has to come before the call below, or SetControlStates would return
        // early and leave the controls in their builder state.
        if (this.isLoading)
        {
            this.isLoading = false;
        }

        this.SetControlStates();
    }

    private void SetControlStates()
    {
        if (this.isLoading)
        {
            return;
        }

        // Chained assignments give the label, entry and button one shared sensitivity: enabled
        // only when the host does not come from the repository.
        this.lblHost.Sensitive = (this.txtHost.Sensitive = (this.butHost.Sensitive = !this.UseHostRepository));

        this.lblUserName.Sensitive = (this.txtUsername.Sensitive = !this.UseCredentialRepository);

        // The password controls are enabled only when all three hold: credentials are not from the
        // repository, the data source allows shared passwords, and "always ask for password" is
        // off.
        this.lblPassword.Sensitive = (this.txtPassword.Sensitive = (this.butShowPassword.Sensitive = (this.butPasswordGen.Sensitive = (!this.UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword && !this.chkAlwaysAskPassword.Active))));

        this.chkAlwaysAskPassword.Sensitive = !this.UseCredentialRepository;

        this.imgUseSSH.Visible = this.chkUseSshAuthenticationAgent.Active;

        this.lblLocalPath.Sensitive = this.txtLocalPath.Sensitive = this.chkShowLocalFiles.Active;
        this.butBrowse.Sensitive = this.chkShowLocalFiles.Active;

        // Verbosity and log-to-file are usable only while show-logs is checked.
        this.lblVerbose.Sensitive = this.numVerbose.Sensitive = this.chkLogToFile.Sensitive = this.chkShowLogs.Active;
        // The log path controls need log-to-file to be both enabled and checked. Turning show-logs
        // off therefore disables them too, even if log-to-file stays checked.
        this.txtLogPath.Sensitive = this.butBrowseLogPath.Sensitive = this.chkLogToFile.Sensitive && this.chkLogToFile.Active;

        // Shows or hides every widget in the proxy size group together with the proxy checkbox.
        this.sgProxy.Widgets.ForEach(widget => widget.Visible = this.chkUseProxy.Active);

        // The algorithm settings button is shown only in Custom mode, since only that mode saves
        // the lists.
        this.butAlgorithmSupportSettings.Visible = this.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Custom;
        this.frmSSHGatewayList.Sensitive = this.chkUseSSHGateway.Active;
        // With no gateway row selected, all four gateway buttons are disabled and the method ends
        // here.
        if(!this.tvSSHGateway.Selection.GetSelected(out TreeIter iter))
        {
            this.butEditSSHGateway.Sensitive = false;
            this.butDeleteSSHGateway.Sensitive = false;
            this.butMoveUpSSHGateway.Sensitive = false;
            this.butMoveDownSSHGateway.Sensitive = false;
            return;
        }

        this.butEditSSHGateway.Sensitive = true;
        this.butDeleteSSHGateway.Sensitive = true;

        // IterPrevious and IterNext move the iterator they are given, so each check starts from a
        // fresh copy of the selected iterator. The first row gets no "up" button and the last row
        // gets no "down" button.
        var tmpItr = iter;
        var currentValueIsPreviousObject = this.storeSSHGateway.IterPrevious(ref tmpItr);
        tmpItr = iter;
        var currentValueIsNextObject = this.storeSSHGateway.IterNext(ref tmpItr);

        this.butMoveUpSSHGateway.Sensitive = currentValueIsPreviousObject;
        this.butMoveDownSSHGateway.Sensitive = currentValueIsNextObject;
    }

    private SSHGateway GetCurrentSSHGateway()
    {
        if (!this.tvSSHGateway.Selection.GetSelected(out TreeIter iter))
        {
            return null;
        }

        // Column 2 is the same column as COLUMN_STORESSH_VALUE. The "as" cast returns null if the
        // cell does not hold a gateway.
        return this.storeSSHGateway.GetValue(iter, 2) as SSHGateway;
    }

    private void OnAddSSHGateway(object sender, EventArgs args)
    {
        // The dialog starts from an empty gateway, and the new row is added only when the dialog
        // ends with Ok.
        var subWindow = new EditSSHGatewayWindow(new SSHGateway(), this.Connection);
        try
        {
            // On cancel, the return still passes through finally, so the dialog is disposed, but
            // the SetControlStates call after the try block is skipped.
            if (subWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            var gateway = subWindow.GetSSHGateway();
            this.storeSSHGateway.AppendValues(gateway.Host, gateway.Port, gateway);
        }
        finally
        {
            subWindow.Dispose();
        }
        this.SetControlStates();
    }

    private void OnEditSSHGateway(object sender, EventArgs args)
    {
        // With no selection there is nothing to edit, so no dialog opens.
        var gateway = this.GetCurrentSSHGateway();
        if (gateway == null)
        {
            return;
        }

        var subWindow = new EditSSHGatewayWindow(gateway, this.Connection);
        try
        {
            if (subWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            var result = subWindow.GetSSHGateway();
            // The selection is read again to find the row to update, since GetCurrentSSHGateway
            // returned only the object.
            this.tvSSHGateway.Selection.GetSelected(out TreeIter iter);
            // Rewrites all three columns, so the host and port shown stay in step with the edited
            // gateway object.
            this.storeSSHGateway.SetValues(iter, result.Host, result.Port, result);
        }
        finally
        {
            subWindow.Dispose();
        }
        this.SetControlStates();
    }

    private void OnDeleteSSHGateway(object sender, EventArgs args)
    {
        if (!this.tvSSHGateway.Selection.GetSelected(out TreeIter iter))
        {
            return;
        }

        // Only rows that hold a gateway object can be deleted, and only after the user answers Yes
        // to the confirmation.
        if (this.storeSSHGateway.GetValue(iter, 2) is not SSHGateway)
        {
            return;
        }

        if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) != System.Windows.Forms.DialogResult.Yes)
        {
            return;
        }

        // Remove updates iter by ref. The follow-up SetControlStates then sees the new selection,
        // or none, and sets the buttons to match.
        this.storeSSHGateway.Remove(ref iter);
        this.SetControlStates();
    }

    private void OnMoveDownSSHGateway(object sender, EventArgs args)
    {
        if (!this.tvSSHGateway.Selection.GetSelected(out TreeIter iter))
        {
            return;
        }

        // SetControlStates makes this button usable only when a next row exists, so nextIter names
        // a real row when the handler runs.
        var nextIter = iter;
        this.storeSSHGateway.IterNext(ref nextIter);

        this.storeSSHGateway.MoveAfter(iter, nextIter);

        this.SetControlStates();
    }

    private void OnMoveUpSSHGateway(object sender, EventArgs args)
    {
        if (!this.tvSSHGateway.Selection.GetSelected(out TreeIter iter))
        {
            return;
        }

        // The up button is usable only when a previous row exists, so previousIter points at the
        // row above the selected one.
        var previousIter = iter;
        this.storeSSHGateway.IterPrevious(ref previousIter);

        this.storeSSHGateway.MoveBefore(iter, previousIter);

        this.SetControlStates();
    }

    private void OnSSHGatewaySelectionChanged(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnAlgorithmSupportChanged(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnAlgorithmSupportSettings(object sender, EventArgs args)
    {
        // The dialog opens with the in-memory lists. They are replaced with its result only on Ok;
        // cancelling keeps the earlier lists.
        var subWindow = new TerminalAlgorithmSupportSettingsWindow();
        try
        {
            subWindow.LoadConnectionInControls(this.sshAlgorithmLists.Ciphers, this.sshAlgorithmLists.HostKeys, this.sshAlgorithmLists.Kex, this.sshAlgorithmLists.Macs);

            if (subWindow.Run() == (int)ResponseType.Ok)
            {
                this.sshAlgorithmLists = subWindow.SaveConnectionFromControls();
            }
        }
        finally
        {
            subWindow.Dispose();
        }
    }

    private void OnAlwaysAskPassword(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnBrowse(object sender, EventArgs args)
    {
        // The picker starts at the current local path. An empty or null result keeps the old text.
        UIManager.ShowSelectFolder(folder =>
        {
            if (string.IsNullOrEmpty(folder))
            {
                return;
            }

            this.txtLocalPath.Text = folder;
        }, this.txtLocalPath.Text);
    }

    private void OnBrowseLogPath(object sender, EventArgs args)
    {
        // Only the first returned file name is used; a null or empty list, or an empty first name,
        // keeps the old path.
        UIManager.ShowOpenPanel(FilterConsts.LOG_FILTER, false, filenames =>
        {
            if (filenames.IsNullOrEmpty() || string.IsNullOrEmpty(filenames[0]))
            {
                return;
            }

            this.txtLogPath.Text = filenames[0];
        }, this.txtLogPath.Text);
    }

    private void OnBypassProxyOnLocal(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnLogToFile(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnUseProxy(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnShowLocalFiles(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnShowLogs(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnShowFilesInTreeView(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnShowHiddenFiles(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnUseSSHAuthenticationAgent(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnUseSSHGateway(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void ShowPasswordGenerator(object sender, EventArgs args)
    {
        // An empty or null result from the generator keeps the existing password.
        var password = UIManager.ShowPasswordGenerator(true);
        this.txtPassword.Password = !string.IsNullOrEmpty(password) ? password : this.txtPassword.Password;
        this.SetControlStates();
    }

    private void ShowProxyPasswordGenerator(object sender, EventArgs args)
    {
        // Same rule as the main password: the proxy password changes only when the generator
        // returns text.
        var password = UIManager.ShowPasswordGenerator(true);
        this.txtProxyPassword.Password = !string.IsNullOrEmpty(password) ? password : this.txtProxyPassword.Password;
        this.SetControlStates();
    }

    private DataPrivateKey ToDataPrivateKey(Connection connection)
    {
        // Every branch sets each field that matters for its key type and clears the others. A type
        // not listed in the switch keeps only its type and an empty passphrase.
        var result = new DataPrivateKey
        {
            PrivateKeyPassPhrase = string.Empty,
            PrivateKeyType = connection.Scp.PrivateKeyType
        };

        switch (result.PrivateKeyType)
        {
            case PrivateKeyType.None:
                result.PrivateKeyType = PrivateKeyType.None;
                result.PrivateKeyConnectionID = string.Empty;
                result.PrivateKeySearchString = string.Empty;
                result.PrivateKeyFileName = string.Empty;
                result.PrivateKeyData = string.Empty;
                result.PrivateKeyPassPhrase = string.Empty;
                break;

            case PrivateKeyType.File:
                result.PrivateKeyType = PrivateKeyType.File;
                result.PrivateKeyConnectionID = string.Empty;
                result.PrivateKeySearchString = string.Empty;
                result.PrivateKeyFileName = connection.Scp.PrivateKeyFileName;
                result.PrivateKeyData = string.Empty;
                result.PrivateKeyPromptForPassPhrase = connection.Scp.PrivateKeyPromptForPassPhrase;
                // The stored passphrase is passed on only when the key does not prompt for it.
                // With prompting on, the passphrase is left empty.
                result.PrivateKeyPassPhrase = !connection.Scp.PrivateKeyPromptForPassPhrase ? connection.Scp.PrivateKeyPassPhrase : string.Empty;
                break;

            case PrivateKeyType.Data:
                result.PrivateKeyType = PrivateKeyType.Data;
                result.PrivateKeyConnectionID = string.Empty;
                result.PrivateKeySearchString = string.Empty;
                result.PrivateKeyFileName = connection.Scp.PrivateKeyFileName;
                result.PrivateKeyData = connection.Scp.PrivateKeyData;
                result.PrivateKeyPromptForPassPhrase = connection.Scp.PrivateKeyPromptForPassPhrase;
                result.PrivateKeyPassPhrase = !connection.Scp.PrivateKeyPromptForPassPhrase ? connection.Scp.PrivateKeyPassPhrase : string.Empty;
                break;

            case PrivateKeyType.Link:
                result.PrivateKeyType = PrivateKeyType.Link;
                // Link and PrivateVault take the key connection ID from the connection itself, not
                // from its Scp settings.
                result.PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
                result.PrivateKeySearchString = string.Empty;
                result.PrivateKeyFileName = string.Empty;
                result.PrivateKeyData = string.Empty;
                result.PrivateKeyPassPhrase = string.Empty;
                break;

            case PrivateKeyType.MyDefault:
                result.PrivateKeyType = PrivateKeyType.MyDefault;
                result.PrivateKeyConnectionID = string.Empty;
                result.PrivateKeySearchString = string.Empty;
                result.PrivateKeyFileName = string.Empty;
                result.PrivateKeyData = string.Empty;
                result.PrivateKeyPassPhrase = string.Empty;
                break;

            case PrivateKeyType.PrivateVault:
                result.PrivateKeyType = PrivateKeyType.PrivateVault;
                result.PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
                result.PrivateKeySearchString = string.Empty;
                result.PrivateKeyFileName = string.Empty;
                result.PrivateKeyData = string.Empty;
                result.PrivateKeyPassPhrase = string.Empty;
                break;

            case PrivateKeyType.IdentityFromSearch:
                result.PrivateKeyType = PrivateKeyType.IdentityFromSearch;
                result.PrivateKeyConnectionID = string.Empty;
                // IdentityFromSearch carries only the connection-level search string, with no
                // file, data or passphrase.
                result.PrivateKeySearchString = connection.PrivateKeySearchString;
                result.PrivateKeyFileName = string.Empty;
                result.PrivateKeyData = string.Empty;
                result.PrivateKeyPassPhrase = string.Empty;
                break;
        }

        return result;
    }

    /// <summary>
    /// Inverse of ToDataPrivateKey. The connection ID and search string are written to the
    /// connection, and the rest goes to its Scp settings. Fields that the editor left empty
    /// overwrite old values, so a type change leaves nothing stale behind.
    /// </summary>
    private void SavePrivateKey(DataPrivateKey privateKey, Connection connection)
    {
        connection.PrivateKeyConnectionID = privateKey.PrivateKeyConnectionID;
        connection.PrivateKeySearchString = privateKey.PrivateKeySearchString;
        connection.Scp.PrivateKeyType = privateKey.PrivateKeyType;
        connection.Scp.PrivateKeyPassPhrase = privateKey.PrivateKeyPassPhrase;
        connection.Scp.PrivateKeyPromptForPassPhrase = privateKey.PrivateKeyPromptForPassPhrase;
        connection.Scp.PrivateKeyFileName = privateKey.PrivateKeyFileName;
        connection.Scp.PrivateKeyData = privateKey.PrivateKeyData;
    }
}
