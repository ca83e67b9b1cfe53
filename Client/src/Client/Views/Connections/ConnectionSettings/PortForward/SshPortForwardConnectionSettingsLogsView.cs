/*
 * Edits the logging settings of an SSH port-forward connection: the enable flag, whether the log
 * location is a full path or only a filename, and the verbosity level. LoadSettings fills the
 * widgets from connection.Terminal. SetControlStates shows only the widgets for the chosen path
 * type, and only while logging is enabled. SaveInConnection writes the values back and clears
 * whichever location value the chosen type does not use.
 */
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.ConnectionSettings.PortForward
{
    public class SshPortForwardConnectionSettingsLogsView : ConnectionSettings.SshShellConnectionSettings.BaseSshShellConnectionSettingsView
    {
        [UI] private readonly CheckButton chkEnableLogging = null;
        [UI] private readonly ComboBox cbLogPathType = null;
        [UI] private readonly Entry txtLogFilename = null;
        [UI] private readonly FileChooserButton fcbLogPath = null;
        [UI] private readonly Label lblLogPath = null;
        [UI] private readonly Label lblLogFilename = null;
        [UI] private readonly Label lblVerbose = null;
        [UI] private readonly SpinButton sbVerboseLevel = null;

        public SshPortForwardConnectionSettingsLogsView(Connection connection, ConnectionEngine engine) : base(connection, engine, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionSettings/PortForward/SshPortForwardConnectionSettingsLogsView.cs")
        {
            LoadSettings(connection);
            SetControlStates();

        }

        /// <summary>
        /// The path type selected in the combo, read by both SaveInConnection and SetControlStates.
        /// </summary>
        private TerminalLogPathType LogPathType => cbLogPathType.GetSelectedValue<TerminalLogPathType>(-1);

        public override bool SaveInConnection(Connection connection)
        {
            connection.Terminal.EnableLogging = chkEnableLogging.Active;
            // The path is kept only when logging is on and the type is FullPath; otherwise it is
            // stored empty. Example: with logging off, both LogPath and LogFilename are saved as
            // empty, while LogPathType and VerboseLevel are still saved.
            connection.Terminal.LogPath = chkEnableLogging.Active && LogPathType == TerminalLogPathType.FullPath ? fcbLogPath.Filename : string.Empty;
            connection.Terminal.LogFilename = chkEnableLogging.Active && LogPathType == TerminalLogPathType.FilenameOnly ? txtLogFilename.Text : string.Empty;
            connection.Terminal.LogPathType = LogPathType;
            connection.Terminal.VerboseLevel = sbVerboseLevel.ValueAsInt;
            
            return true;
        }

        private void LoadSettings(Connection connection)
        {
            chkEnableLogging.Active = connection.Terminal.EnableLogging;
            
            cbLogPathType.PopulateLocalized<TerminalLogPathType>(value => value == Connection.Terminal.LogPathType, new[] { default(TerminalLogPathType) });
            
            fcbLogPath.Filter = new FileFilter();

            // Each filter entry is treated as an extension, so an entry "log" adds the pattern
            // "*.log".
            foreach (var item in FilterConsts.LOG_FILTER)
                fcbLogPath.Filter.AddPattern("*." + item);

            // Both location values are loaded whatever the type is; SetControlStates decides which
            // one is visible.
            fcbLogPath.SetFilename(connection.Terminal.LogPath);
            txtLogFilename.Text = connection.Terminal.LogFilename;
            
            sbVerboseLevel.Value = connection.Terminal.VerboseLevel;
        }

        private void SetControlStates()
        {
            cbLogPathType.Sensitive = chkEnableLogging.Active;
            // The chained assignment gives Sensitive and Visible the same value.
            sbVerboseLevel.Sensitive = sbVerboseLevel.Visible = chkEnableLogging.Active;
            // The file chooser shows only with logging on and FullPath, the filename entry only
            // with FilenameOnly, and each label follows its widget.
            fcbLogPath.Sensitive = fcbLogPath.Visible = chkEnableLogging.Active && LogPathType == TerminalLogPathType.FullPath;
            txtLogFilename.Sensitive = txtLogFilename.Visible = chkEnableLogging.Active && LogPathType == TerminalLogPathType.FilenameOnly;
            lblLogPath.Visible = fcbLogPath.Visible;
            lblLogFilename.Visible = txtLogFilename.Visible;
            lblVerbose.Visible = chkEnableLogging.Active;
        }

        private void SetControlStates(object sender, System.EventArgs args)
        {
            SetControlStates();
        }
    }
}
