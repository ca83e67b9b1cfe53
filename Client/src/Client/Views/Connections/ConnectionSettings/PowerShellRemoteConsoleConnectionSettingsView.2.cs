/*
 * Edits the settings of a PowerShell remote console connection in GTK widgets: it fills them from
 * the connection when built and writes them back into a Connection when saved. The constructor
 * wraps the password entry, adds the run-as grid, then calls LoadConnection before
 * SetControlStates, so sensitivity and the host label are computed from loaded values.
 * SaveInConnection checks CanSaveFromControls before writing anything, so a failed check leaves
 * the target untouched. The port and the embedded script live in private fields rather than
 * widgets; the port button's label mirrors the port, and the script is edited in a separate
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.Select;
using Core.Models;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(PowerShellRemoteConsoleConnectionTypeDescriptor))]
    public class PowerShellRemoteConsoleConnectionSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Reads and writes the selection of the cbType combo, so mode-dependent logic always
        /// follows what the combo shows.
        /// </summary>
        private PowerShellRemoteConsoleConnectionMode CurrentConnectionMode
        {
            get => WidgetUtils.GetSelectedValue<PowerShellRemoteConsoleConnectionMode>(cbType);
            set => WidgetUtils.SetValue(cbType, value);
        }

        private int Port
        {
            get => port;
            // Both -1 (the field's initial value) and 0 show the default label, so neither is
            // displayed as a number; any other value, such as 5986, is shown as "5986".
            set
            {
                port = value;

                switch (port)
                {
                    case -1:
                    case 0:
                        btnPort.Label = UIResources.lblDefault;
                        break;
                    default:
                        btnPort.Label = port.ToString();
                        break;
                }
            }
        }

        public PowerShellRemoteConsoleConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            // The password field is built from two builder objects, the entry and its reveal
            // button, instead of being a plain [UI] field.
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtPassword)), new PasswordVisibilityButton(Builder.GetRawOwnedObject("btnRevealPassword")));

            runAsConnectionSettingsGrid = new RunAsConnectionSettingsGrid(engine);
            boxRunAs.Add(runAsConnectionSettingsGrid);

            gridMain.EnableAutoRowSensitivity();
            
            boxInfo.Add(new InfoTextView()
            {
                Text = MsgResources.TheFollowingOptionsAreNotSupportedOnTheLinuxPlatform,
            });

            // LoadConnection must come first because SetControlStates reads the selected mode and
            // the run-as grid's loaded state.
            LoadConnection();
            SetControlStates();
        }

        public override bool SaveInConnection(Connection connection)
        {
            // Validation runs before any field is written, so a rejected save changes nothing in
            // the connection.
            if (!CanSaveFromControls())
                return false;
            
            connection.PowerShell.RemoteConsoleConnectionMode = CurrentConnectionMode;
            connection.PowerShell.Host = txtHost.Text;
            // Only the user name is trimmed; host and domain are saved as typed.
            connection.PowerShell.UserName = txtUsername.Text.Trim();
            connection.PowerShell.Domain = txtDomain.Text;
            connection.PowerShell.Password = txtPassword.Password;
            connection.PowerShell.Port = Port;
            connection.PowerShell.UseSSL = chkUseSSL.Active;
            connection.PowerShell.ConfigurationName = txtConfiguration.Text;
            connection.PowerShell.EmbeddedScript = embeddedScript;
            // The flag is derived from the script text: null or empty gives false, any other text
            // gives true.
            connection.PowerShell.IsEmbeddedScript = !string.IsNullOrEmpty(embeddedScript);

            runAsConnectionSettingsGrid.SaveInConnection(connection);
            
            // used to be able to switch to Commande Line properly only...
            connection.Cmd.RunAsUsername = string.Empty;
            // These Cmd run-as values are blanked on every save, whatever the run-as grid holds.
            connection.Cmd.RunAsDomain = string.Empty;
            connection.Cmd.RunAsPassword = string.Empty;

            // other
            connection.PowerShell.Other = txtOtherParameters.Text;
            // The version is read straight from the combo's current selection.
            connection.PowerShell.Version = WidgetUtils.GetSelectedValue<PowerShellVersion>(cbPowerShellVersion);
            connection.PowerShell.ResizeWindow = chkResizeWindow.Active;
            connection.PowerShell.Sta = chkSta.Active;
            connection.PowerShell.RunAsAdministrator = chkRunAsAdministrator.Active;

            return true;
        }
        
        private void EditEmbeddedScript()
        {
            var scriptEditorWindow = new ScriptEditorWindow
            {
                Monospace = true,
                Language = CodeEditorLanguage.PowerShell,
                Script = embeddedScript,
            };

            // Run blocks until the window closes; the script is then copied back from the window
            // whatever response it closed with.
            scriptEditorWindow.Run();
            embeddedScript = scriptEditorWindow.Script;
            scriptEditorWindow.Dispose();
        }

        private void SetControlStates()
        {
            // Picks the host label text by mode: for example Enter shows the URL label, EnterVMId
            // the VM id label, and Invoke falls through to the plain host label.
            switch (CurrentConnectionMode)
            {
                case PowerShellRemoteConsoleConnectionMode.Enter:
                    lblHost.Text = StaticResources.Url;
                    break;
                case PowerShellRemoteConsoleConnectionMode.EnterVMName:
                    lblHost.Text = UIResources.lblVMName;
                    break;
                case PowerShellRemoteConsoleConnectionMode.EnterVMId:
                    lblHost.Text = UIResources.lblVMId;
                    break;
                default:
                    lblHost.Text = UIResources.lblHost;
                    break;
            }

            // Host and credential fields are disabled when their values come from a repository.
            txtHost.Sensitive = !UseHostRepository;
            txtUsername.Sensitive = !UseCredentialRepository;
            txtDomain.Sensitive = !UseCredentialRepository;
            // The password is also disabled when the data source setting turns off shared
            // passwords.
            txtPassword.Sensitive = !UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword;

            // A throwaway Connection is filled by the run-as grid only to read its current
            // credential source; Run As Administrator stays enabled only when that source is None.
            var connection = new Connection();
            runAsConnectionSettingsGrid.SaveInConnection(connection);

            chkRunAsAdministrator.Sensitive = connection.RunAsConnection.CredentialSource == RunAsCredentialSource.None;

            runAsConnectionSettingsGrid.SetControlStates();
        }

        private void LoadConnection()
        {
            var connection = Connection;
            // Candidate lists for the two combos; the stored value is removed from each below and
            // picked out by the predicate passed to PopulateLocalized instead.
            var connectionModes = new List<PowerShellRemoteConsoleConnectionMode>
            {
                PowerShellRemoteConsoleConnectionMode.Invoke,
                PowerShellRemoteConsoleConnectionMode.Enter,
                PowerShellRemoteConsoleConnectionMode.EnterVMId,
                PowerShellRemoteConsoleConnectionMode.EnterVMName
            };

            var versions = new List<PowerShellVersion>
            {
                PowerShellVersion.Version2,
                PowerShellVersion.Version6,
            };

            // List.Remove does nothing when the stored value is not in the list, so an unlisted
            // mode or version leaves all candidates in place.
            connectionModes.Remove(connection.PowerShell.RemoteConsoleConnectionMode);
            versions.Remove(connection.PowerShell.Version);

            WidgetUtils.PopulateLocalized(cbType,
                mode => mode == connection.PowerShell.RemoteConsoleConnectionMode, connectionModes.ToArray());
            
            WidgetUtils.PopulateLocalized(cbPowerShellVersion,
                version => version == connection.PowerShell.Version, versions.ToArray());


            // Sets the combo after it is populated, so the stored mode can be selected.
            CurrentConnectionMode = connection.PowerShell.RemoteConsoleConnectionMode;
            txtHost.Text = connection.PowerShell.Host;
            txtUsername.Text = connection.PowerShell.UserName;
            txtDomain.Text = connection.PowerShell.Domain;
            txtPassword.Password = connection.PowerShell.Password;
            // Going through the Port setter also updates the port button's label.
            Port = connection.PowerShell.Port;
            chkUseSSL.Active = connection.PowerShell.UseSSL;
            txtConfiguration.Text = connection.PowerShell.ConfigurationName;
            embeddedScript = connection.PowerShell.EmbeddedScript;
            
            runAsConnectionSettingsGrid.LoadConnection(connection);

            // other
            txtOtherParameters.Text = connection.PowerShell.Other;
            chkResizeWindow.Active = connection.PowerShell.ResizeWindow;
            chkSta.Active = connection.PowerShell.Sta;
            chkRunAsAdministrator.Active = connection.PowerShell.RunAsAdministrator;
        }

        private bool CanSaveFromControls()
        {
            // The host is required only for ordinary connections that do not take it from the host
            // repository; null and empty fail, but whitespace passes.
            if (string.IsNullOrEmpty(txtHost.Text) && !IsTemplateOrDefaultSettingsMode && !UseHostRepository)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, txtHost);
                return false;
            }

            return true;
        }

        private void OnPortGenerator(object sender, EventArgs args)
        {
            var generatedPort = UIService.GeneratePort();

            // A result of -1 means no port was produced, so the current port and label are kept.
            if (generatedPort == -1)
                return;

            port = generatedPort;
            btnPort.Label = port.ToString();
        }

        private void OnPortSelector(object sender, EventArgs args)
        {
            // The selector starts from the port saved in the connection; the using declaration
            // disposes it when the handler returns.
            using var portSelector = new PortSelectionWindow(0, Connection.PowerShell.Port);
            var response = (ResponseType)portSelector.Run();

            // Apply stores the chosen port, Accept resets to 0 (shown as default), and any other
            // response leaves the port unchanged.
            switch (response)
            {
                case ResponseType.Apply:
                    Port = portSelector.Port;
                    break;
                case ResponseType.Accept:
                    Port = 0;
                    break;
            }
        }

        /// <summary>
        /// Two overloads let a button click and a link activation both open the same script editor.
        /// </summary>
        private void OnEditEmbeddedScript(object sender, EventArgs args)
        {
            EditEmbeddedScript();
        }
        
        private void OnEditEmbeddedScript(object sender, ActivateLinkArgs args)
        {
            EditEmbeddedScript();
        }
        
        private readonly PasswordEntry txtPassword;
        private readonly RunAsConnectionSettingsGrid runAsConnectionSettingsGrid;
        private string embeddedScript;
        /// <summary>
        /// Starts at -1, which the Port setter shows as the default label.
        /// </summary>
        private int port = -1;

        #region GtkBuilder

        #pragma warning disable 649
        /// <summary>
        /// The [UI] fields are filled from the builder file; warning 649 (field never assigned) is
        /// suppressed around them for that reason.
        /// </summary>
        [UI] private readonly Entry txtUsername;
        [UI] private readonly Entry txtDomain;
        [UI] private readonly Entry txtHost;
        [UI] private readonly Entry txtConfiguration;
        [UI] private readonly Entry txtOtherParameters;
        [UI] private readonly CheckButton chkUseSSL;
        [UI] private readonly CheckButton chkSta;
        [UI] private readonly CheckButton chkRunAsAdministrator;
        [UI] private readonly CheckButton chkResizeWindow;
        [UI] private readonly Button btnPort;
        [UI] private readonly Box boxRunAs;
        [UI] private readonly Label lblHost;
        [UI] private readonly Grid gridMain;
        [UI] private readonly ComboBox cbType;
        [UI] private readonly ComboBox cbPowerShellVersion;
        [UI] private readonly Box boxInfo;
        
        #pragma warning restore 649
        #endregion
    }
}
