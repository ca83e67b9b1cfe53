/*
 * Edits a connection's after-connection typing macro, its three delays, its line-break setting and
 * its execution mode. The constructor copies the stored values into the builder-bound widgets
 * through LoadSettings. SaveInConnection later copies the widget values back into whichever
 * connection it is given, so edits stay only in the widgets until a save.
 */
using System;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Utils;

namespace Client.Views.Connections.SessionToolSettings
{
	[EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.MacroSessionToolConnectionTypeDescriptor))]
    public class TypingMacroSessionToolSettingsView : BaseConnectionSettingsView
	{
        #region Fields
		/// <summary>
		/// These widgets must be bound before the constructor calls LoadSettings, since any that
		/// are still null there throw on first access.
		/// </summary>
		[Builder.Object] readonly TextView txtTypingMacro = null;
		[Builder.Object] readonly ComboBox cbExecutionMode = null;
		[Builder.Object] readonly SpinButton spinCommand = null;
		[Builder.Object] readonly SpinButton spinDelayTime = null;
		[Builder.Object] readonly SpinButton spinInitialWait = null;
        [Builder.Object] readonly CheckButton chkConsiderLineBreakAsEnter = null;
        #endregion


        #region Constructors

        public TypingMacroSessionToolSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : 
            base(engine, connection, connectionEditMode)
		{			
			// This runs after the base constructor, so the Connection it reads from is already
			// set.
			LoadSettings();
        }

        #endregion

        #region Base Overrides

        /// <summary>
        /// There is no validation here: an empty macro and zero delays are saved as they are, and
        /// the method always returns true.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
		{
            connectionToSave.Events.AfterConnectionTypingMacro = txtTypingMacro.Buffer.Text;
            connectionToSave.Events.AfterConnectionTypingMacroConsiderLineBreakAsEnter = chkConsiderLineBreakAsEnter.Active;
            // Spin values are truncated to int. For example, 2.7 is stored as 2.
            connectionToSave.Events.AfterConnectionTypingMacroInitialDelay = (int)spinInitialWait.Value;
			connectionToSave.Events.AfterConnectionTypingMacroDelayValue = (int)spinDelayTime.Value;
			connectionToSave.Events.AfterConnectionTypingMacroCommandDelayValue = (int)spinCommand.Value;
            // Saving from this page always turns ExecuteInPreviousWindow off.
            connectionToSave.Tools.ExecuteInPreviousWindow = false;
            // This reads back the enum value behind the active entry that PopulateLocalized added
            // in LoadSettings.
            connectionToSave.Tools.ExecutionMode = cbExecutionMode.GetSelectedValue<ExecuteMacroScriptMode>();
			return true;
		}
		
		#endregion

		#region Private Methods
		
		private void LoadSettings()
		{
            // This fills the combo and preselects the mode equal to the stored ExecutionMode.
            cbExecutionMode.PopulateLocalized<ExecuteMacroScriptMode>(isDefault: v => v == Connection.Tools.ExecutionMode);
            txtTypingMacro.Buffer.Text = Connection.Events.AfterConnectionTypingMacro;
            // Gtk clamps a stored delay outside the spin button's range, so a later save writes
            // the clamped value rather than the original.
            spinInitialWait.Value = this.Connection.Events.AfterConnectionTypingMacroInitialDelay;
            spinDelayTime.Value = this.Connection.Events.AfterConnectionTypingMacroDelayValue;
            spinCommand.Value = this.Connection.Events.AfterConnectionTypingMacroCommandDelayValue;
            chkConsiderLineBreakAsEnter.Active = Connection.Events.AfterConnectionTypingMacroConsiderLineBreakAsEnter;
		}

		#endregion
		#region Events

        private void OnInfo(object sender, EventArgs args)
        {
            // The handler ignores sender and args and only opens the typing-macro help.
            ActionManager.BrowseHelpTypingMacro();
        }

		#endregion

	}
}
