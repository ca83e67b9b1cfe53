/*
 * Binds the SSH shell logging page to a Connection's Terminal log settings. The constructor loads
 * the stored values into the check boxes, combos, entries and spin button. SetControlStates then
 * derives visibility and enabled state from the current widget values, and every change handler
 * and the ShowLogSettings setter run it again. SaveInConnection requires a folder path or file
 * name that matches the chosen path type while file logging is active. It then writes the settings
 * back, skipping log mode, overwrite mode and terminal logging when ShowLogSettings is false.
 */
using Client.Utils;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using TerminalLogMode = Daldevel.Hub.Interoperability.Common.TerminalLogMode;
using TerminalLogOverwriteMode = Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode;
using Client.Helpers;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public class SshShellConnectionSettingsLogsView : BaseSshShellConnectionSettingsView
    {
        #region Fields

        [UI] private readonly CheckButton ckbEnableLogging = default!;

        [UI] private readonly ComboBox cbLogPathType = default!;
        [UI] private readonly Label lblLogPath = default!;
        [UI] private readonly Entry txtLogPath = default!;
        [UI] private readonly Label lblLogFilename = default!;
        [UI] private readonly Entry txtLogFilename = default!;
        [UI] private readonly Image imgInformation = default!;

        [UI] private readonly Label lblLogMode = default!;
        [UI] private readonly ComboBox cbLogMode = default!;
        [UI] private readonly Button butLogPathBrowse = default!;

        [UI] private readonly Label lblLogOverwriteMode = default!;
        [UI] private readonly ComboBox cbLogOverwriteMode = default!;
        [UI] private readonly SpinButton spinVerbose = default!;

        [UI] private readonly CheckButton chkLogToTerminal = default!;

        /// <summary>
        /// Defaults to true, so the mode, overwrite and terminal logging controls show unless a
        /// caller turns them off.
        /// </summary>
        private bool showLogSettings = true;

        #endregion
        #region Constructor

        public SshShellConnectionSettingsLogsView(Connection connection, ConnectionEngine engine) : base(engine, connection, BuilderHelper.GetSourceFile())
        {
            LoadSettings(connection);
            SetControlStates();
        }

        /// <summary>
        /// Setting this recomputes control visibility at once. It also decides whether
        /// SaveInConnection writes the three mode-related settings.
        /// </summary>
        public bool ShowLogSettings
        {
            get => showLogSettings;
            set
            {
                showLogSettings = value;
                SetControlStates();
            }
        }

        /// <summary>
        /// Both properties read the enum value currently selected in their combo box. They follow
        /// the widget, not the saved connection.
        /// </summary>
        private TerminalLogMode CurrentLogMode => cbLogMode.GetSelectedValue<TerminalLogMode>();

        private TerminalLogPathType CurrentLogPathType => cbLogPathType.GetSelectedValue<TerminalLogPathType>();

        #endregion
        #region Override Methods

        public override bool SaveInConnection(Connection connection)
        {
            // Path checks apply only when logging is on and not sent to the terminal. A missing
            // folder path or file name for the selected type shows an error and returns false
            // before anything is written.
            if (ckbEnableLogging.Active && !chkLogToTerminal.Active)
            {
                switch (CurrentLogPathType)
                {
                    case TerminalLogPathType.FolderPath when string.IsNullOrEmpty(txtLogPath.Text):
                        UIManager.ShowErrorMessage(MsgResources.TheLogFilePathIsRequired);
                        return false;
                    case TerminalLogPathType.FileName when string.IsNullOrEmpty(txtLogFilename.Text):
                        UIManager.ShowErrorMessage(MsgResources.TheLogFileNameIsRequired);
                        return false;
                }
            }
            
            connection.Terminal.EnableLogging = ckbEnableLogging.Active;
            connection.Terminal.VerboseLevel = spinVerbose.ValueAsInt;

            var type = CurrentLogPathType;
            connection.Terminal.LogPathType = type;
            // Only the field that matches the path type is kept, and the other is saved empty.
            // Example: FileName with log.txt stores LogFilename as log.txt and LogPath as empty.
            connection.Terminal.LogPath = type == TerminalLogPathType.FolderPath ? txtLogPath.Text : string.Empty;
            connection.Terminal.LogFilename = type == TerminalLogPathType.FileName ? txtLogFilename.Text : string.Empty;

            // When these settings are hidden, the connection keeps its stored log mode, overwrite
            // mode and terminal logging values.
            if (!ShowLogSettings) return true;

            connection.Terminal.LogMode = CurrentLogMode;
            connection.Terminal.LogOverwriteMode = cbLogOverwriteMode.GetSelectedValue<TerminalLogOverwriteMode>();
            connection.Terminal.LogToTerminal = chkLogToTerminal.Active;

            return true;
        }

        #endregion
        #region LoadSettings

        private void LoadSettings(Connection connection)
        {
            spinVerbose.Value = connection.Terminal.VerboseLevel;

            txtLogPath.Text = connection.Terminal.LogPath;
            txtLogFilename.Text = connection.Terminal.LogFilename;

            cbLogPathType.PopulateLocalized(Connection.Terminal.LogPathType, [TerminalLogPathType.Default]);

            cbLogMode.PopulateLocalized(connection.Terminal.LogMode);
            cbLogOverwriteMode.PopulateLocalized(connection.Terminal.LogOverwriteMode);

            // The check boxes are set last. The constructor calls SetControlStates after this, and
            // it reads both these boxes and the combos.
            ckbEnableLogging.Active = connection.Terminal.EnableLogging;
            chkLogToTerminal.Active = connection.Terminal.LogToTerminal;
        }

        /// <summary>
        /// Recomputes visibility and sensitivity from the current widget values only, never from
        /// the connection.
        /// </summary>
        private void SetControlStates()
        {
            cbLogPathType.Sensitive = ckbEnableLogging.Active;

            lblLogMode.Visible = cbLogMode.Visible = showLogSettings;
            lblLogOverwriteMode.Visible = cbLogOverwriteMode.Visible = showLogSettings;
            chkLogToTerminal.Visible = showLogSettings;

            // The path entry and browse button appear only for FolderPath, and the filename entry
            // and info image only for FileName. Any other path type hides both groups.
            lblLogPath.Visible = txtLogPath.Visible = butLogPathBrowse.Visible = CurrentLogPathType == TerminalLogPathType.FolderPath;

            lblLogFilename.Visible = txtLogFilename.Visible = imgInformation.Visible = CurrentLogPathType == TerminalLogPathType.FileName;

            // Logging to the terminal disables the enable-logging box and every file-related
            // control.
            ckbEnableLogging.Sensitive = !chkLogToTerminal.Active;
            cbLogPathType.Sensitive = txtLogFilename.Sensitive = imgInformation.Sensitive = txtLogPath.Sensitive = butLogPathBrowse.Sensitive = cbLogMode.Sensitive = ckbEnableLogging.Active && !chkLogToTerminal.Active;
            // Example: with logging on, terminal logging off and mode AllPrintableOutput,
            // overwrite mode is editable. Any other mode disables it.
            cbLogOverwriteMode.Sensitive = ckbEnableLogging.Active && !chkLogToTerminal.Active && CurrentLogMode == TerminalLogMode.AllPrintableOutput;
        }

        #endregion
        #region Events

        private void OnEnableLoggingToggle(object sender, System.EventArgs args)
        {
            SetControlStates();
        }

        private void OnLogModeChange(object sender, System.EventArgs args)
        {
            SetControlStates();
        }

        private void OnLogToTerminal(object sender, System.EventArgs args)
        {
            SetControlStates();
        }

        private void OnLogPathTypeChange(object sender, System.EventArgs args)
        {
            SetControlStates();
        }

        private void OnLogPathBrowse(object sender, System.EventArgs args)
        {
            UIManager.ShowSavePanel(FilterConsts.LOG_FILTER, txtLogPath.Text, (filename) =>
            {
                // A blank or whitespace result from the save panel keeps the current path.
                if (string.IsNullOrWhiteSpace(filename))
                {
                    return;
                }

                txtLogPath.Text = filename;
            });
        }

        #endregion
    }
}
