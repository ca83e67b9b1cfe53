/*
 * Edits the typing macro run after connecting: the macro text, whether line breaks count as Enter,
 * three delays taken from spin buttons, and the execution mode. The constructor fills the controls
 * from Connection. Saving always succeeds, writes every field back, and sets
 * ExecuteInPreviousWindow to false.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.SessionToolSettings
{
    [EditorForTypeDescriptor(typeof(MacroSessionToolConnectionTypeDescriptor))]
    public class TypingMacroSessionToolSettingsView : BaseConnectionSettingsView
    {
        [UI] private readonly TextView txtTypingMacro = null;
        [UI] private readonly ComboBox cbExecutionMode = null;
        [UI] private readonly SpinButton spinCommand = null;
        [UI] private readonly SpinButton spinDelayTime = null;
        [UI] private readonly SpinButton spinInitialWait = null;
        [UI] private readonly CheckButton chkConsiderLineBreakAsEnter = null;

        public TypingMacroSessionToolSettingsView(
            Connection connection,
            ConnectionEditMode connectionEditMode)
            : base(
                connection,
                connectionEditMode)
        {
            this.LoadSettings();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.Events.AfterConnectionTypingMacro = this.txtTypingMacro.Buffer.Text;
            connectionToSave.Events.AfterConnectionTypingMacroConsiderLineBreakAsEnter = this.chkConsiderLineBreakAsEnter.Active;
            // Spin values are doubles, and the int cast drops any fraction, so 2.7 is stored as 2.
            connectionToSave.Events.AfterConnectionTypingMacroInitialDelay = (int)this.spinInitialWait.Value;
            connectionToSave.Events.AfterConnectionTypingMacroDelayValue = (int) this.spinDelayTime.Value;
            connectionToSave.Events.AfterConnectionTypingMacroCommandDelayValue = (int)this.spinCommand.Value;

            // Set to false on every save, whatever it held before.
            connectionToSave.Tools.ExecuteInPreviousWindow = false;
            connectionToSave.Tools.ExecutionMode = this.cbExecutionMode.GetSelectedValue<ExecuteMacroScriptMode>();

            return true;
        }

        private void LoadSettings()
        {
            // Preselects the execution mode equal to the stored Tools.ExecutionMode.
            cbExecutionMode.PopulateLocalized<ExecuteMacroScriptMode>(
                v => v == this.Connection.Tools.ExecutionMode);

            this.txtTypingMacro.Buffer.Text = this.Connection.Events.AfterConnectionTypingMacro;
            this.spinInitialWait.Value = this.Connection.Events.AfterConnectionTypingMacroInitialDelay;
            this.spinDelayTime.Value = this.Connection.Events.AfterConnectionTypingMacroDelayValue;
            this.spinCommand.Value = this.Connection.Events.AfterConnectionTypingMacroCommandDelayValue;
            this.chkConsiderLineBreakAsEnter.Active = this.Connection.Events.AfterConnectionTypingMacroConsiderLineBreakAsEnter;
        }

        /// <summary>
        /// Handler for the info action: opens the typing-macro help through ActionManager.
        /// </summary>
        private void OnInfo(object sender, EventArgs args)
        {
            ActionManager.BrowseHelpTypingMacro();
        }
    }
}
