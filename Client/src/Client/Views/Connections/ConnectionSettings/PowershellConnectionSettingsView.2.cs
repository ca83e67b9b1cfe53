/*
 * Edits the PowerShell settings of a connection in a GTK form whose widgets come from a builder.
 * The constructor wraps the password widgets, adds a run-as grid, copies the connection's
 * PowerShell settings into the controls, and then sets which controls are enabled and visible. A
 * change to the script type, the version, the cmdlet toggle or the working-directory toggle
 * re-runs that visibility pass, which also rebuilds the prompt-mode list. Saving checks the
 * embedded script, writes the controls back to the connection's PowerShell settings, hands the
 * run-as values to the grid and blanks the older Cmd run-as fields. The embedded script text is
 * kept in a field rather than a widget and changes only through the script editor window.
 */
using System;
using Client.PasswordEdition;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using PasswordStrengthEntry = Client.Views.Controls.PasswordStrengthEntry;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(PowerShellConnectionTypeDescriptor))]
    public class PowershellConnectionSettingsView : BaseConnectionSettingsView
    {
        #region Builder widgets

        [Builder.Object] private readonly Entry txtArguments;
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtUserName;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtCommand;
        [Builder.Object] private readonly Entry txtFilename;
        [Builder.Object] private readonly Entry txtWorkingDirectory;
        [Builder.Object] private readonly ComboBox cbPowerShellType;
        [Builder.Object] private readonly ComboBox cbPowerShellMode;
        [Builder.Object] private readonly ComboBox cbPowerShellVersion;
        [Builder.Object] private readonly ComboBox cbThreading;
        [Builder.Object] private readonly ComboBox cbExecutionMode;
        [Builder.Object] private readonly ComboBox cbPromptMode;
        [Builder.Object] private readonly CheckButton chkDebug;
        [Builder.Object] private readonly CheckButton chkLoadRDMCmdLet;
        [Builder.Object] private readonly CheckButton chkHideWindow;
        [Builder.Object] private readonly CheckButton chkResizeWindow;
        [Builder.Object] private readonly CheckButton chkChangeDefaultWorkingDirectory;
        [Builder.Object] private readonly CheckButton chkNoExit;
        [Builder.Object] private readonly CheckButton chkNoLogo;
        [Builder.Object] private readonly CheckButton chkNoProfile;
        [Builder.Object] private readonly CheckButton chkNoResize;
        [Builder.Object] private readonly CheckButton chkRunAsAdministrator;
        [Builder.Object] private readonly Label lblPasswordAgoValue;
        [Builder.Object] private readonly LinkButton butEditEmbeddedScript;
        [Builder.Object] private readonly Button butBrowseFile;
        [Builder.Object] private readonly Button butBrowseDirectory;
        [Builder.Object] private readonly Box boxRunAs;

        #endregion

        private readonly PasswordEntry txtPassword;
        private readonly PasswordStrengthEntry txtPasswordStrength;
        private readonly RunAsConnectionSettingsGrid runAsConnectionSettingsGrid;
        /// <summary>
        /// Holds the embedded script text, since no widget on the form shows it. It is set on load
        /// only when the connection is an embedded script, so it can stay null. After that it
        /// changes only when the script editor closes.
        /// </summary>
        private string embeddedScript;

        public PowershellConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditorMode)
            : base(engine, connection, connectionEditorMode)
        {
            ConnectionEditMode = connectionEditorMode;
            
            // The run-as grid is built from the same engine and connection and is placed inside
            // boxRunAs. It saves its own values at the end of SaveInConnection.
            runAsConnectionSettingsGrid = new RunAsConnectionSettingsGrid(engine, connection);
            boxRunAs.Add(runAsConnectionSettingsGrid);
            
            // The password field and its show button are raw builder objects wrapped here, not
            // Builder.Object fields. The strength entry on the next line is bound to this wrapper,
            // so it must be created after it.
            txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butShowPassword"))) ;
            txtPasswordStrength =new PasswordStrengthEntry(this.Builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);
            // Loading must come before SetControlState, because that method reads the selections
            // that loading makes in the combo boxes.
            LoadConnectionInControls();
            
            SetControlState();
        }

        private PowerShellType CurrentPowerShellType => cbPowerShellType.GetSelectedValue<PowerShellType>();

        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!CanSaveFromControls())
            {
                return false;
            }

            // A connection of another type is left untouched, yet the call still reports success,
            // so the caller goes on with its save.
            if (connectionToSave.ConnectionType != ConnectionType.PowerShell)
            {
                return true;
            }

            // Only the field for the chosen script type is kept, and the other two are blanked.
            // This lets LoadConnectionInControls recover the same type from which fields are
            // filled.
            switch (cbPowerShellType.GetSelectedValue<PowerShellType>())
            {
                case PowerShellType.Command:
                    connectionToSave.PowerShell.Command = txtCommand.Text;
                    connectionToSave.PowerShell.FileName = string.Empty;
                    connectionToSave.PowerShell.EmbeddedScript = string.Empty;
                    break;
                case PowerShellType.EmbeddedScript:
                    connectionToSave.PowerShell.Command = string.Empty;
                    connectionToSave.PowerShell.FileName = string.Empty;
                    connectionToSave.PowerShell.EmbeddedScript = embeddedScript;
                    break;
                case PowerShellType.ScriptFile:
                    connectionToSave.PowerShell.Command = string.Empty;
                    connectionToSave.PowerShell.FileName = txtFilename.Text;
                    connectionToSave.PowerShell.EmbeddedScript = string.Empty;
                    break;
            }

            // This flag is what LoadConnectionInControls tests first, so it decides the type when
            // the connection is loaded again.
            connectionToSave.PowerShell.IsEmbeddedScript = cbPowerShellType.GetSelectedValue<PowerShellType>() == PowerShellType.EmbeddedScript;
            connectionToSave.PowerShell.Debug = chkDebug.Active;
            connectionToSave.PowerShell.LoadRDMCmdLet = chkLoadRDMCmdLet.Active;
            connectionToSave.PowerShell.PowerShellMode = cbPowerShellMode.GetSelectedValue<PowerShellMode>();
            connectionToSave.PowerShell.Version = cbPowerShellVersion.GetSelectedValue<PowerShellVersion>();
            connectionToSave.PowerShell.Arguments = txtArguments.Text;
            // One combo box feeds two flags. Default clears both, while Sta or Mta sets only its
            // own flag.
            var threading = cbThreading.GetSelectedValue<PowerShellThreading>();
            connectionToSave.PowerShell.Sta = threading == PowerShellThreading.Sta;
            connectionToSave.PowerShell.Mta = threading == PowerShellThreading.Mta;
            connectionToSave.PowerShell.NoExit = chkNoExit.Active;
            connectionToSave.PowerShell.NoLogo = chkNoLogo.Active;
            connectionToSave.PowerShell.HideWindow = chkHideWindow.Active;
            connectionToSave.PowerShell.ResizeWindow = chkResizeWindow.Active;
            connectionToSave.PowerShell.RunAsAdministrator = chkRunAsAdministrator.Active;
            connectionToSave.PowerShell.NoProfile = chkNoProfile.Active;
            // The directory is kept only while the checkbox is active. On load the checkbox comes
            // back active only when this value is non-empty, so an unchecked box saves an empty
            // directory.
            connectionToSave.PowerShell.WorkingDirectory = chkChangeDefaultWorkingDirectory.Active ? txtWorkingDirectory.Text : string.Empty;
            var promptMode = cbPromptMode.GetSelectedValue<PowerShellPromptMode>();
            // Like threading, one prompt mode becomes two flags, and Default leaves both false.
            connectionToSave.PowerShell.NonInteractive = promptMode == PowerShellPromptMode.NonInteractive;
            connectionToSave.PowerShell.Interactive = promptMode == PowerShellPromptMode.Interactive;
            connectionToSave.PowerShell.Host = txtHost.Text;
            connectionToSave.PowerShell.UserName = txtUserName.Text;
            connectionToSave.PowerShell.Domain = txtDomain.Text;
            connectionToSave.PowerShell.Password = txtPassword.Password;
            connectionToSave.PowerShell.ExecutionMode = cbExecutionMode.GetSelectedValue<PowerShellExecutionMode>();
            runAsConnectionSettingsGrid.SaveInConnection(connectionToSave);
            // remove settings for backward compatibility
            connectionToSave.Cmd.RunAsUsername = string.Empty;
            connectionToSave.Cmd.RunAsDomain = string.Empty;
            connectionToSave.Cmd.RunAsPassword = string.Empty;

            return true;
        }

        /// <summary>
        /// An empty embedded script blocks saving with an error message, except in template or
        /// default-settings mode. A null field counts as empty here.
        /// </summary>
        private bool CanSaveFromControls()
        {
            if (cbPowerShellType.GetSelectedValue<PowerShellType>() == PowerShellType.EmbeddedScript &&
                string.IsNullOrEmpty(embeddedScript))
            {
                if (!IsTemplateOrDefaultSettingsMode)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheEmbeddedScriptIsEmpty);
                    return false;
                }
            }

            return true;
        }

        private void LoadConnectionInControls()
        {
            // The type is chosen in this order: the embedded-script flag first, then an empty file
            // name means Command, and anything else means ScriptFile. For example, a connection
            // with IsEmbeddedScript false and FileName "a.ps1" loads as ScriptFile, and its
            // Command text is not loaded.
            PowerShellType type;
            var connection = this.Connection;
            if (connection.PowerShell.IsEmbeddedScript)
            {
                type = PowerShellType.EmbeddedScript;
                embeddedScript = connection.PowerShell.EmbeddedScript;
            }
            else if (string.IsNullOrEmpty(connection.PowerShell.FileName))
            {
                type = PowerShellType.Command;
                txtCommand.Text = connection.PowerShell.Command;
            }
            else
            {
                type = PowerShellType.ScriptFile;
                txtFilename.Text = connection.PowerShell.FileName;
            }

            // If both Sta and Mta are set, Sta wins. If neither is set, the Default entry is
            // selected.
            cbThreading.PopulateLocalized<PowerShellThreading>(threading => 
                (int)threading == (connection.PowerShell.Sta ? (int)PowerShellThreading.Sta : connection.PowerShell.Mta ? 
                    (int)PowerShellThreading.Mta : (int)PowerShellThreading.Default));
            cbPowerShellVersion.PopulateLocalized<PowerShellVersion>(version => version == connection.PowerShell.Version);
            cbPowerShellType.PopulateLocalized<PowerShellType>(t => t == type);
            // If Interactive and NonInteractive are both set, Interactive wins. When the version
            // is not Core, Interactive is passed in the second argument. SetControlState rebuilds
            // this list in the same way.
            cbPromptMode.PopulateLocalized(mode => (int) mode == 
                                                      (connection.PowerShell.Interactive ? (int) PowerShellPromptMode.Interactive :
                                                          connection.PowerShell.NonInteractive ? (int) PowerShellPromptMode.NonInteractive :
                                                          (int) PowerShellPromptMode.Default),
                connection.PowerShell.Version == PowerShellVersion.Core ? null :
                                                           new[] {PowerShellPromptMode.Interactive});
            cbPowerShellMode.PopulateLocalized<PowerShellMode>(mode => mode == connection.PowerShell.PowerShellMode);
            // Node is always passed as the second argument for the execution mode list, whatever
            // the saved mode is.
            cbExecutionMode.PopulateLocalized(mode => mode == connection.PowerShell.ExecutionMode, new[] {PowerShellExecutionMode.Node});

            chkResizeWindow.Active = connection.PowerShell.ResizeWindow;
            chkDebug.Active = connection.PowerShell.Debug;
            chkLoadRDMCmdLet.Active = connection.PowerShell.LoadRDMCmdLet;
            chkHideWindow.Active = connection.PowerShell.HideWindow;
            chkRunAsAdministrator.Active = connection.PowerShell.RunAsAdministrator;
            
            lblPasswordAgoValue.Text = connection.PasswordAgoLabel;
            // The password-age label shows only when a password is stored. Its text is set
            // whatever the password holds.
            lblPasswordAgoValue.Visible = !string.IsNullOrEmpty(connection.PowerShell.Password);
            txtArguments.Text = connection.PowerShell.Arguments;
            chkNoExit.Active = connection.PowerShell.NoExit;
            chkNoLogo.Active = connection.PowerShell.NoLogo;
            chkNoProfile.Active = connection.PowerShell.NoProfile;
            txtHost.Text = connection.PowerShell.Host;
            txtUserName.Text = connection.PowerShell.UserName;
            txtDomain.Text = connection.PowerShell.Domain;
            txtPassword.Password = connection.PowerShell.Password;
            txtWorkingDirectory.Text = connection.PowerShell.WorkingDirectory;
            chkChangeDefaultWorkingDirectory.Active = !string.IsNullOrEmpty(connection.PowerShell.WorkingDirectory);
        }

        /// <summary>
        /// Runs once from the constructor and again from each change handler below. It reads the
        /// current selections, so it depends on the combo boxes already being filled.
        /// </summary>
        private void SetControlState()
        {
            // Fields are disabled when their values come from a host or credential repository. The
            // password is also disabled when the data source turns shared passwords off.
            txtHost.Sensitive = !UseHostRepository;
            txtUserName.Sensitive = !UseCredentialRepository;
            txtDomain.Sensitive = !UseCredentialRepository;
            txtPassword.Sensitive = !UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword;

            txtCommand.Visible = CurrentPowerShellType == PowerShellType.Command;
            butEditEmbeddedScript.Visible = CurrentPowerShellType == PowerShellType.EmbeddedScript;
            // Only one script input is shown at a time: the command entry, the edit link or the
            // file entry with its browse button. The choice follows the selected type.
            txtFilename.Visible = butBrowseFile.Visible = CurrentPowerShellType == PowerShellType.ScriptFile;
            cbPowerShellMode.Visible = chkLoadRDMCmdLet.Active;
            txtWorkingDirectory.Visible = butBrowseDirectory.Visible = chkChangeDefaultWorkingDirectory.Active;

            // Interactive prompt mode is kept only for the Core version. For example, if
            // Interactive was selected and the version is changed away from Core, the selection
            // falls back to Default before the list is rebuilt.
            var modeSupported = cbPowerShellVersion.GetSelectedValue<PowerShellVersion>() == PowerShellVersion.Core;
            var mode = cbPromptMode.GetSelectedValue<PowerShellPromptMode>();
            if (mode == PowerShellPromptMode.Interactive && !modeSupported)
            {
                mode = PowerShellPromptMode.Default;
            }
            (cbPromptMode.Model as ListStore)?.Clear();
            cbPromptMode.PopulateLocalized(m => m == mode, modeSupported ? null : new [] { PowerShellPromptMode.Interactive });
        }

        private void OnBrowseFileClicked(object sender, EventArgs args)
        {
            var extensions = new[] { "ps1", "psm1", "psd1" };
            // Limits the open panel to the three PowerShell script extensions. Only the first
            // selected file is used, and an empty selection leaves the file name as it was.
            UIService.ShowOpenPanel(extensions, false, files =>
            {
                if (files.Length == 0)
                {
                    return;
                }

                txtFilename.Text = files[0];
            }, true, true);
        }

        private void OnEditEmbeddedScriptClicked(object sender, EventArgs args)
        {
            // Does nothing unless the embedded-script type is selected, since the link is shown
            // only for that type.
            if (cbPowerShellType.GetSelectedValue<PowerShellType>() != PowerShellType.EmbeddedScript)
            {
                return;
            }

            var window = new ScriptEditorWindow()
            {
                Monospace = true,
                Language = CodeEditorLanguage.Powershell,
                Script = embeddedScript,
            };
            // The script is read back after Run returns and before Dispose is called. It replaces
            // the field, which SaveInConnection then writes to the connection.
            window.Run();
            embeddedScript = window.Script;
            window.Dispose();
        }

        private void OnBrowseHost(object sender, EventArgs args)
        {
            // An empty or null host selection leaves the current host text in place.
            var selectedHost = UIService.SelectHost(null);
            if (!string.IsNullOrEmpty(selectedHost))
            {
                txtHost.Text = selectedHost;
            }
        }

        private void OnBrowseDirectory(object sender, EventArgs args)
        {
            // The folder picker opens at the current directory text. An empty result keeps that
            // text.
            UIManager.ShowSelectFolder(s =>
            {
                if (string.IsNullOrEmpty(s))
                {
                    return;
                }
                txtWorkingDirectory.Text = s;
            }, txtWorkingDirectory.Text);
        }

        /// <summary>
        /// These four handlers each re-run the full visibility pass instead of updating a single
        /// control.
        /// </summary>
        private void OnLoadRDMCmdLetToggled(object sender, EventArgs args)
        {
            SetControlState();
        }

        private void OnPowerShellTypeChanged(object sender, EventArgs args)
        {
            SetControlState();
        }

        private void OnChangeDefaultDirectoryToggled(object sender, EventArgs args)
        {
            SetControlState();
        }

        private void OnPowerShellVersionChanged(object sender, EventArgs args)
        {
            SetControlState();
        }
    }
}
