/*
 * Edits the SCP settings of a connection in a GTK form. The constructor adds the port selectors,
 * private key view and password wrappers into placeholders from the builder, then LoadSettings
 * copies connection.Scp into the controls. Each toggle or selection handler calls
 * SetControlStates, which works out which controls are enabled or visible from the check boxes and
 * the host and credential repository flags. SaveInConnection validates the host and writes the
 * controls back into a Connection. SSH gateways live in a ListStore until saved, and the four SSH
 * algorithm lists live in a tuple field edited through a separate window.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Widgets;
using Client.Windows;
using Client.Windows.Select;
using GLib;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Client.Views.Connections.ConnectionSettings.FileBrowser;

/// <summary>
/// The attribute ties this view to NativeScpConnectionTypeDescriptor. IOptionChangeAware lets the
/// editor push host and credential source changes in through OptionChanged.
/// </summary>
[EditorForTypeDescriptor(typeof(NativeScpConnectionTypeDescriptor))]
public class NativeSCPConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
{
    // ReSharper disable ArrangeTypeMemberModifiers
#pragma warning disable CS0169
#pragma warning disable CS0414
#pragma warning disable CS0649
    // ReSharper restore ArrangeTypeMemberModifiers

    [Builder.Object] private readonly Grid gridGeneral;
    [Builder.Object] private readonly Box boxPortSelector;
    [Builder.Object] private readonly Button butHost;
    [Builder.Object] private readonly Button butShowPassword;
    [Builder.Object] private readonly Button butPasswordGen;
    [Builder.Object] private readonly Button butPort;

    [Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
    [Builder.Object] private readonly CheckButton chkSendEmptyPassword;
    [Builder.Object] private readonly CheckButton chkShowFilesInTreeView;
    [Builder.Object] private readonly CheckButton chkShowHiddenFiles;

    [Builder.Object] private readonly Entry txtHost;
    [Builder.Object] private readonly Entry txtOTPPromptString;
    [Builder.Object] private readonly Entry txtShell;
    [Builder.Object] private readonly Entry txtStartingLocation;
    [Builder.Object] private readonly Entry txtUsername;

    [Builder.Object] private readonly Label lblHost;
    [Builder.Object] private readonly Label lblPasswordAgoValue;
    [Builder.Object] private readonly Label lblPassword;
    [Builder.Object] private readonly Label lblUserName;

    [Builder.Object] private readonly PasswordStrength txtPasswordStrength;

    [Builder.Object] private readonly Grid gridPrivateKey;

    [Builder.Object] private readonly Grid gridProxy;
    [Builder.Object] private readonly Box boxPortSelectorProxy;
    [Builder.Object] private readonly Button butProxyPort;
    [Builder.Object] private readonly CheckButton chkBypassProxyOnLocal;
    [Builder.Object] private readonly CheckButton chkUseProxy;
    [Builder.Object] private readonly ComboBox cbProxyType;
    [Builder.Object] private readonly Entry txtProxyUrl;
    [Builder.Object] private readonly Entry txtProxyUserName;
    [Builder.Object] private readonly Entry txtProxyDomain;
    /// <summary>
    /// Size group for the proxy detail widgets, which SetControlStates shows or hides together
    /// according to chkUseProxy.
    /// </summary>
    [Builder.Object] private readonly SizeGroup sgProxy;
    [Builder.Object] private readonly PasswordStrength txtProxyPasswordStrength;

    [Builder.Object] private readonly Grid gridSSH;
    [Builder.Object] private readonly Frame frmSSHGatewayList;
    [Builder.Object] private readonly Button butEditSSHGateway;
    [Builder.Object] private readonly Button butDeleteSSHGateway;
    [Builder.Object] private readonly Button butMoveUpSSHGateway;
    [Builder.Object] private readonly Button butMoveDownSSHGateway;
    [Builder.Object] private readonly CheckButton chkUseSSHGateway;
    /// <summary>
    /// Each gateway row holds the host, the port and the SSHGateway object itself. The object is
    /// the value read back when saving or editing.
    /// </summary>
    [Builder.Object] private readonly ListStore storeSSHGateway;
    [Builder.Object] private readonly TreeView tvSSHGateway;

    [Builder.Object] private readonly Grid gridAdvanced;
    [Builder.Object] private readonly Button butBrowse;
    [Builder.Object] private readonly Button butBrowseLogPath;
    [Builder.Object] private readonly Button butAlgorithmSupportSettings;
    [Builder.Object] private readonly CheckButton chkLogToFile;
    [Builder.Object] private readonly CheckButton chkShowLocalFiles;
    [Builder.Object] private readonly CheckButton chkShowLogs;
    [Builder.Object] private readonly CheckButton chkUseSshAuthenticationAgent;
    [Builder.Object] private readonly ComboBox cbAlgorithmSupportMode;
    [Builder.Object] private readonly ComboBox cbServerType;
    [Builder.Object] private readonly Entry txtLocalPath;
    [Builder.Object] private readonly Entry txtLogPath;
    [Builder.Object] private readonly Label lblLocalPath;
    [Builder.Object] private readonly Image imgUseSSH;
    [Builder.Object] private readonly Label lblVerbose;
    [Builder.Object] private readonly SpinButton numVerbose;

    /// <summary>
    /// Wrappers built in the constructor around builder-owned widgets rather than bound as builder
    /// fields.
    /// </summary>
    private readonly PasswordEntry txtPassword;
    private readonly PasswordEntry txtProxyPassword;
    private readonly PrivateKeySettingsView privateKeySettingsView;
    private readonly PortSelectorButton portSelectorButton;
    private readonly PortSelectorButton proxyPortSelectorButton;
    // ReSharper restore ArrangeTypeMemberModifiers

    private const int DEFAULT_PORT = 22;
    private const int DEFAULT_PROXY_PORT = 80;
    /// <summary>
    /// Column of the combo box models from which the three enum getters read and cast the selected
    /// value.
    /// </summary>
    private const int COLUMN_COMBOBOX_VALUE = 1;
    /// <summary>
    /// Rows are appended as (Host, Port, gateway), so the gateway object sits at index 2.
    /// </summary>
    private const int COLUMN_STORESSH_VALUE = 2;
    /// <summary>
    /// Starts true so that SetControlStates does nothing while LoadSettings fills the controls. If
    /// setting a check box raises its toggled handler during loading, the refresh returns at once
    /// and nothing is computed from half-loaded state.
    /// </summary>
    private bool isLoading = true;

    /// <summary>
    /// Working copy of the cipher, host key, key exchange and MAC lists. LoadSettings fills it,
    /// OnAlgorithmSupportSettings replaces it on OK, and SaveInConnection writes it only in Custom
    /// mode.
    /// </summary>
    private (string Cipher, string HostKey, string Kex, string Mac) sshAlgorithmLists;

    public NativeSCPConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
        : base(engine, connection, connectionEditMode)
    {
        // The port selector starts at 22 and goes into a placeholder box from the builder. The
        // proxy selector below starts at 80.
        portSelectorButton = new PortSelectorButton(DEFAULT_PORT);
        boxPortSelector.Add(portSelectorButton);

        proxyPortSelectorButton = new PortSelectorButton(DEFAULT_PROXY_PORT);
        boxPortSelectorProxy.Add(proxyPortSelectorButton);

        privateKeySettingsView = new PrivateKeySettingsView(Engine);
        gridPrivateKey.Add(privateKeySettingsView);

        // Ties the password entry to its show-password button, both fetched from the builder by
        // name, and attaches the connection being edited.
        txtPassword = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtPassword)), new PasswordVisibilityButton(Builder.GetRawOwnedObject(nameof(butShowPassword))))
        {
            TouchConnection = Connection,
        };

        // The proxy show-password button is fetched by its literal builder name because it has no
        // field of its own.
        txtProxyPassword = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtProxyPassword)), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butProxyShowPassword")));

        // Links each strength meter to the entry whose password it rates.
        txtPasswordStrength.PasswordEntry = txtPassword;
        txtProxyPasswordStrength.PasswordEntry = txtProxyPassword;

        // Runs last because it writes into every control created above, including the private key
        // view.
        LoadSettings(connection);
    }

    /// <summary>
    /// Returns the enum stored in the value column of the active row, or Default when no row is
    /// active. The proxy and server type getters below follow the same pattern, with None as their
    /// fallback.
    /// </summary>
    private TerminalAlgorithmSupportMode AlgorithmSupportMode => cbAlgorithmSupportMode.GetActiveIter(out var iter) ? (TerminalAlgorithmSupportMode)cbAlgorithmSupportMode.Model.GetValue(iter, COLUMN_COMBOBOX_VALUE) : TerminalAlgorithmSupportMode.Default;

    private ProxyTunnelType ProxyType => cbProxyType.GetActiveIter(out var iter) ? (ProxyTunnelType)cbProxyType.Model.GetValue(iter, COLUMN_COMBOBOX_VALUE) : ProxyTunnelType.None;

    private ProtocolsServerType ServerType => cbServerType.GetActiveIter(out var iter) ? (ProtocolsServerType)cbServerType.Model.GetValue(iter, COLUMN_COMBOBOX_VALUE) : ProtocolsServerType.None;

    /// <summary>
    /// Any optionName other than the two handled here is ignored, as is a value that is not of the
    /// expected enum type.
    /// </summary>
    public void OptionChanged(string optionName, object option)
    {
        if (optionName == "CredentialConnectionID")
        {
            if (option is CredentialSourceMode credentialMode)
            {
                // Any credential source other than None counts as using the repository, which
                // disables the username, the password and the always-ask check box.
                UseCredentialRepository = credentialMode != CredentialSourceMode.None;
                SetControlStates();
            }
        }
        else if (optionName == "UseHostRepository")
        {
            if (option is HostSourceMode hostSourceMode)
            {
                // Both branches refresh the controls. DataSource and every other non-None mode set
                // UseHostRepository to true, and only None sets it to false.
                if (hostSourceMode == HostSourceMode.DataSource)
                {
                    UseHostRepository = true;
                    SetControlStates();
                }
                else
                {
                    UseHostRepository = hostSourceMode != HostSourceMode.None;
                    SetControlStates();
                }
            }
        }
    }

    /// <summary>
    /// Returns false only when the host check fails. Otherwise it returns true after writing the
    /// controls into connectionToSave.
    /// </summary>
    public override bool SaveInConnection(Connection connectionToSave)
    {
        // The host is required only while its entry is editable and the host does not come from a
        // repository.
        if (string.IsNullOrWhiteSpace(txtHost.Text) && txtHost.Sensitive && !UseHostRepository)
        {
            UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
            return false;
        }

        // An embedded FTP connection is saved as SCP, matching LoadSettings, which converted its
        // FTP settings into Scp.
        if (connectionToSave.ConnectionType == ConnectionType.EmbeddedFtp)
        {
            connectionToSave.ConnectionType = ConnectionType.Scp;
        }
        else if (connectionToSave.ConnectionType != ConnectionType.Scp)
        {
            // For any other connection type, only this set of SCP fields is reset before
            // returning. Proxy, private key, gateway and algorithm fields are left as they are.
            connectionToSave.Scp.Host = string.Empty;
            connectionToSave.Scp.UserName = string.Empty;
            connectionToSave.Scp.Password = string.Empty;
            connectionToSave.Scp.AlwaysAskForPassword = false;
            connectionToSave.Scp.SendEmptyPassword = false;
            connectionToSave.Scp.Directory = string.Empty;
            connectionToSave.Scp.ShowFilesInTreeView = false;
            connectionToSave.Scp.ShowHiddenFiles = false;
            connectionToSave.Scp.ExpectedOTPPrompt = string.Empty;
            connectionToSave.Scp.VerboseLevel = 0;
            connectionToSave.Scp.UseSshAuthenticationAgent = false;
            connectionToSave.Scp.OtherParams = string.Empty;
            
            return true;
        }

        connectionToSave.Scp.Shell = txtShell.Text;
        connectionToSave.Scp.Host = txtHost.Text;
        connectionToSave.Scp.Port = portSelectorButton.Port;
        connectionToSave.Scp.UserName = txtUsername.Text;
        connectionToSave.Scp.Password = txtPassword.Password;
        // The two password options exclude each other on save. If both boxes are checked, the
        // first evaluates to true && … && !true and the second to true && !true, so both are
        // stored as false. Always-ask is also false whenever the credential repository is in use.
        connectionToSave.Scp.AlwaysAskForPassword = chkAlwaysAskPassword.Active && !UseCredentialRepository && !chkSendEmptyPassword.Active;
        connectionToSave.Scp.SendEmptyPassword = chkSendEmptyPassword.Active && !chkAlwaysAskPassword.Active;
        connectionToSave.Scp.Directory = txtStartingLocation.Text;
        connectionToSave.Scp.ShowFilesInTreeView = chkShowFilesInTreeView.Active;
        connectionToSave.Scp.ShowHiddenFiles = chkShowHiddenFiles.Active;
        connectionToSave.Scp.ExpectedOTPPrompt = txtOTPPromptString.Text;
        connectionToSave.Scp.UseProxy = chkUseProxy.Active;

        // Proxy details are stored only while the proxy is enabled. Otherwise they are reset to
        // empty values, no proxy type and port 80.
        if (chkUseProxy.Active)
        {
            connectionToSave.Scp.ProxyUrl = txtProxyUrl.Text;
            connectionToSave.Scp.ProxyType = ProxyType;
            connectionToSave.Scp.ProxyPort = proxyPortSelectorButton.Port;
            connectionToSave.Scp.ProxyBypassOnLocal = chkBypassProxyOnLocal.Active;
            connectionToSave.Scp.ProxyUserName = txtProxyUserName.Text;
            connectionToSave.Scp.ProxyDomain = txtProxyDomain.Text;
            connectionToSave.Scp.ProxyPassword = txtProxyPassword.Password;
        }
        else
        {
            connectionToSave.Scp.ProxyUrl = null;
            connectionToSave.Scp.ProxyType = ProxyTunnelType.None;
            connectionToSave.Scp.ProxyPort = DEFAULT_PROXY_PORT;
            connectionToSave.Scp.ProxyBypassOnLocal = false;
            connectionToSave.Scp.ProxyUserName = string.Empty;
            connectionToSave.Scp.ProxyDomain = string.Empty;
            connectionToSave.Scp.ProxyPassword = string.Empty;
        }

        // Copies the key chosen in the child view into the connection before the remaining SCP
        // fields.
        SavePrivateKey(privateKeySettingsView.PrivateKey, connectionToSave);

        // These two checks align the controls as well as the saved values. With ShowLogs on and
        // verbosity 0, ShowLogs becomes false. With ShowLogs off and verbosity 3, the verbosity
        // becomes 0.
        if (numVerbose.Value == 0)
        {
            chkShowLogs.Active = false;
        }

        if (!chkShowLogs.Active)
        {
            numVerbose.Value = 0;
        }

        connectionToSave.Scp.ShowLogs = chkShowLogs.Active;
        connectionToSave.Scp.VerboseLevel = numVerbose.ValueAsInt;
        connectionToSave.Scp.LogToFile = chkLogToFile.Active;
        // The log path is kept only when logging to file is on; otherwise it is saved as empty.
        connectionToSave.Scp.LogPath = chkLogToFile.Active ? txtLogPath.Text : string.Empty;
        connectionToSave.Scp.UseSshAuthenticationAgent = chkUseSshAuthenticationAgent.Active;
        connectionToSave.Scp.ShowLocalFiles = chkShowLocalFiles.Active;
        connectionToSave.Scp.LocalPath = txtLocalPath.Text;
        connectionToSave.Scp.ServerType = ServerType;
        connectionToSave.Scp.AlgorithmSupportMode = AlgorithmSupportMode;

        // Custom lists are persisted only in Custom mode. Any other mode stores empty lists even
        // if the tuple holds values.
        if (connectionToSave.Scp.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Custom)
        {
            connectionToSave.Scp.SshAlgorithmCipherList = sshAlgorithmLists.Cipher;
            connectionToSave.Scp.SshAlgorithmHostKeyList = sshAlgorithmLists.HostKey;
            connectionToSave.Scp.SshAlgorithmKexList = sshAlgorithmLists.Kex;
            connectionToSave.Scp.SshAlgorithmMacList = sshAlgorithmLists.Mac;
        }
        else
        {
            connectionToSave.Scp.SshAlgorithmCipherList = string.Empty;
            connectionToSave.Scp.SshAlgorithmHostKeyList = string.Empty;
            connectionToSave.Scp.SshAlgorithmKexList = string.Empty;
            connectionToSave.Scp.SshAlgorithmMacList = string.Empty;
        }

        var sshGatewayList = new List<SSHGateway>();
        // Collects the gateways in their displayed order. Returning false from the callback tells
        // Foreach to keep going to the next row.
        storeSSHGateway.Foreach((model, path, iter) =>
        {
            sshGatewayList.Add((SSHGateway)model.GetValue(iter, COLUMN_STORESSH_VALUE));
            return false;
        });

        // An empty list with the box checked saves UseSSHGateway as false and an empty array.
        connectionToSave.Scp.UseSSHGateway = chkUseSSHGateway.Active && sshGatewayList.Count > 0;
        connectionToSave.Scp.SSHGateways = connectionToSave.Scp.UseSSHGateway ? sshGatewayList.ToArray() : [];

        return true;
    }

    private void LoadSettings(Connection connection)
    {
        // Replaces connection.Scp with a conversion of the FTP settings, which changes the passed
        // connection before any field is read.
        if (connection.ConnectionType == ConnectionType.EmbeddedFtp)
        {
            connection.Scp = connection.Ftp.ToScpConnection();
        }
        txtHost.Text = connection.Scp.Host;
        portSelectorButton.Port = connection.Scp.Port;
        txtUsername.Text = connection.Scp.UserName;
        txtPassword.Password = connection.Scp.Password;
        txtOTPPromptString.Text = connection.Scp.ExpectedOTPPrompt;
        txtShell.Text = connection.Scp.Shell;

        lblPasswordAgoValue.Text = connection.PasswordAgoLabel;
        // The password age label is shown only when a password was loaded.
        lblPasswordAgoValue.Visible = !string.IsNullOrEmpty(txtPassword.Password);

        chkAlwaysAskPassword.Active = connection.Scp.AlwaysAskForPassword;
        chkSendEmptyPassword.Active = connection.Scp.SendEmptyPassword;
        txtStartingLocation.Text = connection.Scp.Directory;
        chkShowFilesInTreeView.Active = connection.Scp.ShowFilesInTreeView;
        chkShowHiddenFiles.Active = connection.Scp.ShowHiddenFiles;
        chkUseProxy.Active = connection.Scp.UseProxy;
        txtProxyUrl.Text = connection.Scp.ProxyUrl;
        chkBypassProxyOnLocal.Active = connection.Scp.ProxyBypassOnLocal;
        proxyPortSelectorButton.Port = connection.Scp.ProxyPort;
        txtProxyUserName.Text = connection.Scp.ProxyUserName;
        txtProxyDomain.Text = connection.Scp.ProxyDomain;
        txtProxyPassword.Password = connection.Scp.ProxyPassword;

        privateKeySettingsView.LoadPrivateKey(Engine, ToDataPrivateKey(connection), Connection, false);

        chkShowLogs.Active = connection.Scp.ShowLogs;
        numVerbose.Value = connection.Scp.VerboseLevel;
        chkLogToFile.Active = connection.Scp.LogToFile;
        txtLogPath.Text = connection.Scp.LogPath;
        chkUseSshAuthenticationAgent.Active = connection.Scp.UseSshAuthenticationAgent;
        // Fills each combo box with its localized enum values and selects the entry that matches
        // the stored value.
        cbAlgorithmSupportMode.PopulateLocalized<TerminalAlgorithmSupportMode>(value => value == connection.Scp.AlgorithmSupportMode);
        cbProxyType.PopulateLocalized<ProxyTunnelType>(value => value == connection.Scp.ProxyType);
        chkShowLocalFiles.Active = connection.Scp.ShowLocalFiles;
        txtLocalPath.Text = connection.Scp.LocalPath;
        cbServerType.PopulateLocalized<ProtocolsServerType>(value => value == connection.Scp.ServerType, [ProtocolsServerType.TightVNC]);
        chkUseSSHGateway.Active = connection.Scp.UseSSHGateway;

        // Gateway rows are loaded only when the connection uses gateways. A null or empty array
        // leaves the cleared store empty.
        if (connection.Scp.UseSSHGateway)
        {
            storeSSHGateway.Clear();
            if (!ArrayUtils.IsNullOrEmpty(connection.Scp.SSHGateways))
            {
                foreach (var sshGateway in connection.Scp.SSHGateways)
                {
                    storeSSHGateway.AppendValues(sshGateway.Host, sshGateway.Port, sshGateway);
                }
            }
        }

        // Copies the four stored lists into the working tuple so the algorithm window starts from
        // the saved values.
        sshAlgorithmLists = (connection.Scp.SshAlgorithmCipherList, connection.Scp.SshAlgorithmHostKeyList, connection.Scp.SshAlgorithmKexList, connection.Scp.SshAlgorithmMacList);

        // Clears the flag before the refresh below, so this final call is the first to apply the
        // control states.
        if (isLoading)
        {
            isLoading = false;
        }

        SetControlStates();
    }

    /// <summary>
    /// Recomputes enabled and visible states from the current check boxes, the combo box and the
    /// repository flags. It does nothing while loading.
    /// </summary>
    private void SetControlStates()
    {
        if (isLoading)
        {
            return;
        }

        txtHost.Sensitive = lblHost.Sensitive = butHost.Sensitive = !UseHostRepository;
        txtUsername.Sensitive = lblUserName.Sensitive = !UseCredentialRepository;
        // The password is editable only when credentials are not from the repository, the data
        // source allows shared passwords, and neither always-ask nor send-empty is checked.
        txtPassword.Sensitive = lblPassword.Sensitive = butShowPassword.Sensitive = butPasswordGen.Sensitive = !UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword && !chkAlwaysAskPassword.Active && !chkSendEmptyPassword.Active;

        // Checking either of the two password options disables the other, and always-ask is also
        // disabled while the credential repository is used.
        chkAlwaysAskPassword.Sensitive = !UseCredentialRepository && !chkSendEmptyPassword.Active;
        chkSendEmptyPassword.Sensitive = !chkAlwaysAskPassword.Active;

        imgUseSSH.Visible = chkUseSshAuthenticationAgent.Active;
        txtLocalPath.Sensitive = lblLocalPath.Sensitive = chkShowLocalFiles.Active;
        butBrowse.Sensitive = chkShowLocalFiles.Active;

        // Show-logs gates the verbosity level and log-to-file. The log path then also needs
        // log-to-file to be checked, so it is editable only when both conditions hold.
        numVerbose.Sensitive = lblVerbose.Sensitive = chkLogToFile.Sensitive = chkShowLogs.Active;
        txtLogPath.Sensitive = butBrowseLogPath.Sensitive = chkLogToFile.Sensitive && chkLogToFile.Active;

        sgProxy.Widgets.ForEach(widget => widget.Visible = chkUseProxy.Active);

        butAlgorithmSupportSettings.Visible = AlgorithmSupportMode == TerminalAlgorithmSupportMode.Custom;

        frmSSHGatewayList.Sensitive = chkUseSSHGateway.Active;

        // With no gateway selected, all four list buttons are disabled and the method stops here.
        if (!tvSSHGateway.Selection.GetSelected(out var iter))
        {
            butEditSSHGateway.Sensitive = false;
            butDeleteSSHGateway.Sensitive = false;
            butMoveUpSSHGateway.Sensitive = false;
            butMoveDownSSHGateway.Sensitive = false;
            return;
        }

        // IterPrevious and IterNext move the iterator passed by ref, so copies are used. Their
        // results tell whether a neighbouring row exists. With three rows and the middle one
        // selected, both move buttons are enabled; with the first row, only move down is.
        var moveUpIter = iter;
        var moveDownIter = iter;

        var hasIterPrevious = storeSSHGateway.IterPrevious(ref moveUpIter);
        var hasIterNext = storeSSHGateway.IterNext(ref moveDownIter);

        butEditSSHGateway.Sensitive = true;
        butDeleteSSHGateway.Sensitive = true;
        butMoveUpSSHGateway.Sensitive = hasIterPrevious;
        butMoveDownSSHGateway.Sensitive = hasIterNext;
    }

    /// <summary>
    /// Returns null when nothing is selected or when the row's value column does not hold an
    /// SSHGateway.
    /// </summary>
    private SSHGateway GetCurrentSSHGateway()
    {
        if (!tvSSHGateway.Selection.GetSelected(out var iter))
        {
            return null;
        }

        return storeSSHGateway.GetValue(iter, COLUMN_STORESSH_VALUE) as SSHGateway;
    }

    /// <summary>
    /// Opens the editor on a new gateway and appends a row only when the dialog returns OK. The
    /// window is disposed when the method exits.
    /// </summary>
    private void OnAddSSHGateway(object sender, EventArgs args)
    {
        using var window = new EditSSHGatewayWindow(new SSHGateway(), Connection);

        var response = window.Run();
        if (response != (int)ResponseType.Ok)
        {
            return;
        }

        var sshGateway = window.GetSSHGateway();
        storeSSHGateway.AppendValues(sshGateway.Host, sshGateway.Port, sshGateway);

        SetControlStates();
    }

    /// <summary>
    /// The selected row is looked up again after the dialog closes, and its three columns are
    /// overwritten with the edited gateway.
    /// </summary>
    private void OnEditSSHGateway(object sender, EventArgs args)
    {
        var sshGateway = GetCurrentSSHGateway();

        if (sshGateway is null)
        {
            return;
        }
        
        using var window = new EditSSHGatewayWindow(sshGateway, Connection);

        var response = window.Run();
        if (response != (int)ResponseType.Ok)
        {
            return;
        }

        sshGateway = window.GetSSHGateway();
        tvSSHGateway.Selection.GetSelected(out var iter);
        storeSSHGateway.SetValues(iter, sshGateway.Host, sshGateway.Port, sshGateway);

        SetControlStates();
    }

    /// <summary>
    /// Removes the selected row only if it holds a gateway and the user answers Yes to the warning.
    /// </summary>
    private void OnDeleteSSHGateway(object sender, EventArgs args)
    {
        if (!tvSSHGateway.Selection.GetSelected(out var iter))
        {
            return;
        }

        if (storeSSHGateway.GetValue(iter, COLUMN_STORESSH_VALUE) is not SSHGateway)
        {
            return;
        }

        if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) != DialogResult.Yes)
        {
            return;
        }

        storeSSHGateway.Remove(ref iter);
        SetControlStates();
    }

    /// <summary>
    /// Moves the selected row after its next sibling. SetControlStates then recomputes the move
    /// buttons for the row's new position.
    /// </summary>
    private void OnMoveDownSSHGateway(object sender, EventArgs args)
    {
        if (!tvSSHGateway.Selection.GetSelected(out var iter))
        {
            return;
        }

        var nextIter = iter;
        storeSSHGateway.IterNext(ref nextIter);
        storeSSHGateway.MoveAfter(iter, nextIter);
        SetControlStates();
    }

    /// <summary>
    /// Mirror of move down: the selected row is placed before its previous sibling.
    /// </summary>
    private void OnMoveUpSSHGateway(object sender, EventArgs args)
    {
        if (!tvSSHGateway.Selection.GetSelected(out var iter))
        {
            return;
        }

        var prevIter = iter;
        storeSSHGateway.IterPrevious(ref prevIter);
        storeSSHGateway.MoveBefore(iter, prevIter);
        SetControlStates();

    }

    private void OnSSHGatewaySelectionChanged(object sender, EventArgs args)
    {
        SetControlStates();
    }

    /// <summary>
    /// Shows or hides the settings button as the mode moves to or from Custom.
    /// </summary>
    private void OnAlgorithmSupportChanged(object sender, EventArgs args)
    {
        SetControlStates();
    }

    /// <summary>
    /// Edits the working algorithm lists in a separate window. On OK, all four entries of the tuple
    /// are replaced; on any other response they are unchanged. Nothing reaches the connection until
    /// SaveInConnection.
    /// </summary>
    private void OnAlgorithmSupportSettings(object sender, EventArgs args)
    {
        using var window = new TerminalAlgorithmSupportSettingsWindow();
        window.LoadConnectionInControls(sshAlgorithmLists.Cipher, sshAlgorithmLists.HostKey, sshAlgorithmLists.Kex, sshAlgorithmLists.Mac);

        var response = window.Run();
        if (response != (int)ResponseType.Ok)
        {
            return;
        }

        var (cipher, hostKey, kex, mac) = window.SaveConnectionFromControls();

        sshAlgorithmLists.Cipher = cipher;
        sshAlgorithmLists.HostKey = hostKey;
        sshAlgorithmLists.Kex = kex;
        sshAlgorithmLists.Mac = mac;
    }

    /// <summary>
    /// Refreshes the controls, since this option changes whether the password and the send-empty
    /// option are editable.
    /// </summary>
    private void OnAlwaysAskPassword(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnSendEmptyPassword(object sender, EventArgs args)
    {
        SetControlStates();
    }

    /// <summary>
    /// Opens a folder picker that starts at the current local path. A null or empty result keeps
    /// the existing text.
    /// </summary>
    private void OnBrowse(object sender, EventArgs args)
    {
        UIManager.ShowSelectFolder(delegate(string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                return;
            }

            txtLocalPath.Text = folder;
        }, txtLocalPath.Text);
    }

    /// <summary>
    /// Opens a file picker with the log filter, starting from the current log path. Only the first
    /// returned name is used, and a null, empty or blank first entry keeps the existing text.
    /// </summary>
    private void OnBrowseLogPath(object sender, EventArgs args)
    {
        UIManager.ShowOpenPanel(FilterConsts.LOG_FILTER, false, delegate(string[] filenames)
        {
            if (ArrayUtils.IsNullOrEmpty(filenames) || string.IsNullOrEmpty(filenames[0]))
            {
                return;
            }

            txtLogPath.Text = filenames[0];
        }, txtLogPath.Text);
    }

    /// <summary>
    /// Only refreshes the controls, like the remaining toggle handlers below.
    /// </summary>
    private void OnBypassProxyOnLocal(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnLogToFile(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnUseProxy(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnShowLocalFiles(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnShowLogs(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnShowFilesInTreeView(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnShowHiddenFiles(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnUseSSHAuthenticationAgent(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnUseSSHGateway(object sender, EventArgs args)
    {
        SetControlStates();
    }

    /// <summary>
    /// Generates a password that follows the complexity rules referenced by the connection's
    /// security settings. An empty or null result keeps the current password.
    /// </summary>
    private void ShowPasswordGenerator(object sender, EventArgs args)
    {
        var password = UIManager.ShowPasswordGenerator(Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));

        txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;

        SetControlStates();
    }

    /// <summary>
    /// The proxy password generator is called with no complexity rules.
    /// </summary>
    private void ShowProxyPasswordGenerator(object sender, EventArgs args)
    {
        var password = UIManager.ShowPasswordGenerator(Engine, true, null);

        txtProxyPassword.Password = !string.IsNullOrEmpty(password) ? password : txtProxyPassword.Password;

        SetControlStates();
    }

    /// <summary>
    /// Builds the model for the private key view from connection.Scp and the connection-level key
    /// fields. Each case fills only the fields that key type uses and blanks the rest. The
    /// passphrase is kept only when the user is not prompted for it. A type without a case keeps
    /// only its type, with an empty passphrase.
    /// </summary>
    private DataPrivateKey ToDataPrivateKey(Connection connection)
    {
        var dataPrivateKey = new DataPrivateKey { PrivateKeyPassPhrase = string.Empty, PrivateKeyType = connection.Scp.PrivateKeyType };

        switch (dataPrivateKey.PrivateKeyType)
        {
            case PrivateKeyType.None:
                dataPrivateKey.PrivateKeyType = PrivateKeyType.None;
                dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                dataPrivateKey.PrivateKeySearchString = string.Empty;
                dataPrivateKey.PrivateKeyFileName = string.Empty;
                dataPrivateKey.PrivateKeyData = string.Empty;
                dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                dataPrivateKey.PrivateKeyDynamicDescription = string.Empty;
                dataPrivateKey.PrivateKeyDynamicValue = string.Empty;
                break;
            case PrivateKeyType.File:
                dataPrivateKey.PrivateKeyType = PrivateKeyType.File;
                dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                dataPrivateKey.PrivateKeySearchString = string.Empty;
                dataPrivateKey.PrivateKeyFileName = connection.Scp.PrivateKeyFileName;
                dataPrivateKey.PrivateKeyData = string.Empty;
                dataPrivateKey.PrivateKeyPromptForPassPhrase = connection.Scp.PrivateKeyPromptForPassPhrase;
                dataPrivateKey.PrivateKeyPassPhrase = !connection.Scp.PrivateKeyPromptForPassPhrase ? connection.Scp.PrivateKeyPassPhrase : string.Empty;
                dataPrivateKey.PrivateKeyDynamicDescription = string.Empty;
                dataPrivateKey.PrivateKeyDynamicValue = string.Empty;
                break;
            case PrivateKeyType.Data:
                dataPrivateKey.PrivateKeyType = PrivateKeyType.Data;
                dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                dataPrivateKey.PrivateKeySearchString = string.Empty;
                dataPrivateKey.PrivateKeyFileName = connection.Scp.PrivateKeyFileName;
                dataPrivateKey.PrivateKeyData = connection.Scp.PrivateKeyData;
                dataPrivateKey.PrivateKeyPromptForPassPhrase = connection.Scp.PrivateKeyPromptForPassPhrase;
                dataPrivateKey.PrivateKeyPassPhrase = !connection.Scp.PrivateKeyPromptForPassPhrase ? connection.Scp.PrivateKeyPassPhrase : string.Empty;
                dataPrivateKey.PrivateKeyDynamicDescription = string.Empty;
                dataPrivateKey.PrivateKeyDynamicValue = string.Empty;
                break;
            case PrivateKeyType.DynamicWithBrackets:
                dataPrivateKey.PrivateKeyType = PrivateKeyType.DynamicWithBrackets;
                dataPrivateKey.PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
                dataPrivateKey.PrivateKeySearchString = string.Empty;
                dataPrivateKey.PrivateKeyFileName = string.Empty;
                dataPrivateKey.PrivateKeyData = string.Empty;
                dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                // These two dynamic values are read from the view's Connection property, not from
                // the connection parameter.
                dataPrivateKey.PrivateKeyDynamicDescription = Connection.PrivateKeyDynamicDescription;
                dataPrivateKey.PrivateKeyDynamicValue = Connection.PrivateKeyDynamicValue;
                break;
            case PrivateKeyType.DynamicWithPercentage:
                dataPrivateKey.PrivateKeyType = PrivateKeyType.DynamicWithPercentage;
                dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                dataPrivateKey.PrivateKeySearchString = string.Empty;
                dataPrivateKey.PrivateKeyFileName = string.Empty;
                dataPrivateKey.PrivateKeyData = string.Empty;
                dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                dataPrivateKey.PrivateKeyDynamicDescription = string.Empty;
                dataPrivateKey.PrivateKeyDynamicValue = string.Empty;
                break;
            // Like DynamicWithBrackets, this keeps the key connection ID and the dynamic
            // description and value, and blanks the file, data and passphrase.
            case PrivateKeyType.Dynamic:
                dataPrivateKey.PrivateKeyType = PrivateKeyType.Dynamic;
                dataPrivateKey.PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
                dataPrivateKey.PrivateKeySearchString = string.Empty;
                dataPrivateKey.PrivateKeyFileName = string.Empty;
                dataPrivateKey.PrivateKeyData = string.Empty;
                dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                dataPrivateKey.PrivateKeyDynamicDescription = Connection.PrivateKeyDynamicDescription;
                dataPrivateKey.PrivateKeyDynamicValue = Connection.PrivateKeyDynamicValue;
                break;
            case PrivateKeyType.Search:
                dataPrivateKey.PrivateKeyType = PrivateKeyType.Search;
                dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                dataPrivateKey.PrivateKeySearchString = connection.PrivateKeySearchString;
                dataPrivateKey.PrivateKeyFileName = string.Empty;
                dataPrivateKey.PrivateKeyData = string.Empty;
                dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                dataPrivateKey.PrivateKeyDynamicDescription = string.Empty;
                dataPrivateKey.PrivateKeyDynamicValue = string.Empty;
                break;
        }

        return dataPrivateKey;
    }

    /// <summary>
    /// Copies the child view's key back unchanged. The ID, search string and dynamic fields go on
    /// the Connection, while the type, passphrase, prompt flag, file name and data go on
    /// Connection.Scp.
    /// </summary>
    private void SavePrivateKey(DataPrivateKey privateKey, Connection connection)
    {
        connection.PrivateKeyConnectionID = privateKey.PrivateKeyConnectionID;
        connection.PrivateKeySearchString = privateKey.PrivateKeySearchString;
        connection.PrivateKeyDynamicDescription = privateKey.PrivateKeyDynamicDescription;
        connection.PrivateKeyDynamicValue = privateKey.PrivateKeyDynamicValue;

        connection.Scp.PrivateKeyType = privateKey.PrivateKeyType;
        connection.Scp.PrivateKeyPassPhrase = privateKey.PrivateKeyPassPhrase;
        connection.Scp.PrivateKeyPromptForPassPhrase = privateKey.PrivateKeyPromptForPassPhrase;
        connection.Scp.PrivateKeyFileName = privateKey.PrivateKeyFileName;
        connection.Scp.PrivateKeyData = privateKey.PrivateKeyData;
    }
}
