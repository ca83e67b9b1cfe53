/*
 * Lets the user edit the PowerShell remote console settings of a connection inside the connection
 * editor, on Linux. The constructor loads the connection's PowerShell values into the widgets,
 * then sets which widgets are enabled from the chosen mode and the credential and host sources.
 * SaveInConnection validates the host, then copies the widget values back onto the connection. The
 * port and the embedded script are kept in fields, not widgets: port and script dialogs update
 * them, the port setter keeps the port button's label in step, and saving writes both back. A
 * nested run-as grid loads and saves its own part of the connection.
 */
using Client.Controls;
using Client.Controls.ViewHandler;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// Ties this view to the PowerShell remote console connection type, so the editor uses it for
    /// such connections.
    /// </summary>
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.PowerShellRemoteConsoleConnectionTypeDescriptor))]
    public class PowerShellRemoteConsoleConnectionSettingsView : BaseConnectionSettingsView
    {
        [UI] private readonly Gtk.Entry txtUsername;
        [UI] private readonly Gtk.Entry txtDomain;

        /// <summary>
        /// Built by hand in the constructor from raw builder objects, so it carries no UI
        /// attribute, unlike the plain entries around it.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        [UI] private readonly Gtk.Entry txtHost;
        [UI] private readonly Gtk.Entry txtConfiguration;
        [UI] private readonly Gtk.Entry txtOtherParameters;

        [UI] private readonly Gtk.CheckButton chkUseSSL;
        [UI] private readonly Gtk.CheckButton chkSta;
        [UI] private readonly Gtk.CheckButton chkRunAsAdministrator;
        [UI] private readonly Gtk.CheckButton chkResizeWindow;

        [UI] private readonly Gtk.Button btnPort;

        [UI] private readonly Gtk.Box boxRunAs;
        [UI] private readonly Gtk.Label lblHost;
        [UI] private readonly Gtk.Grid gridMain;

        [UI] private readonly Gtk.ComboBox cbType;
        [UI] private readonly Gtk.ComboBox cbPowerShellVersion;

        [UI] private readonly Gtk.Box boxInfo;

        /// <summary>
        /// Holds -1 until a connection is loaded. Both -1 and 0 make the port button read as the
        /// default.
        /// </summary>
        private int port = -1;
        /// <summary>
        /// Kept outside any widget, because the script is edited in a separate window; it is
        /// written back to the connection on save.
        /// </summary>
        private string embeddedScript;

        private readonly RunAsConnectionSettingsGrid runAsConnectionSettingsGrid;

        public PowerShellRemoteConsoleConnectionSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionSettings/PowerShellRemoteConsoleConnectionSettingsView.cs")
        {
            // The password entry is paired with a reveal button, so the password can be shown or
            // hidden.
            this.txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("btnRevealPassword")));
            this.runAsConnectionSettingsGrid = new RunAsConnectionSettingsGrid(engine, null);
            this.boxRunAs.Add(this.runAsConnectionSettingsGrid);

            // Lets the grid enable or disable its rows to follow their controls' sensitivity.
            this.gridMain.EnableAutoRowSensitivity();

            this.boxInfo.Add(new InfoTextView { Text = MsgResources.TheFollowingOptionsAreNotSupportedOnTheLinuxPlatform });

            // Loading must come first: SetControlStates reads the mode selected here and the
            // run-as grid loaded here.
            LoadConnection();
            SetControlStates();
        }

        private PowerShellRemoteConsoleConnectionMode CurrentConnectionMode
        {
            get => this.cbType.GetSelectedValue<PowerShellRemoteConsoleConnectionMode>();
            set => this.cbType.SelectValue(value);
        }

        /// <summary>
        /// Setting the port also relabels the port button. For example, 5986 shows "5986", while 0
        /// or -1 shows the default label.
        /// </summary>
        private int Port
        {
            get => this.port;
            set
            {
                this.port = value;

                if (this.port == -1 || this.port == 0)
                {
                    this.btnPort.Label = UIResources.lblDefault;
                }
                else
                {
                    this.btnPort.Label = port.ToString();
                }
            }
        }

        /// <summary>
        /// Returns false and writes nothing when validation fails. Otherwise it overwrites the
        /// connection's PowerShell fields with the widget and field values.
        /// </summary>
        public override bool SaveInConnection(Connection connection)
        {
            if (!this.CanSaveFromControls())
            {
                return false;
            }

            connection.PowerShell.RemoteConsoleConnectionMode = this.CurrentConnectionMode;
            connection.PowerShell.Host = this.txtHost.Text;
            // Only the user name is trimmed; host, domain and password are stored as typed.
            connection.PowerShell.UserName = this.txtUsername.Text.Trim();
            connection.PowerShell.Domain = this.txtDomain.Text;
            connection.PowerShell.Password = this.txtPassword.Password;
            connection.PowerShell.Port = this.Port;
            connection.PowerShell.UseSSL = this.chkUseSSL.Active;
            connection.PowerShell.ConfigurationName = this.txtConfiguration.Text;
            connection.PowerShell.EmbeddedScript = this.embeddedScript;
            // The embedded flag follows the script, so clearing the script in the editor also
            // turns the flag off.
            connection.PowerShell.IsEmbeddedScript = !string.IsNullOrEmpty(this.embeddedScript);

            // The run-as grid saves its part first. The command run-as name, domain and password
            // are then emptied, whatever the grid wrote.
            this.runAsConnectionSettingsGrid.SaveInConnection(connection);
            connection.Cmd.RunAsUsername = string.Empty;
            connection.Cmd.RunAsDomain = string.Empty;
            connection.Cmd.RunAsPassword = string.Empty;

            connection.PowerShell.Other = this.txtOtherParameters.Text;

            connection.PowerShell.Version = this.cbPowerShellVersion.GetSelectedValue<PowerShellVersion>();
            connection.PowerShell.ResizeWindow = this.chkResizeWindow.Active;
            connection.PowerShell.Sta = this.chkSta.Active;
            connection.PowerShell.RunAsAdministrator = this.chkRunAsAdministrator.Active;

            return true;
        }

        private void EditEmbeddedScript()
        {
            // The window opens on the current script, with PowerShell as its language and a
            // monospace font.
            ScriptEditorWindow codeEditorWindow = new ScriptEditorWindow() { Monospace = true, Language = CodeEditorLanguage.Powershell, Script = this.embeddedScript };

            codeEditorWindow.Run();

            // Takes the window's script back after Run returns, whatever response closed it.
            this.embeddedScript = codeEditorWindow.Script;

            codeEditorWindow.Dispose();
        }

        /// <summary>
        /// The host label follows the mode. Enter asks for a URL, HyperV for a VM name, HyperVGuid
        /// for a VM id, and any other mode for a host.
        /// </summary>
        private void SetControlStates()
        {
            switch (this.CurrentConnectionMode)
            {
                case PowerShellRemoteConsoleConnectionMode.Enter:
                    this.lblHost.Text = StaticResources.Url;
                    break;
                case PowerShellRemoteConsoleConnectionMode.HyperV:
                    this.lblHost.Text = UIResources.lblVMName;
                    break;
                case PowerShellRemoteConsoleConnectionMode.HyperVGuid:
                    this.lblHost.Text = UIResources.lblVMId;
                    break;
                default:
                    this.lblHost.Text = UIResources.lblHost;
                    break;
            }

            // Fields that a repository provides are disabled, so the repository values are not
            // edited here.
            this.txtHost.Sensitive = !this.UseHostRepository;
            this.txtUsername.Sensitive = !this.UseCredentialRepository;
            this.txtDomain.Sensitive = !this.UseCredentialRepository;
            // The password also stays disabled when the data source turns off shared passwords.
            this.txtPassword.Sensitive = !this.UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword;

            // A throwaway connection lets the run-as grid report its current credential source
            // without changing the edited connection. Run as administrator is only enabled when
            // that source is the current credentials.
            Connection connection = new Connection();
            this.runAsConnectionSettingsGrid.SaveInConnection(connection);
            this.chkRunAsAdministrator.Sensitive = connection.RunAsConnection.CredentialSource == RunAsCredentialSource.CurrentCredentials;
            this.runAsConnectionSettingsGrid.SetControlStates();
        }

        private void LoadConnection()
        {
            var connection = this.Connection;

            List<PowerShellRemoteConsoleConnectionMode> powerShellRemoteConsoleConnectionModes = new List<PowerShellRemoteConsoleConnectionMode>()
            {
                PowerShellRemoteConsoleConnectionMode.PSSession,
                PowerShellRemoteConsoleConnectionMode.Enter,
                PowerShellRemoteConsoleConnectionMode.HyperVGuid,
                PowerShellRemoteConsoleConnectionMode.HyperV
            };

            List<PowerShellVersion> PowerShellVersions = new List<PowerShellVersion>()
            {
                PowerShellVersion.V7,
                PowerShellVersion.V5
            };

            //pwsh on Linux do not support the following mode.
            powerShellRemoteConsoleConnectionModes.Remove(connection.PowerShell.RemoteConsoleConnectionMode);
            PowerShellVersions.Remove(connection.PowerShell.Version);

            // The selector picks the item that matches the connection's stored value.
            this.cbType.PopulateLocalized(mode => (mode == connection.PowerShell.RemoteConsoleConnectionMode), powerShellRemoteConsoleConnectionModes.ToArray());
            this.cbPowerShellVersion.PopulateLocalized(version => (version == connection.PowerShell.Version), PowerShellVersions.ToArray());
            this.CurrentConnectionMode = connection.PowerShell.RemoteConsoleConnectionMode;

            this.txtHost.Text = connection.PowerShell.Host;
            this.txtUsername.Text = connection.PowerShell.UserName;
            this.txtDomain.Text = connection.PowerShell.Domain;
            this.txtPassword.Password = connection.PowerShell.Password;
            // Goes through the property, so the port button's label is set at load time.
            this.Port = connection.PowerShell.Port;
            this.chkUseSSL.Active = connection.PowerShell.UseSSL;
            this.txtConfiguration.Text = connection.PowerShell.ConfigurationName;
            this.embeddedScript = connection.PowerShell.EmbeddedScript;

            this.runAsConnectionSettingsGrid.LoadConnection(connection);
            this.txtOtherParameters.Text = connection.PowerShell.Other;
            this.chkResizeWindow.Active = connection.PowerShell.ResizeWindow;
            this.chkSta.Active = connection.PowerShell.Sta;
            this.chkRunAsAdministrator.Active = connection.PowerShell.RunAsAdministrator;
        }

        private bool CanSaveFromControls()
        {
            // The host is required unless a template or default settings are being edited, or the
            // host comes from the repository.
            if (string.IsNullOrEmpty(this.txtHost.Text) && !this.IsTemplateOrDefaultSettingsMode && !this.UseHostRepository)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, this.txtHost);
                return false;
            }

            return true;
        }

        private void OnPortGenerator(object sender, EventArgs args)
        {
            // A result of -1 means no port was produced, and the current port is kept.
            int generatedPort = UIService.GeneratePort(this.Engine, null, null);
            if (generatedPort == -1)
            {
                return;
            }

            this.Port = generatedPort;
        }

        private void OnPortSelector(object sender, EventArgs args)
        {
            // The selection window starts from the port stored on the connection.
            Select.PortSelectionWindow portWindow = new Select.PortSelectionWindow(0, this.Connection.PowerShell.Port);

            var result = (Gtk.ResponseType)portWindow.Run();
            try
            {
                // Apply takes the chosen port, and Accept resets the port to 0, which shows as the
                // default. Any other response leaves the port unchanged.
                if (result == Gtk.ResponseType.Apply)
                {
                    this.Port = portWindow.Port;
                }
                else if (result == Gtk.ResponseType.Accept)
                {
                    this.Port = 0;
                }
            }
            finally
            {
                // Disposed in finally, so the window is released even if reading its port throws.
                portWindow.Dispose();
            }
        }

        /// <summary>
        /// A button click and a link activation both open the script editor through these two
        /// overloads.
        /// </summary>
        private void OnEditEmbeddedScript(object sender, EventArgs args)
        {
            this.EditEmbeddedScript();
        }

        private void OnEditEmbeddedScript(object sender, Gtk.ActivateLinkArgs args)
        {
            this.EditEmbeddedScript();
        }
    }
}
