/*
 * Shows and saves a terminal connection's logging options: whether logging is on, whether the log
 * goes to a fixed path or a file name, verbosity, log mode, overwrite mode and logging to the
 * terminal. The constructor loads the connection's values into the controls and then calls
 * SetControlStates, which every toggle and combo handler also calls to adjust visibility and
 * sensitivity. SaveInConnection checks the path fields before writing anything. The
 * ShowLogSettings flag both hides the mode controls and keeps them from being saved.
 */
using System;
using Client.Interfaces;
using Client.Utils;
using Client.ViewControllers;
using Client.Windows;
using Daldevel.Extensions.Linux;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public class SshShellConnectionSettingsLogsView : BaseSshShellConnectionSettingsView
    {
        [UI] readonly CheckButton ckbEnableLogging;
        [UI] readonly ComboBox cbLogPathType;
        [UI] readonly Label lblLogPath;
        [UI] readonly Entry txtLogPath;
        [UI] readonly Label lblLogFilename;
        [UI] readonly Entry txtLogFilename;
        [UI] readonly Image imgInformation;
        [UI] readonly Label lblLogMode;
        [UI] readonly ComboBox cbLogMode;
        [UI] readonly Button butLogPathBrowse;
        [UI] readonly Label lblLogOverwriteMode;
        [UI] readonly ComboBox cbLogOverwriteMode;
        [UI] readonly SpinButton spinVerbose;
        [UI] readonly CheckButton chkLogToTerminal;

        /// <summary>
        /// Starts as true, so the mode, overwrite and log-to-terminal controls are shown unless a
        /// caller hides them.
        /// </summary>
        bool showLogSettings = true;
        
        public SshShellConnectionSettingsLogsView(Connection connection, ConnectionEngine engine) : 
            base(engine, connection)
        {
            LoadSettings(connection);
            SetControlStates();
        }

        /// <summary>
        /// Setting this refreshes the controls at once. While it is false, SaveInConnection leaves
        /// the connection's log mode, overwrite mode and log-to-terminal values unchanged.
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

        TerminalLogMode CurrentLogMode => cbLogMode.GetSelectedValue<TerminalLogMode>();

        TerminalLogPathType CurrentLogPathType => cbLogPathType.GetSelectedValue<TerminalLogPathType>();

        public override bool SaveInConnection(Connection connection)
        {
            // The paths are checked only when logs go to a file, meaning logging is enabled and
            // not sent to the terminal. Fixed needs a path and FileName needs a file name. A blank
            // entry shows an error and returns false before any value is written, and other path
            // types need neither field.
            if (ckbEnableLogging.Active && !chkLogToTerminal.Active)
            {
                switch (CurrentLogPathType)
                {
                    case TerminalLogPathType.Fixed:
                        if (string.IsNullOrEmpty(txtLogPath.Text))
                        {
                            UIManager.ShowErrorMessage(MsgResources.TheLogFilePathIsRequired);
                            return false;
                        }

                        break;
                    case TerminalLogPathType.FileName:
                        if (string.IsNullOrEmpty(txtLogFilename.Text))
                        {
                            UIManager.ShowErrorMessage(MsgResources.TheLogFileNameIsRequired);
                            return false;
                        }   
                        
                        break;
                }
            }

            connection.Terminal.EnableLogging = ckbEnableLogging.Active;
            connection.Terminal.VerboseLevel = spinVerbose.ValueAsInt;
            var logPathType = CurrentLogPathType;
            connection.Terminal.LogPathType = logPathType;
            // Only the field that matches the path type is kept and the other is cleared; for
            // example, saving with FileName empties LogPath.
            connection.Terminal.LogPath = logPathType == TerminalLogPathType.Fixed ? txtLogPath.Text : string.Empty;
            connection.Terminal.LogFilename = logPathType == TerminalLogPathType.FileName ? txtLogFilename.Text : string.Empty;

            // Hidden settings are not saved, so the connection keeps its earlier values for them.
            if (!ShowLogSettings) 
                return true;

            connection.Terminal.LogMode = CurrentLogMode;
            connection.Terminal.LogOverwriteMode = cbLogOverwriteMode.GetSelectedValue<TerminalLogOverwriteMode>();
            connection.Terminal.LogToTerminal = chkLogToTerminal.Active;

            return true;
        }

        void LoadSettings(Connection connection) 
        {
            spinVerbose.Value = connection.Terminal.VerboseLevel;
            txtLogPath.Text = connection.Terminal.LogPath;
            txtLogFilename.Text = connection.Terminal.LogFilename;
            
            // Each combo is filled with its enum's localized values and starts on the connection's
            // current value; the path type combo also receives PopUp in a separate list.
            cbLogPathType.PopulateLocalized(Connection.Terminal.LogPathType, [TerminalLogPathType.PopUp]);
            cbLogMode.PopulateLocalized(connection.Terminal.LogMode);
            cbLogOverwriteMode.PopulateLocalized(connection.Terminal.LogOverwriteMode);

            // The checkboxes are set after the combos are filled, and the constructor calls
            // SetControlStates afterwards anyway, so the final state does not depend on which
            // handlers fire here.
            ckbEnableLogging.Active = connection.Terminal.EnableLogging;
            chkLogToTerminal.Active = connection.Terminal.LogToTerminal;
        }

        void SetControlStates() 
        {
            cbLogPathType.Sensitive = ckbEnableLogging.Active;

            lblLogMode.Visible = cbLogMode.Visible = showLogSettings;
            lblLogOverwriteMode.Visible = cbLogOverwriteMode.Visible = showLogSettings;
            chkLogToTerminal.Visible = showLogSettings;

            // The path entry and browse button show only for Fixed, and the file name entry and
            // its info icon only for FileName; any other path type hides both groups.
            lblLogPath.Visible = txtLogPath.Visible = butLogPathBrowse.Visible = CurrentLogPathType == TerminalLogPathType.Fixed;
            lblLogFilename.Visible = txtLogFilename.Visible = imgInformation.Visible = CurrentLogPathType == TerminalLogPathType.FileName; 

            // Logging to the terminal locks the enable checkbox.
            ckbEnableLogging.Sensitive = !chkLogToTerminal.Active;

            // The file and mode controls can be edited only while logging is on and not sent to
            // the terminal.
            cbLogPathType.Sensitive = 
                txtLogFilename.Sensitive = 
                imgInformation.Sensitive = 
                txtLogPath.Sensitive =
                    butLogPathBrowse.Sensitive = 
                        cbLogMode.Sensitive = ckbEnableLogging.Active && !chkLogToTerminal.Active;

            // The overwrite mode combo also needs the Overwrite log mode; with logging on and any
            // other mode selected it stays disabled.
            cbLogOverwriteMode.Sensitive = ckbEnableLogging.Active && !chkLogToTerminal.Active && CurrentLogMode == TerminalLogMode.Overwrite;
        }

        void OnEnableLoggingToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        void OnLogModeChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        void OnLogToTerminal(object sender, EventArgs args)
        {
            SetControlStates();
        }

        void OnLogPathTypeChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        void OnLogPathBrowse(object sender, EventArgs args)
        {
            // Opens a save dialog filtered to log files that starts at the current path; a blank
            // or whitespace result leaves the entry as it was.
            UIManager.ShowSavePanel(FilterConsts.LOG_FILTER, txtLogPath.Text, filename =>
            {
                if (string.IsNullOrWhiteSpace(filename))
                    return;

                txtLogPath.Text = filename;
            });
        }
    }
}
