/*
 * Edits the SFTP settings of a connection in a GTK form built from a builder layout. The form
 * covers the host and login, a proxy, a private key, an ordered list of SSH gateways, and options
 * for logging, local paths and algorithms. The constructor adds the widgets built in code, then
 * calls LoadSettings, which copies the connection's Ftp data into the controls and into private
 * fields, clears isLoading and runs SetControlStates once. After that, every toggle and selection
 * handler calls SetControlStates, which works out widget sensitivity and visibility from the
 * current widget and repository state. SaveInConnection checks the host and user name, then writes
 * the controls and the pass-through fields back into a connection. OptionChanged lets the owning
 * editor switch the host or credential source mode while the view is open.
 */
using System;
using System.Collections.Generic;
using DialogResult = System.Windows.Forms.DialogResult;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Interfaces;
using Client.Sessions.Tunnels;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Tunnels;
using Client.Windows;
using Client.Windows.Select;
using Convert = System.Convert;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// Ties the view to the native SFTP type descriptor. Every setting it edits lives in
    /// connection.Ftp, except the private key connection ID and search string, which are stored on
    /// the connection itself.
    /// </summary>
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.NativeSftpConnectionTypeDescriptor))]
    public class NativeSFTPConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// True from construction until the end of LoadSettings. While it is set, SetControlStates
        /// returns at once, so a call made while the controls hold partly loaded values changes no
        /// widget. LoadSettings then clears the flag and makes the single full pass itself.
        /// </summary>
        private bool isLoading = true;

        /// <summary>
        /// Rebex transfer settings that have no control in this view. LoadRebexFTPSettings copies
        /// them from the connection and SaveRebexFTPSettings writes the same values back, so a save
        /// here never changes them.
        /// </summary>
        private bool allowCopy;
        private bool anonymous;
        private string certificatePath;
        private FtpAllowedSuite ftpAllowedSuite;
        private FtpLoggingLevel loggingLevel;
        private int maxDownloadSpeed;
        private int maxUploadSpeed;
        private bool modez;
        /// <summary>
        /// Custom SSH algorithm lists, as (Ciphers, Host, Kex, Mac). They are loaded from the
        /// connection and replaced by OnAlgorithmSupportSettings when its dialog returns Ok. They
        /// reach the connection only in Custom mode, where SaveInConnection reads them as Item1 to
        /// Item4, the same four names in the same order.
        /// </summary>
        private (string Ciphers, string Host, string Kex, string Mac) sshAlgorithmLists;
        private int timeout;
        private FtpTransferType transferType;
        private bool useLargeBuffers;

        /// <summary>
        /// Starting port of the main port selector; LoadSettings overwrites it with the stored
        /// port.
        /// </summary>
        private const int DEFAULT_PORT = 22;
        /// <summary>
        /// Starting proxy port. It is also the value stored as ProxyPort whenever the proxy is off
        /// at save time.
        /// </summary>
        private const int DEFAULT_PROXY_PORT = 3128;

        /// <summary>
        /// Fields tagged Builder.Object are bound from the layout by name; the untagged readonly
        /// widget fields are created in the constructor.
        /// </summary>
        [Builder.Object] private readonly Grid gridGeneral;

        [Builder.Object] private readonly Box boxPortSelector;
        [Builder.Object] private readonly Button butHost;
        [Builder.Object] private readonly Button butShowPassword;
        [Builder.Object] private readonly Button butPasswordGen;
        [Builder.Object] private readonly Button butPort;
        [Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
        [Builder.Object] private readonly CheckButton chkShowFilesInTreeView;
        [Builder.Object] private readonly CheckButton chkShowHiddenFiles;
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtOTPPromptString;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtStartingLocation;
        [Builder.Object] private readonly Label lblHost;
        [Builder.Object] private readonly Label lblPasswordAgoValue;
        [Builder.Object] private readonly Label lblPassword;
        [Builder.Object] private readonly Label lblUserName;

        /// <summary>
        /// Built in code rather than bound from the layout. The two password entries wrap raw
        /// layout objects, and the port selectors and private key view are new widgets added into
        /// layout containers.
        /// </summary>
        private readonly PasswordEntry           txtPassword;
        private readonly PasswordEntry           txtProxyPassword;
        private readonly PrivateKeySettingsView  privateKeySettingsView;
        private readonly PortSelectorButton      portSelectorButton;
        private readonly PortSelectorButton      proxyPortSelectorButton;
        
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
        /// Size group holding the proxy widgets; SetControlStates shows or hides every member
        /// together, following chkUseProxy.
        /// </summary>
        [Builder.Object] private readonly SizeGroup                 sgProxy;
        
        [Builder.Object] private readonly Grid gridSSH;
        [Builder.Object] private readonly Frame frmSSHGatewayList;
        [Builder.Object] private readonly Button butEditSSHGateway;
        [Builder.Object] private readonly Button butDeleteSSHGateway;
        [Builder.Object] private readonly Button butMoveUpSSHGateway;
        [Builder.Object] private readonly Button butMoveDownSSHGateway;
        [Builder.Object] private readonly CheckButton chkUseSSHGateway;
        /// <summary>
        /// Each row is (host, port, SSHGateway object). SaveInConnection collects the object in
        /// column 2, in row order.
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
        [Builder.Object] private readonly Entry txtServerCommand;
        [Builder.Object] private readonly Label lblLocalPath;
        [Builder.Object] private readonly Label lblTheEntrysPrivateKeyWillBeIgnoredToAvoidConflictWithTheAgent;
        [Builder.Object] private readonly Label lblVerbose;
        [Builder.Object] private readonly SpinButton numVerbose;

        /// <summary>
        /// Column of each localized combo model that holds the enum value; the three combo
        /// properties cast it back to their enum.
        /// </summary>
        private const int COLUMN_COMBOBOX_VALUE = 1;
        /// <summary>
        /// Column of storeSSHGateway that holds the SSHGateway object itself, after the host and
        /// port columns.
        /// </summary>
        private const int COLUMN_STORESSH_VALUE = 2;

        public NativeSFTPConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            // Set again, although the field already starts true, so that SetControlStates stays
            // inert until LoadSettings finishes.
            this.isLoading = true;

            // The port selectors start at 22 and 3128 and are placed into their layout boxes
            // before LoadSettings writes the stored ports into them.
            this.portSelectorButton = new PortSelectorButton(NativeSFTPConnectionSettingsView.DEFAULT_PORT);
            this.boxPortSelector.Add(this.portSelectorButton);
            this.proxyPortSelectorButton = new PortSelectorButton(NativeSFTPConnectionSettingsView.DEFAULT_PROXY_PORT);
            this.boxPortSelectorProxy.Add(this.proxyPortSelectorButton);
            this.privateKeySettingsView = new PrivateKeySettingsView();
            this.gridPrivateKey.Add(this.privateKeySettingsView);

            // Only the main password entry gets TouchConnection set to the current connection; the
            // proxy password entry does not.
            this.txtPassword      = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butShowPassword"))) { TouchConnection = this.Connection };
            this.txtProxyPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtProxyPassword"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butProxyShowPassword")));

            // Each strength indicator is tied to its password entry here and is not kept in a
            // field.
            new PasswordStrengthEntry(this.Builder.GetRawOwnedObject("txtPasswordStrength"), this.txtPassword);
            new PasswordStrengthEntry(this.Builder.GetRawOwnedObject("txtProxyPasswordStrength"), this.txtProxyPassword);

            // Loading runs last, once every widget built in code exists, because LoadSettings
            // writes into all of them.
            this.LoadSettings(connection);
        }

        /// <summary>
        /// Enum value of the selected algorithm support item, or Default when no item is active.
        /// Both SetControlStates and SaveInConnection read it.
        /// </summary>
        private TerminalAlgorithmSupportMode AlgorithmSupportMode
        {
            get
            {
                if (!this.cbAlgorithmSupportMode.GetActiveIter(out var iter))
                {
                    return TerminalAlgorithmSupportMode.Default;
                }

                return (TerminalAlgorithmSupportMode)this.cbAlgorithmSupportMode.Model.GetValue(iter, COLUMN_COMBOBOX_VALUE);
            }
        }

        /// <summary>
        /// Selected proxy type, or None when no item is active; SaveInConnection stores it only
        /// when the proxy is used.
        /// </summary>
        private FtpProxyType ProxyType
        {
            get
            {
                if (!this.cbProxyType.GetActiveIter(out var iter))
                {
                    return FtpProxyType.None;
                }

                return (FtpProxyType)this.cbProxyType.Model.GetValue(iter, COLUMN_COMBOBOX_VALUE);
            }
        }

        /// <summary>
        /// Selected server type, or None when no item is active.
        /// </summary>
        private ProtocolsServerType ServerType
        {
            get
            {
                if (!this.cbServerType.GetActiveIter(out var iter))
                {
                    return ProtocolsServerType.None;
                }

                return (ProtocolsServerType)this.cbServerType.Model.GetValue(iter, COLUMN_COMBOBOX_VALUE);
            }
        }

        /// <summary>
        /// Recomputes which widgets are enabled and shown from the current checkboxes, combo,
        /// gateway selection and repository flags. It keeps no state of its own, so any handler can
        /// call it after a change, and the result depends only on the widgets at that moment.
        /// </summary>
        public void SetControlStates()
        {
            if (this.isLoading)
            {
                return;
            }

            // When a host or credential repository is used, the local host and user inputs are
            // disabled together with their labels and buttons.
            this.txtHost.Sensitive   = !this.UseHostRepository;
            this.lblHost.Sensitive = this.txtHost.Sensitive;
            this.butHost.Sensitive = this.txtHost.Sensitive;
            
            this.txtUsername.Sensitive = !this.UseCredentialRepository;
            this.lblUserName.Sensitive = this.txtUsername.Sensitive;

            // The password input, generator and show button are enabled only when no credential
            // repository is used, the data source allows shared passwords and Always ask is off.
            // Example: repository off, sharing allowed and Always ask checked gives false, so no
            // password can be typed.
            this.butShowPassword.Sensitive = this.butPasswordGen.Sensitive = this.txtPassword.Sensitive = !this.UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword && !this.chkAlwaysAskPassword.Active;
            this.lblPassword.Sensitive = this.txtPassword.Sensitive;
            this.chkAlwaysAskPassword.Sensitive = !this.UseCredentialRepository;

            // The warning label is shown only while the authentication agent is chosen.
            this.lblTheEntrysPrivateKeyWillBeIgnoredToAvoidConflictWithTheAgent.Visible = this.chkUseSshAuthenticationAgent.Active;

            // The logging controls follow chkShowLogs, and the log path and its browse button also
            // need chkLogToFile. Example: with logs on and file off, chkLogToFile stays enabled
            // but the path is disabled.
            this.lblVerbose.Sensitive = this.chkShowLogs.Active;
            this.numVerbose.Sensitive = this.chkShowLogs.Active;
            this.chkLogToFile.Sensitive = this.chkShowLogs.Active;
            this.txtLogPath.Sensitive = this.chkLogToFile.Sensitive && this.chkLogToFile.Active;
            this.butBrowseLogPath.Sensitive = this.txtLogPath.Sensitive;

            // The local path row is hidden, and its entry and button disabled, whenever local
            // files are not shown.
            this.lblLocalPath.Visible = this.chkShowLocalFiles.Active;
            this.txtLocalPath.Visible = this.chkShowLocalFiles.Active;
            this.butBrowse.Visible = this.chkShowLocalFiles.Active;

            this.sgProxy.Widgets.ForEach(widget => widget.Visible = this.chkUseProxy.Active);

            this.butBrowse.Sensitive = this.chkShowLocalFiles.Active;
            this.txtLocalPath.Sensitive = this.chkShowLocalFiles.Active;

            // The settings button appears only in Custom mode, the only mode in which the edited
            // lists are saved.
            this.butAlgorithmSupportSettings.Visible = (this.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Custom);

            // With no row selected, edit, delete and both move buttons are disabled.
            this.frmSSHGatewayList.Sensitive = this.chkUseSSHGateway.Active;
            if (!this.tvSSHGateway.Selection.GetSelected(out var nativeIter))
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

                // Copies of the selected iterator are probed because IterPrevious and IterNext
                // move the iterator they are given. Example: with three rows and the first
                // selected, up is false and down is true; with the last selected, up is true and
                // down is false.
                var iterPrevious = nativeIter;
                var iterNext = nativeIter;
                bool resultMoveUp = this.storeSSHGateway.IterPrevious(ref iterPrevious);
                bool resultMoveDown = this.storeSSHGateway.IterNext(ref iterNext);

                this.butMoveUpSSHGateway.Sensitive = resultMoveUp;
                this.butMoveDownSSHGateway.Sensitive = resultMoveDown;
            }
            
        }

        /// <summary>
        /// Receives option changes from the owning editor. Only the two names below are handled;
        /// any other name, or a value of another type, is ignored.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case "CredentialConnectionID":
                    if (option is CredentialSourceMode credentialMode)
                    {
                        // Only Entry mode keeps the password widgets editable; every other mode
                        // disables them directly.
                        var isDefaultMode = credentialMode == CredentialSourceMode.Entry;
                        this.txtPassword.Sensitive = isDefaultMode;
                        this.butPasswordGen.Sensitive = isDefaultMode;
                        this.butShowPassword.Sensitive = isDefaultMode;
                        this.chkAlwaysAskPassword.Sensitive = isDefaultMode;

                        // Both branches give the same rule: the credential repository is used for
                        // every mode except Entry.
                        if (credentialMode == CredentialSourceMode.Datasource)
                        {
                            this.UseCredentialRepository = true;
                        }
                        else
                        {
                            this.UseCredentialRepository = credentialMode != CredentialSourceMode.Entry;
                        }
                    }
                    break;
                case "UseHostRepository":
                    if (option is HostSourceMode hostMode)
                    {
                        if (hostMode == HostSourceMode.Datasource)
                        {
                            this.UseHostRepository = true;
                        }
                        else
                        {
                            this.UseHostRepository = hostMode != HostSourceMode.Entry;
                        }

                        // The host branch refreshes every widget through SetControlStates, while
                        // the credential branch above sets its widgets directly.
                        this.SetControlStates();
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the form into connectionToSave and returns true, or shows an error and returns
        /// false. The checks run before any write, so a false return leaves the connection
        /// unchanged.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // A blank host is refused only while the host field is editable and no host repository
            // is used; whitespace-only text counts as blank.
            if (string.IsNullOrWhiteSpace(this.txtHost.Text) && this.txtHost.Sensitive && !this.UseHostRepository)
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            // Only an empty user name is refused here; unlike the host check, whitespace-only text
            // passes.
            if (string.IsNullOrEmpty(this.txtUsername.Text) && this.txtUsername.Sensitive)
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            // An SFTP type is changed to Sftp and then saved like Sftp. Any other type clears the
            // general and logging Ftp fields and returns true without storing the rest of the
            // form.
            if (connectionToSave.ConnectionType == ConnectionType.SFTP) 
            {
                connectionToSave.ConnectionType = ConnectionType.Sftp;
            }
            else if (connectionToSave.ConnectionType != ConnectionType.Sftp)
            {
                connectionToSave.Ftp.Host = string.Empty;
                connectionToSave.Ftp.UserName = string.Empty;
                connectionToSave.Ftp.Password = string.Empty;
                connectionToSave.Ftp.AlwaysAskForPassword = false;
                connectionToSave.Ftp.Directory = string.Empty;
                connectionToSave.Ftp.ShowFilesInTreeView = false;
                connectionToSave.Ftp.ShowHiddenFiles = false;
                connectionToSave.Ftp.ExpectedOTPPrompt = string.Empty;
                connectionToSave.Ftp.VerboseLevel = 0;
                connectionToSave.Ftp.LogPath = string.Empty;
                connectionToSave.Ftp.CommandReplyLogEnabled = false;
                connectionToSave.Ftp.LogToFile = false;
                connectionToSave.Ftp.OtherParams = string.Empty;

                return true;
            }

            // Past the type check, the connection type is Sftp.
            connectionToSave.Ftp.Host = this.txtHost.Text;
            connectionToSave.Ftp.Port = this.portSelectorButton.Port;
            // The user name and password are stored only when their fields are editable. With a
            // repository, disabled shared passwords or Always ask, the password is saved empty.
            connectionToSave.Ftp.UserName = this.txtUsername.Sensitive ? this.txtUsername.Text : string.Empty;
            connectionToSave.Ftp.Password = this.txtPassword.Sensitive ? this.txtPassword.Password : string.Empty;
            connectionToSave.Ftp.AlwaysAskForPassword = this.chkAlwaysAskPassword.Active && this.chkAlwaysAskPassword.Active;
            connectionToSave.Ftp.Directory = this.txtStartingLocation.Text;
            connectionToSave.Ftp.ShowFilesInTreeView = this.chkShowFilesInTreeView.Active;
            connectionToSave.Ftp.ShowHiddenFiles = this.chkShowHiddenFiles.Active;
            connectionToSave.Ftp.ExpectedOTPPrompt = this.txtOTPPromptString.Text;

            // With the proxy off, every proxy field is reset: URL null, type None, port 3128 and
            // the other texts empty.
            connectionToSave.Ftp.UseProxy = this.chkUseProxy.Active;
            if (this.chkUseProxy.Active)
            {
                connectionToSave.Ftp.ProxyUrl = this.txtProxyUrl.Text;
                connectionToSave.Ftp.ProxyType = this.ProxyType;
                connectionToSave.Ftp.ProxyPort = this.proxyPortSelectorButton.Port;
                connectionToSave.Ftp.ProxyBypassOnLocal = this.chkBypassProxyOnLocal.Active;
                connectionToSave.Ftp.ProxyUserName = this.txtProxyUserName.Text;
                connectionToSave.Ftp.ProxyDomain = this.txtProxyDomain.Text;
                connectionToSave.Ftp.ProxyPassword = this.txtProxyPassword.Password;
            }
            else
            {
                connectionToSave.Ftp.ProxyUrl = null;
                connectionToSave.Ftp.ProxyType = FtpProxyType.None;
                connectionToSave.Ftp.ProxyPort = NativeSFTPConnectionSettingsView.DEFAULT_PROXY_PORT;
                connectionToSave.Ftp.ProxyBypassOnLocal = false;
                connectionToSave.Ftp.ProxyUserName = string.Empty;
                connectionToSave.Ftp.ProxyDomain = string.Empty;
                connectionToSave.Ftp.ProxyPassword = string.Empty;
            }

            // The key held by the private key view is split between connection-level and Ftp
            // fields by SavePrivateKey.
            SavePrivateKey(this.privateKeySettingsView.PrivateKey, connectionToSave);

            connectionToSave.Ftp.CommandReplyLogEnabled = this.chkShowLogs.Active;
            // The verbose level is saved only when logging is on. With logging off it is stored
            // as 0, so the load rule, chkShowLogs on when VerboseLevel > 0, keeps logging off at
            // the next open.
            connectionToSave.Ftp.VerboseLevel = this.chkShowLogs.Active ? Convert.ToInt32(this.numVerbose.Value) : 0;
            // Log to file and the log path are kept only when logging is on and Log to file is
            // checked; otherwise they are saved as false and empty.
            connectionToSave.Ftp.LogToFile = this.chkShowLogs.Active && this.chkLogToFile.Active;
            connectionToSave.Ftp.LogPath = this.chkShowLogs.Active && this.chkLogToFile.Active ? this.txtLogPath.Text : String.Empty;
            
            connectionToSave.Ftp.UseSshAuthenticationAgent = this.chkUseSshAuthenticationAgent.Active;
            connectionToSave.Ftp.ShowLocalFiles = this.chkShowLocalFiles.Active;
            // The local path is saved even when local files are hidden.
            connectionToSave.Ftp.LocalPath = this.txtLocalPath.Text;
            connectionToSave.Ftp.ServerCommand = this.txtServerCommand.Text;
            connectionToSave.Ftp.ServerType = this.ServerType;

            connectionToSave.Ftp.AlgorithmSupportMode = this.AlgorithmSupportMode;
            // The custom lists are written only in Custom mode; every other mode clears all four,
            // so no old lists are kept.
            if (connectionToSave.Ftp.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Custom)
            {
                connectionToSave.Ftp.SshAlgorithmCipherList  = this.sshAlgorithmLists.Item1;
                connectionToSave.Ftp.SshAlgorithmHostKeyList = this.sshAlgorithmLists.Item2;
                connectionToSave.Ftp.SshAlgorithmKexList     = this.sshAlgorithmLists.Item3;
                connectionToSave.Ftp.SshAlgorithmMacList     = this.sshAlgorithmLists.Item4;
            }
            else
            {
                connectionToSave.Ftp.SshAlgorithmCipherList = string.Empty;
                connectionToSave.Ftp.SshAlgorithmHostKeyList = string.Empty;
                connectionToSave.Ftp.SshAlgorithmKexList = string.Empty;
                connectionToSave.Ftp.SshAlgorithmMacList = string.Empty;
            }
            
            // Collects the gateway objects in the order the rows show, so moving rows up or down
            // changes the saved order. Returning false from the callback keeps Foreach visiting
            // every row.
            var sshGatewayList = new List<SSHGateway>();
            this.storeSSHGateway.Foreach(delegate(ITreeModel model, TreePath _, TreeIter iter)
            {
                sshGatewayList.Add((SSHGateway)model.GetValue(iter, COLUMN_STORESSH_VALUE));
                return false;
            });
            
            // Gateways count as used only when the box is checked and at least one row exists.
            // Example: checked with an empty list saves false and an empty array.
            connectionToSave.Ftp.UseSSHGateway = this.chkUseSSHGateway.Active && sshGatewayList.Count > 0;
            connectionToSave.Ftp.SSHGateways = connectionToSave.Ftp.UseSSHGateway ? sshGatewayList.ToArray() : Array.Empty<SSHGateway>();

            // The Rebex fields are written back as they were loaded.
            this.SaveRebexFTPSettings(connectionToSave);

            return true;
        }
        
        /// <summary>
        /// Copies the connection into the controls and private fields, then ends loading and runs
        /// SetControlStates once.
        /// </summary>
        private void LoadSettings(Connection connection)
        {
            this.portSelectorButton.Port = connection.Ftp.Port;
            this.txtPassword.Password = this.Connection.TeamViewer.Password;
            this.chkAlwaysAskPassword.Active = connection.TeamViewer.PromptForPassword;

            this.privateKeySettingsView.LoadPrivateKey(this.ToDataPrivateKey(connection), this.Connection);

            this.txtHost.Text = connection.Ftp.Host;
            this.txtUsername.Text = connection.Ftp.UserName;
            this.txtPassword.Password = connection.Ftp.Password;
            this.txtOTPPromptString.Text = connection.Ftp.ExpectedOTPPrompt;
            // The password age label is visible only when a password is stored.
            this.lblPasswordAgoValue.Text = connection.PasswordAgoLabel;
            this.lblPasswordAgoValue.Visible = !string.IsNullOrEmpty(this.txtPassword.Password);
            this.chkAlwaysAskPassword.Active = connection.Ftp.AlwaysAskForPassword;
            this.txtStartingLocation.Text = connection.Ftp.Directory;
            this.chkShowFilesInTreeView.Active = connection.Ftp.ShowFilesInTreeView;
            this.chkShowHiddenFiles.Active = connection.Ftp.ShowHiddenFiles;

            // The stored port is applied again only when it is non-negative and not 21. Example:
            // 2222 is applied, while 21 is skipped.
            if (connection.Ftp.Port >= 0 && connection.Ftp.Port != 21)
            {
                this.portSelectorButton.Port = connection.Ftp.Port;
            }

            this.chkUseProxy.Active = connection.Ftp.UseProxy;
            this.txtProxyUrl.Text = connection.Ftp.ProxyUrl;
            this.chkBypassProxyOnLocal.Active = connection.Ftp.ProxyBypassOnLocal;
            this.proxyPortSelectorButton.Port = connection.Ftp.ProxyPort;
            this.txtProxyUserName.Text = connection.Ftp.ProxyUserName;
            this.txtProxyDomain.Text = connection.Ftp.ProxyDomain;
            this.txtProxyPassword.Password = connection.Ftp.ProxyPassword;

            this.privateKeySettingsView.LoadPrivateKey(this.ToDataPrivateKey(connection), connection);

            // Each combo is filled with the localized values of its enum, and the predicate marks
            // the stored value. The combo properties later read the choice back from
            // COLUMN_COMBOBOX_VALUE.
            this.cbProxyType.PopulateLocalized<FtpProxyType>(value => value == connection.Ftp.ProxyType);
            // Logging shows as on if either a verbose level above 0 or command/reply logging is
            // stored.
            this.chkShowLogs.Active = connection.Ftp.VerboseLevel > 0 || connection.Ftp.CommandReplyLogEnabled;
            this.numVerbose.Value = connection.Ftp.VerboseLevel;
            this.chkLogToFile.Active = connection.Ftp.LogToFile;
            this.txtLogPath.Text = connection.Ftp.LogPath;
            this.chkUseSshAuthenticationAgent.Active = connection.Ftp.UseSshAuthenticationAgent;
            this.cbAlgorithmSupportMode.PopulateLocalized<TerminalAlgorithmSupportMode>(value => value == connection.Ftp.AlgorithmSupportMode);

            this.chkShowLocalFiles.Active = connection.Ftp.ShowLocalFiles;
            this.txtLocalPath.Text = connection.Ftp.LocalPath;
            this.txtServerCommand.Text = connection.Ftp.ServerCommand;

            this.cbServerType.PopulateLocalized<ProtocolsServerType>(value => value == connection.Ftp.ServerType);
            
            this.chkUseSSHGateway.Active = connection.Ftp.UseSSHGateway;
            // The store is rebuilt only when gateways are used. A null or empty array leaves it
            // empty after Clear, and each row holds the host, port and gateway object.
            if (connection.Ftp.UseSSHGateway)
            {
                this.storeSSHGateway.Clear();

                if (!ArrayUtils.IsNullOrEmpty(connection.Ftp.SSHGateways))
                {
                    foreach (var gateway in connection.Ftp.SSHGateways)
                    {
                        this.storeSSHGateway.AppendValues(gateway.Host, gateway.Port, gateway);
                    }
                }
            }
            
            LoadRebexFTPSettings(connection);
            
            // Kept for the algorithm dialog and for a save in Custom mode.
            this.sshAlgorithmLists = (connection.Ftp.SshAlgorithmCipherList, connection.Ftp.SshAlgorithmHostKeyList, connection.Ftp.SshAlgorithmKexList, connection.Ftp.SshAlgorithmMacList);

            // Loading ends before the last call so that SetControlStates makes its full pass.
            if (this.isLoading)
            {
                this.isLoading = false;
            }

            this.SetControlStates();
        }
        
        /// <summary>
        /// Returns the gateway of the selected row, or null when nothing is selected or the cell
        /// does not hold an SSHGateway.
        /// </summary>
        private SSHGateway GetCurrentSSHGateway()
        {
            if (!this.tvSSHGateway.Selection.GetSelected(out var iter))
            {
                return null;
            }

            return this.storeSSHGateway.GetValue(iter, COLUMN_STORESSH_VALUE) as SSHGateway;
        }
        
        /// <summary>
        /// Opens the gateway dialog on a new SSHGateway and appends the result as the last row, but
        /// only on Ok; any other response adds nothing.
        /// </summary>
        private void OnAddSSHGateway(object sender, EventArgs args)
        {
            using (var gatewayWindow = new EditSSHGatewayWindow(new SSHGateway(), this.Connection))
            {
                if (gatewayWindow.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                var addedGateway = gatewayWindow.GetSSHGateway();
                this.storeSSHGateway.AppendValues(addedGateway.Host, addedGateway.Port, addedGateway);
            }

            this.SetControlStates();
        }

        private void OnEditSSHGateway(object sender, EventArgs args)
        {
            var gateway = GetCurrentSSHGateway();
            if (gateway == null)
            {
                return;
            }

            // The dialog gets the stored gateway object. On Ok, the selected row takes the
            // returned gateway's host, port and object.
            using (var gatewayWindow = new EditSSHGatewayWindow(gateway, this.Connection))
            {
                if (gatewayWindow.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                var editedGateway = gatewayWindow.GetSSHGateway();
                // The selection is read again after the dialog closes, to find the row to update.
                this.tvSSHGateway.Selection.GetSelected(out var iter);
                this.storeSSHGateway.SetValues(iter, editedGateway.Host, editedGateway.Port, editedGateway);
            }

            this.SetControlStates();
        }

        private void OnDeleteSSHGateway(object sender, EventArgs args)
        {
            if (!this.tvSSHGateway.Selection.GetSelected(out var iter))
            {
                return;
            }

            // A row whose object cell does not hold an SSHGateway is not deleted.
            if (!(this.storeSSHGateway.GetValue(iter, COLUMN_STORESSH_VALUE) is SSHGateway))
            {
                return;
            }

            // Deletion needs a Yes in the confirmation. Remove then drops the row, and
            // SetControlStates updates the buttons for the new selection.
            if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) != DialogResult.Yes)
            {
                return;
            }
            
            this.storeSSHGateway.Remove(ref iter);

            this.SetControlStates();
        }

        private void OnMoveDownSSHGateway(object sender, EventArgs args)
        {
            if (!this.tvSSHGateway.Selection.GetSelected(out var iter))
            {
                return;
            }

            // The move-down button is enabled only when a next row exists (see SetControlStates),
            // so next is the row below, and MoveAfter places the selected row after it.
            var next = iter;
            this.storeSSHGateway.IterNext(ref next);

            this.storeSSHGateway.MoveAfter(iter, next);
            this.SetControlStates();
        }

        private void OnMoveUpSSHGateway(object sender, EventArgs args)
        {
            if (!this.tvSSHGateway.Selection.GetSelected(out var iter))
            {
                return;
            }

            // The move-up button is enabled only when a previous row exists, so previous is the
            // row above, and MoveBefore places the selected row before it.
            var previous = iter;
            this.storeSSHGateway.IterPrevious(ref previous);

            this.storeSSHGateway.MoveBefore(iter, previous);
            this.SetControlStates();
        }

        /// <summary>
        /// A change of selection re-checks which gateway buttons apply.
        /// </summary>
        private void OnSSHGatewaySelectionChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnAlgorithmSupportChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// Edits the four custom lists in a dialog that starts with the current values. Only Ok
        /// replaces them, and they reach the connection at save only in Custom mode.
        /// </summary>
        private void OnAlgorithmSupportSettings(object sender, EventArgs args)
        {
            using var window = new TerminalAlgorithmSupportSettingsWindow();
            window.LoadConnectionInControls(sshAlgorithmLists.Ciphers, sshAlgorithmLists.Host, sshAlgorithmLists.Kex, sshAlgorithmLists.Mac);
            if (window.Run() == (int)ResponseType.Ok)
            {
                var values = window.SaveConnectionFromControls();
                sshAlgorithmLists.Ciphers = values.cipher;
                sshAlgorithmLists.Host = values.hostKey;
                sshAlgorithmLists.Kex = values.kex;
                sshAlgorithmLists.Mac = values.mac;
            }
        }

        private void OnAlwaysAskPassword(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnBrowse(object sender, EventArgs args)
        {
            // The picker starts at the current text; an empty result keeps the old path.
            UIManager.ShowSelectFolder(delegate(string filePath)
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                this.txtLocalPath.Text = filePath;
            }, this.txtLocalPath.Text);
        }

        private void OnBrowseLogPath(object sender, EventArgs args)
        {
            // Only the first returned file name is used; a null or empty result keeps the old
            // path.
            UIManager.ShowOpenPanel(FilterConsts.LOG_FILTER, false, delegate(string[] filenames)
            {
                if (ArrayUtils.IsNullOrEmpty(filenames) )
                {
                    return;
                }

                this.txtLogPath.Text = filenames[0];
            }, this.txtLogPath.Text);
        }

        /// <summary>
        /// Like the other toggle handlers, this one only re-runs SetControlStates; SaveInConnection
        /// reads the values from the widgets at save time.
        /// </summary>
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

        /// <summary>
        /// An empty generator result keeps the current password.
        /// </summary>
        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator();
            this.txtPassword.Password = !String.IsNullOrEmpty(password) ? password : this.txtPassword.Password;
            this.SetControlStates();
        }

        /// <summary>
        /// An empty result keeps the current proxy password.
        /// </summary>
        private void ShowProxyPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator();
            this.txtProxyPassword.Password = !String.IsNullOrEmpty(password) ? password : this.txtProxyPassword.Password;
            this.SetControlStates();
        }

        /// <summary>
        /// Copies the fields this view has no controls for, so SaveRebexFTPSettings can write them
        /// back unchanged.
        /// </summary>
        private void LoadRebexFTPSettings(Connection connection)
        {
            this.maxDownloadSpeed = connection.Ftp.MaxDownloadSpeed;
            this.maxUploadSpeed = connection.Ftp.MaxUploadSpeed;
            this.useLargeBuffers = connection.Ftp.UseLargeBuffers;
            this.allowCopy = connection.Ftp.AllowCopy;
            this.modez = connection.Ftp.ModeZ;
            this.loggingLevel = connection.Ftp.LoggingLevel;
            this.timeout = connection.Ftp.Timeout;
            this.anonymous = connection.Ftp.Anonymous;
            this.transferType = connection.Ftp.TransferType;
            this.ftpAllowedSuite = connection.Ftp.AllowedSuite;
            this.certificatePath = connection.Ftp.CertificatePath;
        }

        /// <summary>
        /// Builds the key object that the private key view loads. Each key type copies only the
        /// fields it uses and clears the rest; a type not listed keeps just its type and an empty
        /// passphrase.
        /// </summary>
        private DataPrivateKey ToDataPrivateKey(Connection connection)
        {
            var privateKey = new DataPrivateKey
            {
                PrivateKeyPassPhrase        = string.Empty,
                PrivateKeyType              = connection.Ftp.PrivateKeyType,
            };

            switch (privateKey.PrivateKeyType)
            {
                case PrivateKeyType.NoKey:
                    privateKey.PrivateKeyType = PrivateKeyType.NoKey;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    break;
                case PrivateKeyType.FileName:
                    privateKey.PrivateKeyType = PrivateKeyType.FileName;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = connection.Ftp.PrivateKeyFileName;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPromptForPassPhrase = connection.Ftp.PrivateKeyPromptForPassPhrase;
                    // The stored passphrase is copied only when it is not set to be prompted for.
                    privateKey.PrivateKeyPassPhrase = !connection.Ftp.PrivateKeyPromptForPassPhrase ? connection.Ftp.PrivateKeyPassPhrase : string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    break;
                case PrivateKeyType.PrivateKeyData:
                    privateKey.PrivateKeyType = PrivateKeyType.PrivateKeyData;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = connection.Ftp.PrivateKeyFileName;
                    privateKey.PrivateKeyData = connection.Ftp.PrivateKeyData;
                    privateKey.PrivateKeyPromptForPassPhrase = connection.Ftp.PrivateKeyPromptForPassPhrase;
                    privateKey.PrivateKeyPassPhrase = !connection.Ftp.PrivateKeyPromptForPassPhrase ? connection.Ftp.PrivateKeyPassPhrase : string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    break;
                case PrivateKeyType.Link:
                    privateKey.PrivateKeyType = PrivateKeyType.Link;
                    // Link and PrivateVault take PrivateKeyConnectionID from the connection
                    // itself, not from connection.Ftp.
                    privateKey.PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    break;
                case PrivateKeyType.PrivateVault:
                    privateKey.PrivateKeyType = PrivateKeyType.PrivateVault;
                    privateKey.PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    break;
                case PrivateKeyType.IdentityFromCredential:
                    privateKey.PrivateKeyType = PrivateKeyType.IdentityFromCredential;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    break;
                case PrivateKeyType.IdentityFromSearch:
                    privateKey.PrivateKeyType = PrivateKeyType.IdentityFromSearch;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    // The search string also comes from the connection itself.
                    privateKey.PrivateKeySearchString = connection.PrivateKeySearchString;
                    break;
            }
            return privateKey;
        }

        /// <summary>
        /// Reverse of ToDataPrivateKey: the connection ID and search string go to the connection
        /// itself, and the rest to connection.Ftp. Every field is copied as the view returns it,
        /// with no clearing by key type here.
        /// </summary>
        private void SavePrivateKey(DataPrivateKey privateKey, Connection connection)
        {
            connection.PrivateKeyConnectionID           = privateKey.PrivateKeyConnectionID;
            connection.PrivateKeySearchString           = privateKey.PrivateKeySearchString;
            connection.Ftp.PrivateKeyType               = privateKey.PrivateKeyType;
            connection.Ftp.PrivateKeyPassPhrase         = privateKey.PrivateKeyPassPhrase;
            connection.Ftp.PrivateKeyPromptForPassPhrase = privateKey.PrivateKeyPromptForPassPhrase;
            connection.Ftp.PrivateKeyFileName           = privateKey.PrivateKeyFileName;
            connection.Ftp.PrivateKeyData               = privateKey.PrivateKeyData;
        }
        
        /// <summary>
        /// Writes back the values LoadRebexFTPSettings read, unchanged.
        /// </summary>
        private void SaveRebexFTPSettings(Connection connection)
        {
            connection.Ftp.MaxDownloadSpeed = this.maxDownloadSpeed;
            connection.Ftp.MaxUploadSpeed = this.maxUploadSpeed;
            connection.Ftp.UseLargeBuffers = this.useLargeBuffers;
            connection.Ftp.AllowCopy = this.allowCopy;
            connection.Ftp.ModeZ = this.modez;
            connection.Ftp.LoggingLevel = this.loggingLevel;
            connection.Ftp.Timeout = this.timeout;
            connection.Ftp.Anonymous = this.anonymous;
            connection.Ftp.TransferType = this.transferType;
            connection.Ftp.AllowedSuite = this.ftpAllowedSuite;
            connection.Ftp.CertificatePath = this.certificatePath;
        }
    }
}
