/*
 * Edits a command-line session tool entry: the command text, prompting for the command, silent
 * mode, command-palette availability, and the parameters shown by an embedded ParametersView. The
 * parameters view follows the command text through the buffer's Changed event. Saving writes
 * nothing unless the tool type is SSHCommandLine, and a new entry with an empty command is
 * rejected with an error message.
 */
using System;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.SessionToolSettings
{
    /// <summary>
    /// Editor page for the command-line session tool entry; fields apply only when the tool type is
    /// SSHCommandLine.
    /// </summary>
    [EditorForTypeDescriptor(typeof(SSHCommandLineSessionToolConnectionTypeDescriptor))]
    public class SSHCommandLineSessionToolSettingsView : BaseConnectionSettingsView
    {
        [UI] private readonly TextView txtCommand = null;
        [UI] private readonly CheckButton chkDoNotDisplayErrorMessages = null;
        [UI] private readonly CheckButton chkPromptForCommandLine = null;
        [UI] private readonly Box boxParameters = null;
        [UI] private readonly ComboBox cbAvailability = null;
        private readonly ParametersView parametersView = new ParametersView();

        public SSHCommandLineSessionToolSettingsView(Connection connection, ConnectionEditMode mode) : base(connection, mode)
        {
            // Registered before LoadSettings, so the loaded command text also reaches
            // parametersView.CommandLine.
            this.txtCommand.Buffer.Changed += delegate
            {
                this.parametersView.CommandLine = this.txtCommand.Buffer.Text;
            };

            // The parameters view is created by the field initializer and placed inside
            // boxParameters here.
            this.boxParameters.Add(this.parametersView);
            this.parametersView.ShowAll();

            LoadSettings();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (connectionToSave.Tools.ConnectionType != SessionToolConnectionType.SSHCommandLine)
            {
                // Returns true so that saving other tool types is not blocked, but writes none of
                // this page's fields.
                return true;
            }

            // Only new entries require a command; editing an existing entry accepts an empty one.
            if (this.ConnectionEditMode == ConnectionEditMode.New && string.IsNullOrEmpty(this.txtCommand.Buffer.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheCommandLineValueIsEmpty);
                return false;
            }

            connectionToSave.CommandLine = this.txtCommand.Buffer.Text;
            connectionToSave.Terminal.PromptForCommandLine = this.chkPromptForCommandLine.Active;
            connectionToSave.Terminal.SilentMode = this.chkDoNotDisplayErrorMessages.Active;
            connectionToSave.Tools.TerminalCommandPaletteAvailability = this.cbAvailability.GetSelectedValue<DefaultBoolean>();
            // Runs last, after the command line and terminal options are written.
            this.parametersView.Save(connectionToSave);

            return true;
        }

        private void LoadSettings()
        {
            this.txtCommand.Buffer.Text = this.Connection.CommandLine;
            this.chkPromptForCommandLine.Active = this.Connection.Terminal.PromptForCommandLine;
            this.chkDoNotDisplayErrorMessages.Active = this.Connection.Terminal.SilentMode;
            // Preselects the DefaultBoolean value equal to the stored palette availability.
            cbAvailability.PopulateLocalized<DefaultBoolean>(
                b => this.Connection.Tools.TerminalCommandPaletteAvailability == b);
            this.parametersView.LoadConnection(this.Connection);
        }
    }
}
