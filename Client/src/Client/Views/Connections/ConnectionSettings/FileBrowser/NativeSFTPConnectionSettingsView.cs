/*
 * Edits the settings of a native SFTP connection in a GTK view whose widgets come from a builder.
 * The constructor creates the port selectors, the private key editor and the password entries,
 * then calls LoadSettings, which copies the connection's Ftp values into widgets and private
 * fields. Toggle and selection handlers all route to SetControlStates, which derives widget
 * sensitivity and visibility from the current checkbox and combo values. SaveInConnection
 * validates host and user name, then writes the widget values, the private key, the SSH gateway
 * rows and the carried-over private fields back into the connection's Ftp settings. OptionChanged
 * reacts to credential and host source changes sent by the surrounding dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Converters;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Client.Interfaces;
using Client.Windows;
using Client.Windows.Select;
using Client.Views.TreeView;
using TreeView = Gtk.TreeView;
using Daldevel.RemoteDesktopManager.Properties;
using System.Windows.Forms;
using Client.Views.Connections.ConnectionSettings;
using Core;
using Daldevel.RemoteDesktopManager.Business.Interfaces;
using Daldevel.RemoteDesktopManager.Data.Interfaces;

namespace Client.Views.Connections.ConnectionSettings.FileBrowser
{
    /// <summary>
    /// Settings editor registered for the native SFTP type descriptor. It implements
    /// IOptionChangeAware, so the enclosing dialog can push credential and host source changes into
    /// it through OptionChanged.
    /// </summary>
    [EditorForTypeDescriptor(typeof(NativeSftpConnectionTypeDescriptor))]
    public class NativeSFTPConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// Used as the initial port of the main port selector before LoadSettings applies the
        /// stored port.
        /// </summary>
        private const int DEFAULT_PORT = 22;
        /// <summary>
        /// Initial proxy port, also written back on save whenever the proxy is turned off.
        /// </summary>
        private const int DEFAULT_PROXY_PORT = 3128;

        /// <summary>
        /// Index of the model column that holds the enum value in the combo boxes filled by
        /// WidgetUtils.PopulateLocalized; the three combo properties read it.
        /// </summary>
        private const int COLUMN_COMBOBOX_VALUE = 1;
        /// <summary>
        /// Gateway rows are appended as (host, port, gateway), so column 2 holds the SSHGateway
        /// object itself; GetCurrentSSHGateway and OnDeleteSSHGateway use the literal 2 for the
        /// same column.
        /// </summary>
        private const int COLUMN_STORESSH_VALUE = 2;
        #region Members
#pragma warning disable CS0649, CS0169

        /// <summary>
        /// Wraps the builder's raw password widget together with its show/hide button; it is built
        /// in the constructor, not bound by the builder attribute.
        /// </summary>
        private PasswordEntry txtPassword;
        private PasswordEntry txtProxyPassword;
        /// <summary>
        /// Child editor for the private key, added into gridPrivateKey; SaveInConnection reads its
        /// PrivateKey and SavePrivateKey writes it back.
        /// </summary>
        private PrivateKeySettingsView privateKeySettingsView;

        [Gtk.Builder.Object] private Gtk.Grid gridGeneral = null;
        [Gtk.Builder.Object] private Gtk.Box boxPortSelector = null;
        [Gtk.Builder.Object] private Gtk.Button butHost = null;
        [Gtk.Builder.Object] private Gtk.Button butShowPassword = null;
        [Gtk.Builder.Object] private Gtk.Button butPasswordGen = null;
        [Gtk.Builder.Object] private Gtk.Button butPort = null;
        [Gtk.Builder.Object] private Gtk.CheckButton chkAlwaysAskPassword = null;
        [Gtk.Builder.Object] private Gtk.CheckButton chkSendEmptyPassword = null;
        [Gtk.Builder.Object] private Gtk.CheckButton chkShowFilesInTreeView = null;
        [Gtk.Builder.Object] private Gtk.CheckButton chkShowHiddenFiles = null;
        [Gtk.Builder.Object] private Gtk.Entry txtHost = null;
        [Gtk.Builder.Object] private Gtk.Entry txtOTPPromptString = null;
        [Gtk.Builder.Object] private Gtk.Entry txtUsername = null;
        [Gtk.Builder.Object] private Gtk.Entry txtStartingLocation = null;
        [Gtk.Builder.Object] private Gtk.Label lblHost = null;
        [Gtk.Builder.Object] private Gtk.Label lblPasswordAgoValue = null;
        [Gtk.Builder.Object] private Gtk.Label lblPassword = null;
        [Gtk.Builder.Object] private Gtk.Label lblUserName = null;
        [Gtk.Builder.Object] private PasswordStrength txtPasswordStrength = null;

        [Gtk.Builder.Object] private Gtk.Grid gridPrivateKey = null;

        [Gtk.Builder.Object] private Gtk.Grid gridProxy = null;
        [Gtk.Builder.Object] private Gtk.Box boxPortSelectorProxy = null;
        [Gtk.Builder.Object] private Gtk.Button butProxyPort;
        [Gtk.Builder.Object] private Gtk.CheckButton chkBypassProxyOnLocal = null;
		[Gtk.Builder.Object] private Gtk.CheckButton chkUseProxy = null;
        [Gtk.Builder.Object] private Gtk.ComboBox cbProxyType = null;
        [Gtk.Builder.Object] private Gtk.Entry txtProxyUrl = null;
        [Gtk.Builder.Object] private Gtk.Entry txtProxyUserName = null;
        [Gtk.Builder.Object] private Gtk.Entry txtProxyDomain = null;
        /// <summary>
        /// Size group for the proxy rows; SetControlStates shows or hides all of its widgets
        /// together according to chkUseProxy.
        /// </summary>
        [Gtk.Builder.Object] private SizeGroup sgProxy = null;
        [Gtk.Builder.Object] private PasswordStrength txtProxyPasswordStrength;

        [Gtk.Builder.Object] private Gtk.Grid gridSSH = null;
        [Gtk.Builder.Object] private Gtk.Frame frmSSHGatewayList = null;
        [Gtk.Builder.Object] private Gtk.Button butEditSSHGateway = null;
        [Gtk.Builder.Object] private Gtk.Button butDeleteSSHGateway = null;
        [Gtk.Builder.Object] private Gtk.Button butMoveUpSSHGateway = null;
        [Gtk.Builder.Object] private Gtk.Button butMoveDownSSHGateway = null;
        [Gtk.Builder.Object] private CheckButton chkUseSSHGateway = null;
        [Gtk.Builder.Object] private Gtk.ListStore storeSSHGateway = null;
        [Gtk.Builder.Object] private Gtk.TreeView tvSSHGateway = null;

        [Gtk.Builder.Object] private Gtk.Grid gridAdvanced = null;
        [Gtk.Builder.Object] private Gtk.Button butBrowse = null;
        [Gtk.Builder.Object] private Gtk.Button butBrowseLogPath = null;
        [Gtk.Builder.Object] private Gtk.Button butAlgorithmSupportSettings = null;
        [Gtk.Builder.Object] private Gtk.CheckButton chkLogToFile = null;
        [Gtk.Builder.Object] private Gtk.CheckButton chkShowLocalFiles = null;
        [Gtk.Builder.Object] private Gtk.CheckButton chkShowLogs = null;
        [Gtk.Builder.Object] private Gtk.CheckButton chkUseSshAuthenticationAgent = null;
        [Gtk.Builder.Object] private Gtk.ComboBox cbAlgorithmSupportMode = null;
        [Gtk.Builder.Object] private Gtk.ComboBox cbServerType = null;
        [Gtk.Builder.Object] private Gtk.Entry txtLocalPath = null;
        [Gtk.Builder.Object] private Gtk.Entry txtLogPath = null;
        [Gtk.Builder.Object] private Gtk.Entry txtServerCommand = null;
        [Gtk.Builder.Object] private Gtk.Label lblLocalPath = null;
        /// <summary>
        /// Warning shown only while the authentication agent option is checked.
        /// </summary>
        [Gtk.Builder.Object] private Gtk.Label lblTheEntrysPrivateKeyWillBeIgnoredToAvoidConflictWithTheAgent = null;
        [Gtk.Builder.Object] private Gtk.Label lblVerbose = null;
        [Gtk.Builder.Object] private Gtk.SpinButton numVerbose = null;

        private PortSelectorButton portSelectorButton;
        private PortSelectorButton proxyPortSelectorButton;
        /// <summary>
        /// Starts true so SetControlStates does nothing until LoadSettings has filled every widget;
        /// LoadSettings clears it just before its final SetControlStates call.
        /// </summary>
        private bool isLoading = true;

        /// <summary>
        /// These fields hold connection settings that no widget in this view edits.
        /// LoadRebexFTPSettings copies them in and SaveRebexFTPSettings writes them back unchanged,
        /// so a save does not reset them.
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
        /// Cipher, host key, key exchange and MAC algorithm lists, in that order.
        /// OnAlgorithmSupportSettings edits them, and SaveInConnection stores them only when the
        /// support mode is Custom.
        /// </summary>
        private (string, string, string, string) sshAlgorithmLists;
        private int timeout;
        private FtpTransferType transferType;
        private bool useLargeBuffers;

        #endregion

#pragma warning restore CS0649, CS0169

        #region Constructor

        /// <summary>
        /// Construction order matters: the port selectors, key editor and password entries must
        /// exist before LoadSettings assigns their values, so LoadSettings is called last.
        /// </summary>
        public NativeSFTPConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            portSelectorButton = new PortSelectorButton(DEFAULT_PORT);
            boxPortSelector.Add(portSelectorButton);

            proxyPortSelectorButton = new PortSelectorButton(DEFAULT_PROXY_PORT);
            boxPortSelectorProxy.Add(proxyPortSelectorButton);

            privateKeySettingsView = new PrivateKeySettingsView(Engine);
            gridPrivateKey.Add(privateKeySettingsView);

            // TouchConnection is set only on the main password entry; the proxy password entry
            // below gets no connection.
            txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butShowPassword"))) {TouchConnection = this.Connection};
            txtProxyPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtProxyPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butProxyShowPassword")));
            // Binding the strength meters to the entries lets them follow the passwords that
            // LoadSettings later assigns.
            txtPasswordStrength.PasswordEntry = txtPassword;
            txtProxyPasswordStrength.PasswordEntry = txtProxyPassword;
            LoadSettings(connection);
        }

        #endregion

        #region Properties

		/// <summary>
		/// Reads the enum value from the active row of the combo, or the enum's default value when
		/// no row is active. SetControlStates compares it with Custom, and SaveInConnection stores
		/// it.
		/// </summary>
		private TerminalAlgorithmSupportMode AlgorithmSupportMode
		{
			get
			{
				TreeIter iter;

				if (cbAlgorithmSupportMode.GetActiveIter(out iter)) {
					return (TerminalAlgorithmSupportMode)cbAlgorithmSupportMode.Model.GetValue(iter, COLUMN_COMBOBOX_VALUE);
				}
				return default;
			}
		}
		/// <summary>
		/// Falls back to SOCKS5 when no proxy type row is active, the same value saved when the
		/// proxy is off.
		/// </summary>
		private FtpProxyType ProxyType
		{
			get
			{
				TreeIter iter;

				if (cbProxyType.GetActiveIter(out iter)) {
					return (FtpProxyType)cbProxyType.Model.GetValue(iter, COLUMN_COMBOBOX_VALUE);
				}
				return FtpProxyType.SOCKS5;
			}
		}
		/// <summary>
		/// Falls back to Other when no server type row is active.
		/// </summary>
		private ProtocolsServerType ServerType
		{
			get
			{
				TreeIter iter;

				if (cbServerType.GetActiveIter(out iter)) {
					return (ProtocolsServerType)cbServerType.Model.GetValue(iter, COLUMN_COMBOBOX_VALUE);
				}
				return ProtocolsServerType.Other;
			}
		}

        #endregion

        #region Methods
        /// <summary>
        /// Recomputes every dependent widget state from the current inputs. It is safe to call
        /// repeatedly, and most handlers call only this method.
        /// </summary>
        public void SetControlStates()
        {
            // Until LoadSettings finishes, returning early keeps states from being computed from
            // partly loaded widgets.
            if (isLoading)
            {
                return;
            }

            // Host fields are locked when the host comes from a repository, which OptionChanged
            // decides.
            txtHost.Sensitive = !UseHostRepository;
            lblHost.Sensitive = txtHost.Sensitive;
            butHost.Sensitive = txtHost.Sensitive;

            txtUsername.Sensitive = !UseCredentialRepository;
            lblUserName.Sensitive = txtUsername.Sensitive;

            // Password, show and generate buttons are enabled only if every condition is clear.
            // For example, with no credential repository, shared passwords allowed and both
            // password checkboxes off, all three are enabled; checking "always ask" disables them.
            butShowPassword.Sensitive = butPasswordGen.Sensitive = txtPassword.Sensitive = !UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword && !chkAlwaysAskPassword.Active && !chkSendEmptyPassword.Active;
            lblPassword.Sensitive = txtPassword.Sensitive;
            // Always-ask and send-empty disable each other, so at most one of the two can be
            // switched on from the UI; SaveInConnection enforces the same rule again.
            chkAlwaysAskPassword.Sensitive = !UseCredentialRepository && !chkSendEmptyPassword.Active;
            chkSendEmptyPassword.Sensitive = !chkAlwaysAskPassword.Active;

            lblTheEntrysPrivateKeyWillBeIgnoredToAvoidConflictWithTheAgent.Visible = chkUseSshAuthenticationAgent.Active;

            lblVerbose.Sensitive = chkShowLogs.Active;
            numVerbose.Sensitive = chkShowLogs.Active;
            chkLogToFile.Sensitive = chkShowLogs.Active;
            // The log path needs both the log-to-file box enabled (logs shown) and checked.
            txtLogPath.Sensitive = chkLogToFile.Sensitive && chkLogToFile.Active;
            butBrowseLogPath.Sensitive = txtLogPath.Sensitive;

            lblLocalPath.Visible = chkShowLocalFiles.Active;
            txtLocalPath.Visible = chkShowLocalFiles.Active;
            butBrowse.Visible = chkShowLocalFiles.Active;

            // Every widget in the proxy size group is shown or hidden as one unit.
            sgProxy.Widgets.ForEach(widget => widget.Visible = chkUseProxy.Active);

            butBrowse.Sensitive = chkShowLocalFiles.Active;
            txtLocalPath.Sensitive = chkShowLocalFiles.Active;

            // The algorithm settings button appears only in Custom mode, because only then are the
            // lists saved.
            butAlgorithmSupportSettings.Visible = AlgorithmSupportMode == TerminalAlgorithmSupportMode.Custom;

            frmSSHGatewayList.Sensitive = chkUseSSHGateway.Active;


            // Without a selected gateway row, none of the row actions apply, so they are all
            // disabled and the method stops here.
            if (!tvSSHGateway.Selection.GetSelected(out TreeIter iter))
            {
                butEditSSHGateway.Sensitive = false;
                butDeleteSSHGateway.Sensitive = false;
                butMoveUpSSHGateway.Sensitive = false;
                butMoveDownSSHGateway.Sensitive = false;
                return;
            }

            butEditSSHGateway.Sensitive = true;
            butDeleteSSHGateway.Sensitive = true;

            // The iterators are copied because IterPrevious and IterNext move the iterator passed
            // by ref; the return values tell whether a neighbour exists. The first row disables
            // Move up, and the last row disables Move down.
            TreeIter prevIter = iter;
            TreeIter nextIter = iter;
            var hasPrevious = storeSSHGateway.IterPrevious(ref prevIter);
            var hasNext = storeSSHGateway.IterNext(ref nextIter);

            butMoveUpSSHGateway.Sensitive = hasPrevious;
            butMoveDownSSHGateway.Sensitive = hasNext;
        }

        /// <summary>
        /// Reacts to option signals from the parent dialog, matched by option name string. Values
        /// that are not of the expected enum type are ignored.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            if(optionName == "CredentialConnectionID")
            {
                if (option is CredentialSourceMode sourceMode)
                {
                    // Only manual credentials allow typing a password here. Any other source
                    // disables the password widgets directly, without going through
                    // SetControlStates.
                    var passwordFieldSensitive = sourceMode == CredentialSourceMode.ManualCredentials;

                    txtPassword.Sensitive = passwordFieldSensitive;
                    butPasswordGen.Sensitive = passwordFieldSensitive;
                    butShowPassword.Sensitive = passwordFieldSensitive;
                    chkAlwaysAskPassword.Sensitive = passwordFieldSensitive;

                    // Every source other than ManualCredentials ends with UseCredentialRepository
                    // set to true. LoggedCredentials is matched explicitly, and the else branch
                    // yields true for the remaining non-manual modes.
                    if (sourceMode == CredentialSourceMode.LoggedCredentials)
                    {
                        UseCredentialRepository = true;
                    }
                    else
                    {
                        UseCredentialRepository = sourceMode != CredentialSourceMode.ManualCredentials;
                    }
                }
            }

            if(optionName == "UseHostRepository")
            {
                if (option is HostSourceMode sourceMode)
                {
                    // LoggedHost and DBSources both mark the host as coming from a repository; any
                    // other mode makes the host editable again.
                    if(sourceMode == HostSourceMode.LoggedHost)
                    {
                        UseHostRepository = true;
                    }
                    else
                    {
                        UseHostRepository = sourceMode == HostSourceMode.DBSources;
                    }

                    // Called only for the host change, so the host field sensitivity updates
                    // immediately.
                    SetControlStates();
                }
            }
        }

        /// <summary>
        /// Returns false, leaving the connection as it was, when validation fails; otherwise it
        /// writes all settings and returns true.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {

            // The host is required only when the user can type it. If it is locked or comes from a
            // repository, an empty host is accepted.
            if (string.IsNullOrWhiteSpace(txtHost.Text) && (txtHost.Sensitive && !UseHostRepository))
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            // Unlike the host check, whitespace alone counts as a user name here, because only
            // null or empty strings are rejected.
            if (string.IsNullOrEmpty(txtUsername.Text) && txtUsername.Sensitive)
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            // An SFTP connection is switched to NativeSFTP and saved in full. A connection of any
            // other non-native type instead has its Ftp fields cleared and returns early, skipping
            // the rest of the save.
            if (connectionToSave.ConnectionType == ConnectionType.SFTP)
            {
                connectionToSave.ConnectionType = ConnectionType.NativeSFTP;
            }
            else if (connectionToSave.ConnectionType != ConnectionType.NativeSFTP)
            {
                connectionToSave.Ftp.Host = string.Empty;
                connectionToSave.Ftp.UserName = string.Empty;
                connectionToSave.Ftp.Password = string.Empty;
                connectionToSave.Ftp.AlwaysAskForPassword = false;
                connectionToSave.Ftp.SendEmptyPassword = false;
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

            connectionToSave.Ftp.Host = txtHost.Text;
            connectionToSave.Ftp.Port = portSelectorButton.Port;
            // Disabled fields save an empty string instead of their text, so a repository-provided
            // user name or password is not copied into the entry.
            connectionToSave.Ftp.UserName = txtUsername.Sensitive ? txtUsername.Text : string.Empty;
            connectionToSave.Ftp.Password = txtPassword.Sensitive ? txtPassword.Password : string.Empty;
            // these 2 properties are mutually exclusive, so we saved them this way to prevent setting both properties to true
            connectionToSave.Ftp.AlwaysAskForPassword = chkAlwaysAskPassword.Active && !UseCredentialRepository && !chkSendEmptyPassword.Active;
            connectionToSave.Ftp.SendEmptyPassword = chkSendEmptyPassword.Active && !chkAlwaysAskPassword.Active;
            connectionToSave.Ftp.Directory = txtStartingLocation.Text;
            connectionToSave.Ftp.ShowFilesInTreeView = chkShowFilesInTreeView.Active;
            connectionToSave.Ftp.ShowHiddenFiles = chkShowHiddenFiles.Active;
            connectionToSave.Ftp.ExpectedOTPPrompt = txtOTPPromptString.Text;
            connectionToSave.Ftp.UseProxy = chkUseProxy.Active;

            // With the proxy on, all proxy fields come from the widgets. With it off, they are
            // reset to fixed defaults so stale proxy data is not kept.
            if (chkUseProxy.Active)
            {
                connectionToSave.Ftp.ProxyUrl = txtProxyUrl.Text;
                connectionToSave.Ftp.ProxyType = ProxyType;
                connectionToSave.Ftp.ProxyPort = proxyPortSelectorButton.Port;
                connectionToSave.Ftp.ProxyBypassOnLocal = chkBypassProxyOnLocal.Active;
                connectionToSave.Ftp.ProxyUserName = txtProxyUserName.Text;
                connectionToSave.Ftp.ProxyDomain = txtProxyDomain.Text;
                connectionToSave.Ftp.ProxyPassword = txtProxyPassword.Password;
            }
            else
            {
                connectionToSave.Ftp.ProxyUrl = null;
                connectionToSave.Ftp.ProxyType = FtpProxyType.SOCKS5;
                connectionToSave.Ftp.ProxyPort = DEFAULT_PROXY_PORT;
                connectionToSave.Ftp.ProxyBypassOnLocal = false;
                connectionToSave.Ftp.ProxyUserName = string.Empty;
                connectionToSave.Ftp.ProxyDomain = string.Empty;
                connectionToSave.Ftp.ProxyPassword = string.Empty;
            }

            // Private Key
            SavePrivateKey(privateKeySettingsView.PrivateKey, connectionToSave);

            connectionToSave.Ftp.CommandReplyLogEnabled = chkShowLogs.Active;
            // With logs off, the verbose level is forced to 0 and file logging is cleared.
            // LoadSettings turns logs back on when the level is above 0 or command/reply logging
            // is enabled.
            connectionToSave.Ftp.VerboseLevel = chkShowLogs.Active ? System.Convert.ToInt32(numVerbose.Value) : 0;
            connectionToSave.Ftp.LogToFile = chkShowLogs.Active && chkLogToFile.Active;
            connectionToSave.Ftp.LogPath = chkShowLogs.Active && chkLogToFile.Active ? txtLogPath.Text : string.Empty;
            connectionToSave.Ftp.UseSshAuthenticationAgent = chkUseSshAuthenticationAgent.Active;
            connectionToSave.Ftp.ShowLocalFiles = chkShowLocalFiles.Active;
            connectionToSave.Ftp.LocalPath = txtLocalPath.Text;
            connectionToSave.Ftp.ServerCommand = txtServerCommand.Text;
            connectionToSave.Ftp.ServerType = ServerType;
            connectionToSave.Ftp.AlgorithmSupportMode = AlgorithmSupportMode;

			// Algorithm lists edited in the dialog persist only in Custom mode; any other mode
			// saves empty lists.
			if (connectionToSave.Ftp.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Custom) {
				connectionToSave.Ftp.SshAlgorithmCipherList = sshAlgorithmLists.Item1;
				connectionToSave.Ftp.SshAlgorithmHostKeyList = sshAlgorithmLists.Item2;
				connectionToSave.Ftp.SshAlgorithmKexList = sshAlgorithmLists.Item3;
				connectionToSave.Ftp.SshAlgorithmMacList = sshAlgorithmLists.Item4;
			} else {
				connectionToSave.Ftp.SshAlgorithmCipherList = string.Empty;
				connectionToSave.Ftp.SshAlgorithmHostKeyList = string.Empty;
				connectionToSave.Ftp.SshAlgorithmKexList = string.Empty;
				connectionToSave.Ftp.SshAlgorithmMacList = string.Empty;
			}

            var sshGatewayList = new List<SSHGateway>();

            // Walks every store row in order, so the saved array keeps the list order set by the
            // move buttons; returning false continues the iteration.
            storeSSHGateway.Foreach((model, path, iter) =>
            {
                sshGatewayList.Add((SSHGateway) model.GetValue(iter, COLUMN_STORESSH_VALUE));
                return false;
            });

            // Checking the gateway box with an empty list still saves UseSSHGateway as false and
            // an empty array.
            connectionToSave.Ftp.UseSSHGateway = chkUseSSHGateway.Active && sshGatewayList.Count > 0;
            connectionToSave.Ftp.SSHGateways = connectionToSave.Ftp.UseSSHGateway ? sshGatewayList.ToArray() : Array.Empty<SSHGateway>();

            // Writes the carried-over fields back last so they keep the values read at load time.
            SaveRebexFTPSettings(connectionToSave);
            return true;
        }

        /// <summary>
        /// Fills every widget and cached field from the connection, then clears isLoading and
        /// applies control states. The order matters: the combos are populated here, and
        /// SetControlStates reads them.
        /// </summary>
        private void LoadSettings(Connection connection)
        {
			portSelectorButton.Port = connection.Ftp.Port;
            // The password and prompt values read from the TeamViewer settings are replaced by the
            // Ftp values assigned further down.
            txtPassword.Password = Connection.TeamViewer.Password;
            chkAlwaysAskPassword.Active = connection.TeamViewer.PromptForPassword;
            privateKeySettingsView.LoadPrivateKey(Engine, ToDataPrivateKey(connection), Connection);

            txtHost.Text = connection.Ftp.Host;
            txtUsername.Text = connection.Ftp.UserName;
            txtPassword.Password = connection.Ftp.Password;
            txtOTPPromptString.Text = connection.Ftp.ExpectedOTPPrompt;
            lblPasswordAgoValue.Text = connection.PasswordAgoLabel;
            // The password age label is shown only when a password is stored.
            lblPasswordAgoValue.Visible = !string.IsNullOrEmpty(txtPassword.Password);
            chkAlwaysAskPassword.Active = connection.Ftp.AlwaysAskForPassword;
            chkSendEmptyPassword.Active = connection.Ftp.SendEmptyPassword;
            txtStartingLocation.Text = connection.Ftp.Directory;
            chkShowFilesInTreeView.Active = connection.Ftp.ShowFilesInTreeView;
            chkShowHiddenFiles.Active = connection.Ftp.ShowHiddenFiles;

            if (connection.Ftp.Port >= 0 && connection.Ftp.Port != 21)
            {
                portSelectorButton.Port = connection.Ftp.Port;
            }

            chkUseProxy.Active = connection.Ftp.UseProxy;
            txtProxyUrl.Text = connection.Ftp.ProxyUrl;
            chkBypassProxyOnLocal.Active = connection.Ftp.ProxyBypassOnLocal;
            proxyPortSelectorButton.Port = connection.Ftp.ProxyPort;
            txtProxyUserName.Text = connection.Ftp.ProxyUserName;
            txtProxyDomain.Text = connection.Ftp.ProxyDomain;
            txtProxyPassword.Password = connection.Ftp.ProxyPassword;

            privateKeySettingsView.LoadPrivateKey(Engine, ToDataPrivateKey(connection), connection);
            // Fills the combo with localized enum values and activates the row whose value matches
            // the stored proxy type.
            WidgetUtils.PopulateLocalized<FtpProxyType>(cbProxyType, value => value == connection.Ftp.ProxyType);

            // Logs count as on if either a verbose level is set or command/reply logging is
            // enabled. For example, level 0 with command/reply logging enabled still checks the
            // box.
            chkShowLogs.Active = connection.Ftp.VerboseLevel > 0 || connection.Ftp.CommandReplyLogEnabled;

            numVerbose.Value = connection.Ftp.VerboseLevel;

            chkLogToFile.Active = connection.Ftp.LogToFile;
            txtLogPath.Text = connection.Ftp.LogPath;
            chkUseSshAuthenticationAgent.Active = connection.Ftp.UseSshAuthenticationAgent;
			WidgetUtils.PopulateLocalized(cbAlgorithmSupportMode, value => value == connection.Ftp.AlgorithmSupportMode);
            chkShowLocalFiles.Active = connection.Ftp.ShowLocalFiles;
            txtLocalPath.Text = connection.Ftp.LocalPath;
            txtServerCommand.Text = connection.Ftp.ServerCommand;
            WidgetUtils.PopulateLocalized<ProtocolsServerType>(cbServerType, value => value == connection.Ftp.ServerType);

            chkUseSSHGateway.Active = connection.Ftp.UseSSHGateway;

            // Gateway rows are loaded only when gateways are in use. Otherwise the store keeps
            // whatever rows the builder defined.
            if (connection.Ftp.UseSSHGateway)
            {
                storeSSHGateway.Clear();

                if (!connection.Ftp.SSHGateways.IsNullOrEmpty())
                {
                    foreach (var sshGateway in connection.Ftp.SSHGateways)
                    {
                        // Row layout is host, port, then the gateway object in column 2.
                        storeSSHGateway.AppendValues(sshGateway.Host, sshGateway.Port, sshGateway);
                    }
                }
            }

            LoadRebexFTPSettings(connection);

            // Cached so the algorithm dialog can edit it and SaveInConnection can write it back.
            sshAlgorithmLists = (connection.Ftp.SshAlgorithmCipherList, connection.Ftp.SshAlgorithmHostKeyList, connection.Ftp.SshAlgorithmKexList, connection.Ftp.SshAlgorithmMacList);

            // Clearing the flag only at the end means SetControlStates runs once, with every
            // widget filled.
            if (isLoading)
            {
                isLoading = false;
            }
            SetControlStates();
        }

        /// <summary>
        /// Returns the gateway object of the selected row, or null when nothing is selected.
        /// </summary>
        private SSHGateway GetCurrentSSHGateway()
        {
            if (!tvSSHGateway.Selection.GetSelected(out TreeIter iter))
                return null;

            return storeSSHGateway.GetValue(iter, 2) as SSHGateway;
        }

        /// <summary>
        /// Appends a new row only when the dialog ends with Ok; cancelling leaves the store
        /// unchanged.
        /// </summary>
        private void OnAddSSHGateway(object sender, EventArgs args)
        {
            using (var window = new EditSSHGatewayWindow(new SSHGateway(), Connection))
            {

                var response = window.Run();

                if (response != (int)ResponseType.Ok)
                    return;

                var sshGateway = window.GetSSHGateway();
                storeSSHGateway.AppendValues(sshGateway.Host, sshGateway.Port, sshGateway);
            }
            SetControlStates();
        }

        /// <summary>
        /// Edits the selected gateway in a dialog and, on Ok, overwrites that same row with the
        /// dialog's result.
        /// </summary>
        private void OnEditSSHGateway(object sender, EventArgs args)
        {
            var sshGateway = GetCurrentSSHGateway();

            if (sshGateway == null)
                return;

            using (var window = new EditSSHGatewayWindow(sshGateway, Connection))
            {
                var response = window.Run();

                if (response != (int)ResponseType.Ok)
                    return;

                sshGateway = window.GetSSHGateway();
                // The selection is read again to get the row iterator. The store is updated at
                // that row with host, port and object, so the visible columns stay in sync.
                tvSSHGateway.Selection.GetSelected(out TreeIter iter);
                storeSSHGateway.SetValues(iter, sshGateway.Host, sshGateway.Port, sshGateway);
            }
            SetControlStates();
        }

        /// <summary>
        /// Deletes the selected row only after the user confirms. Rows whose column 2 holds no
        /// SSHGateway are left alone.
        /// </summary>
        private void OnDeleteSSHGateway(object sender, EventArgs args)
        {
            if (!tvSSHGateway.Selection.GetSelected(out TreeIter iter))
                return;

            if (!(storeSSHGateway.GetValue(iter, 2) is SSHGateway _))
                return;

            if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) != DialogResult.Yes)
                return;

            storeSSHGateway.Remove(ref iter);
            SetControlStates();
        }

        /// <summary>
        /// Swaps the selected row with the next one. This relies on Move down being enabled only
        /// when a next row exists, as set in SetControlStates.
        /// </summary>
        private void OnMoveDownSSHGateway(object sender, EventArgs args)
        {
            if (!tvSSHGateway.Selection.GetSelected(out TreeIter iter))
                return;

            var nextIter = iter;
            storeSSHGateway.IterNext(ref nextIter);

            storeSSHGateway.MoveAfter(iter, nextIter);

            SetControlStates();
        }

        /// <summary>
        /// Swaps the selected row with the previous one. Move up is enabled only when a previous
        /// row exists.
        /// </summary>
        private void OnMoveUpSSHGateway(object sender, EventArgs args)
        {
            if (!tvSSHGateway.Selection.GetSelected(out TreeIter iter))
                return;

            var prevIter = iter;
            storeSSHGateway.IterPrevious(ref prevIter);

            storeSSHGateway.MoveBefore(iter, prevIter);

            SetControlStates();
        }

        /// <summary>
        /// Keeps the edit, delete and move buttons in step with the current selection.
        /// </summary>
        private void OnSSHGatewaySelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

		private void OnAlgorithmSupportChanged(object sender, EventArgs args)
		{
			SetControlStates();
		}

		/// <summary>
		/// Opens the algorithm dialog with the cached lists and replaces them only on Ok. The new
		/// values reach the connection only when SaveInConnection runs in Custom mode.
		/// </summary>
		private void OnAlgorithmSupportSettings(object sender, EventArgs args)
		{
			using (TerminalAlgorithmSupportSettingsWindow portSelector = new TerminalAlgorithmSupportSettingsWindow()) {

				portSelector.LoadConnectionInControls(sshAlgorithmLists.Item1, sshAlgorithmLists.Item2, sshAlgorithmLists.Item3, sshAlgorithmLists.Item4);

				if (portSelector.Run() == (int)ResponseType.Ok) {
					var lists = portSelector.SaveConnectionFromControls();
					sshAlgorithmLists.Item1 = lists.Item1;
					sshAlgorithmLists.Item2 = lists.Item2;
					sshAlgorithmLists.Item3 = lists.Item3;
					sshAlgorithmLists.Item4 = lists.Item4;
				}
			}
		}

        private void OnAlwaysAskPassword(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnSendEmptyPassword(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// An empty folder selection keeps the current local path.
        /// </summary>
        private void OnBrowse(object sender, EventArgs args)
        {
            UIManager.ShowSelectFolder((filePath) =>
            {
                if (string.IsNullOrEmpty(filePath))
                    return;

                txtLocalPath.Text = filePath;
            }, txtLocalPath.Text);
        }

        private void OnBrowseLogPath(object sender, EventArgs args)
        {
            // Only the first selected file is used as the log path; an empty or null selection
            // keeps the current path.
            UIManager.ShowOpenPanel(FilterConsts.LOG_FILTER, false, filenames =>
            {
                if (filenames.IsNullOrEmpty())
                    return;

                txtLogPath.Text = filenames[0];

            }, txtLogPath.Text);
        }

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
        /// Generates a password using the complexity linked to the connection. A null or empty
        /// result leaves the password unchanged.
        /// </summary>
        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            var (password, passwordConfiguration) = UIManager.ShowPasswordGenerator(Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));

            if (string.IsNullOrEmpty(password))
                return;

            txtPassword.Password = password;

            // If the parent dialog dispatches option signals, it is sent the generator's
            // configuration so it can update the expiration.
            if (WidgetUtils.GetParentOfType<Dialog>(this) is IOptionChangeDispatcher dialog)
            {
                dialog.DispatchSignal(this, "UpdateExpirationFromConfiguration", passwordConfiguration);
            }

            SetControlStates();
        }

        /// <summary>
        /// The proxy password generator runs without a complexity setting, and the current proxy
        /// password is kept when the generator returns nothing.
        /// </summary>
        private void ShowProxyPasswordGenerator(object sender, EventArgs args)
        {
            var (password, _) = UIManager.ShowPasswordGenerator(Engine, true, null);

            txtProxyPassword.Password = !string.IsNullOrEmpty(password) ? password : txtProxyPassword.Password;

            SetControlStates();
        }

        /// <summary>
        /// Caches settings that this view does not display so that SaveRebexFTPSettings can restore
        /// them on save.
        /// </summary>
        private void LoadRebexFTPSettings(Connection connection)
        {
            maxDownloadSpeed = connection.Ftp.MaxDownloadSpeed;
            maxUploadSpeed = connection.Ftp.MaxUploadSpeed;
            useLargeBuffers = connection.Ftp.UseLargeBuffers;
            allowCopy = connection.Ftp.AllowCopy;
            modez = connection.Ftp.ModeZ;
            loggingLevel = connection.Ftp.LoggingLevel;
            timeout = connection.Ftp.Timeout;
            anonymous = connection.Ftp.Anonymous;
            transferType = connection.Ftp.TransferType;
            ftpAllowedSuite = connection.Ftp.AllowedSuite;
            certificatePath = connection.Ftp.CertificatePath;
        }
        #endregion

        #region Private Key

        /// <summary>
        /// Converts the connection's key settings into the editor's DataPrivateKey. Each key type
        /// fills only the fields it uses and sets the others to empty strings; a type not listed
        /// keeps just the key type and an empty passphrase.
        /// </summary>
        private DataPrivateKey ToDataPrivateKey(Connection connection)
        {
            var data = new DataPrivateKey() {PrivateKeyPassPhrase = string.Empty, PrivateKeyType = connection.Ftp.PrivateKeyType};

            switch (data.PrivateKeyType)
            {
                case PrivateKeyType.None:
                    data.PrivateKeyType = PrivateKeyType.None;
                    data.PrivateKeyConnectionID = string.Empty;
                    data.PrivateKeyFileName = string.Empty;
                    data.PrivateKeyData = string.Empty;
                    data.PrivateKeyPassPhrase = string.Empty;
                    data.PrivateKeySearchString = string.Empty;
                    data.PrivateKeyDynamicValue = string.Empty;
                    data.PrivateKeyDynamicDescription = string.Empty;
                    break;

                case PrivateKeyType.File:
                    data.PrivateKeyType = PrivateKeyType.File;
                    data.PrivateKeyConnectionID = string.Empty;
                    data.PrivateKeyFileName = connection.Ftp.PrivateKeyFileName;
                    data.PrivateKeyData = string.Empty;
                    data.PrivateKeyPromptForPassPhrase = connection.Ftp.PrivateKeyPromptForPassPhrase;
                    // A passphrase is passed only when the user is not prompted for it. When
                    // prompting is on, an empty string is passed instead.
                    data.PrivateKeyPassPhrase = !connection.Ftp.PrivateKeyPromptForPassPhrase ? connection.Ftp.PrivateKeyPassPhrase : string.Empty;
                    data.PrivateKeySearchString = string.Empty;
                    data.PrivateKeyDynamicValue = string.Empty;
                    data.PrivateKeyDynamicDescription = string.Empty;
                    break;

                case PrivateKeyType.Data:
                    data.PrivateKeyType = PrivateKeyType.Data;
                    data.PrivateKeyConnectionID = string.Empty;
                    data.PrivateKeyFileName = connection.Ftp.PrivateKeyFileName;
                    data.PrivateKeyData = connection.Ftp.PrivateKeyData;
                    data.PrivateKeyPromptForPassPhrase = connection.Ftp.PrivateKeyPromptForPassPhrase;
                    data.PrivateKeyPassPhrase = !connection.Ftp.PrivateKeyPromptForPassPhrase ? connection.Ftp.PrivateKeyPassPhrase : string.Empty;
                    data.PrivateKeySearchString = string.Empty;
                    data.PrivateKeyDynamicValue = string.Empty;
                    data.PrivateKeyDynamicDescription = string.Empty;
                    break;

                case PrivateKeyType.CredentialWindow:
                    data.PrivateKeyType = PrivateKeyType.CredentialWindow;
                    // Credential-based keys read their ID and dynamic values from the connection
                    // itself, not from its Ftp settings.
                    data.PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
                    data.PrivateKeyFileName = string.Empty;
                    data.PrivateKeyData = string.Empty;
                    data.PrivateKeyPassPhrase = string.Empty;
                    data.PrivateKeySearchString = string.Empty;
                    data.PrivateKeyDynamicValue = connection.PrivateKeyDynamicValue;
                    data.PrivateKeyDynamicDescription = connection.PrivateKeyDynamicDescription;
                    break;

                case PrivateKeyType.CredentialActiveSession:
                    data.PrivateKeyType = PrivateKeyType.CredentialActiveSession;
                    data.PrivateKeyConnectionID = string.Empty;
                    data.PrivateKeyFileName = string.Empty;
                    data.PrivateKeyData = string.Empty;
                    data.PrivateKeyPassPhrase = string.Empty;
                    data.PrivateKeySearchString = string.Empty;
                    data.PrivateKeyDynamicValue = string.Empty;
                    data.PrivateKeyDynamicDescription = string.Empty;
                    break;

                case PrivateKeyType.CredentialEntry:
                    data.PrivateKeyType = PrivateKeyType.CredentialEntry;
                    data.PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
                    data.PrivateKeyFileName = string.Empty;
                    data.PrivateKeyData = string.Empty;
                    data.PrivateKeyPassPhrase = string.Empty;
                    data.PrivateKeySearchString = string.Empty;
                    data.PrivateKeyDynamicValue = connection.PrivateKeyDynamicValue;
                    data.PrivateKeyDynamicDescription = connection.PrivateKeyDynamicDescription;
                    break;

                case PrivateKeyType.DynamicMatch:
                    data.PrivateKeyType = PrivateKeyType.DynamicMatch;
                    data.PrivateKeyConnectionID = string.Empty;
                    data.PrivateKeyFileName = string.Empty;
                    data.PrivateKeyData = string.Empty;
                    data.PrivateKeyPassPhrase = string.Empty;
                    // Dynamic matching passes only the search string.
                    data.PrivateKeySearchString = connection.PrivateKeySearchString;
                    data.PrivateKeyDynamicValue = string.Empty;
                    data.PrivateKeyDynamicDescription = string.Empty;
                    break;
            }


            return data;
        }

        /// <summary>
        /// Inverse of ToDataPrivateKey. ID, dynamic and search fields go to the connection, and
        /// type, passphrase, file and data go to its Ftp settings.
        /// </summary>
        private void SavePrivateKey(DataPrivateKey privateKey, Connection connection)
        {
            connection.PrivateKeyConnectionID = privateKey.PrivateKeyConnectionID;
            connection.PrivateKeyDynamicValue = privateKey.PrivateKeyDynamicValue;
            connection.PrivateKeyDynamicDescription = privateKey.PrivateKeyDynamicDescription;
            connection.PrivateKeySearchString = privateKey.PrivateKeySearchString;
            connection.Ftp.PrivateKeyType = privateKey.PrivateKeyType;
            connection.Ftp.PrivateKeyPassPhrase = privateKey.PrivateKeyPassPhrase;
            connection.Ftp.PrivateKeyPromptForPassPhrase = privateKey.PrivateKeyPromptForPassPhrase;
            connection.Ftp.PrivateKeyFileName = privateKey.PrivateKeyFileName;
            connection.Ftp.PrivateKeyData = privateKey.PrivateKeyData;
        }

        #endregion

        #region Rebex Settings

        /// <summary>
        /// Writes back the values cached by LoadRebexFTPSettings without change, so settings edited
        /// elsewhere survive a save from this view.
        /// </summary>
        private void SaveRebexFTPSettings(Connection connection)
        {
            connection.Ftp.MaxDownloadSpeed = maxDownloadSpeed;
            connection.Ftp.MaxUploadSpeed = maxUploadSpeed;
            connection.Ftp.UseLargeBuffers = useLargeBuffers;
            connection.Ftp.AllowCopy = allowCopy;
            connection.Ftp.ModeZ = modez;
            connection.Ftp.LoggingLevel = loggingLevel;
            connection.Ftp.Timeout = timeout;
            connection.Ftp.Anonymous = anonymous;
            connection.Ftp.TransferType = transferType;
            connection.Ftp.AllowedSuite = ftpAllowedSuite;
            connection.Ftp.CertificatePath = certificatePath;
        }

        #endregion
    }
}
