/*
 * Edits an SSH command line session tool: the command text, the prompt and silent options, command
 * palette availability, and parameters shown in a ParametersView. The constructor links the text
 * buffer to the parameters view, places that view in boxParameters, and then loads the connection
 * into the controls.
 */
using System;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Pango;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Utils;
using Client.Views.Controls;

namespace Client.Views.Connections.SessionToolSettings
{
	[EditorForTypeDescriptor(typeof(SSHCommandLineSessionToolConnectionTypeDescriptor))]
    public class SSHCommandLineSessionToolSettingsView : BaseConnectionSettingsView
	{		
		[UI] readonly TextView txtCommand = null;
		[UI] readonly CheckButton chkDoNotDisplayErrorMessages = null;
		[UI] readonly CheckButton chkPromptForCommandLine = null;
		[UI] readonly Box boxParameters = null;
		[UI] readonly ComboBox cbAvailability = null;
		readonly Controls.ParametersView parametersView = new Controls.ParametersView();

		#region Constructors

		public SSHCommandLineSessionToolSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode mode) : base(engine, connection, mode)
		{
			// Every change to the command text is pushed to the parameters view. The handler is
			// attached before LoadSettings, so the loaded command also reaches the view.
			txtCommand.Buffer.Changed += (sender, args) =>
			{
				parametersView.CommandLine = txtCommand.Buffer.Text;
			};
			boxParameters.Add(parametersView);

			parametersView.ShowAll();

			LoadSettings();
		}
        #endregion

		#region Base Overrides

		public override bool SaveInConnection(Connection connectionToSave)
		{
            // For another session tool type, this page saves nothing and reports success.
            if (connectionToSave.Tools.ConnectionType != SessionToolConnectionType.SSHCommandLine)
                return true;

			// Only new connections require a command; an existing one may be saved with an empty
			// command.
			if (this.ConnectionEditMode == ConnectionEditMode.New && string.IsNullOrEmpty(txtCommand.Buffer.Text))
			{
				UIManager.ShowErrorMessage(MsgResources.TheCommandLineValueIsEmpty);
				return false;
			}

			connectionToSave.CommandLine = txtCommand.Buffer.Text;
			connectionToSave.Terminal.PromptForCommandLine = chkPromptForCommandLine.Active;
            connectionToSave.Terminal.SilentMode = chkDoNotDisplayErrorMessages.Active;
            connectionToSave.Tools.TerminalCommandPaletteAvailability = cbAvailability.GetSelectedValue<DefaultBoolean>();
            // The parameters view writes its own fields into the connection.
            parametersView.Save(connectionToSave);

			return true;
		}
		#endregion
		

		#region Private Methods
		private void LoadSettings()
		{
            txtCommand.Buffer.Text = Connection.CommandLine;
			chkPromptForCommandLine.Active = Connection.Terminal.PromptForCommandLine;
			chkDoNotDisplayErrorMessages.Active = Connection.Terminal.SilentMode;

			// Fills the availability combo with localized DefaultBoolean values; the isDefault
			// predicate matches the stored TerminalCommandPaletteAvailability.
			cbAvailability.PopulateLocalized<DefaultBoolean>(isDefault: b => Connection.Tools.TerminalCommandPaletteAvailability == b);
		
			parametersView.LoadConnection(this.Connection);
		}
		#endregion
	}
}
