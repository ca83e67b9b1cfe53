/*
 * Edits the list of commands run after SSH login, kept in a single-column tree store. LoadSettings
 * appends, in order, AfterConnectMacros, AfterConnectMacrosMore and the Macro text of each
 * AfterConnectTerminalMacros entry to the store. SaveInConnection writes every row back only as
 * TerminalMacro entries and empties the two plain string arrays, so after a save all commands live
 * in AfterConnectTerminalMacros. The add and remove buttons change the store directly, and their
 * sensitivity follows the entry text and the tree selection.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Gtk;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;


namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public class SshShellConnectionSettingsAfterLoginCommandsView : BaseSshShellConnectionSettingsView
    {
        #region Fields

        /// <summary>
        /// Store column that holds the command text.
        /// </summary>
        private const int COMMAND_INDEX = 0;

        [Builder.Object] private readonly CheckButton ckbAutomaticEnter;
        [Builder.Object] private readonly SpinButton spinDelay;
        [Builder.Object] private readonly TreeView treeCommands;
        [Builder.Object] private readonly TreeStore commandStore;
        [Builder.Object] private readonly Entry txtCommand;
        [Builder.Object] private readonly Button butAdd;
        [Builder.Object] private readonly Button butRemove;

        #endregion

        #region Properties

        /// <summary>
        /// Null when no row is selected, which is what disables the remove button.
        /// </summary>
        private string SelectedCommand
        {
            get
            {
                return treeCommands.Selection.GetSelected(out ITreeModel model, out TreeIter iter) ? model.GetValue(iter, COMMAND_INDEX)?.ToString() : null;
            }
        }

        #endregion

        public SshShellConnectionSettingsAfterLoginCommandsView(Connection connection, ConnectionEngine engine) : base(connection, engine)
        {
            LoadSettings(connection);
        }

        #region Methods

        /// <summary>
        /// Collects the rows in store order with GetIterFirst and IterNext; an empty store yields
        /// empty arrays. This method always returns true.
        /// </summary>
        public override bool SaveInConnection(Connection connection)
        {
            var commands = new List<string>();

            if (commandStore.GetIterFirst(out TreeIter iterFirst))
            {
                do
                {
                    commands.Add(commandStore.GetValue(iterFirst, COMMAND_INDEX)?.ToString());
                }
                while (commandStore.IterNext(ref iterFirst));
            }

            connection.Terminal.AfterConnectMacros = Array.Empty<string>();
            connection.Terminal.AfterConnectMacrosMore = Array.Empty<string>();
            // Each command becomes a TerminalMacro with an empty string and 0 as its other two
            // arguments.
            connection.Terminal.AfterConnectTerminalMacros = commands.Select(command => new TerminalMacro(command, string.Empty, 0)).ToArray();
            connection.Terminal.AfterConnectMacroEnterAfterCommand = ckbAutomaticEnter.Active;
            connection.Terminal.AfterConnectMacroDelay = spinDelay.ValueAsInt;

            return true;
        }

        private void LoadSettings(Connection connection)
        {
            connection.Terminal.AfterConnectMacros.ForEach((value) => commandStore.AppendValues(value));
            connection.Terminal.AfterConnectMacrosMore.ForEach((value) => commandStore.AppendValues(value));
            connection.Terminal.AfterConnectTerminalMacros.ForEach((value) => commandStore.AppendValues(value.Macro));
            ckbAutomaticEnter.Active = connection.Terminal.AfterConnectMacroEnterAfterCommand;
            spinDelay.Value = connection.Terminal.AfterConnectMacroDelay;
        }

        #endregion

        #region Events

        private void OnAddCommand(object sender, EventArgs args)
        {
            // Only an empty entry is ignored; whitespace-only text and duplicates are appended as
            // given.
            if (string.IsNullOrEmpty(txtCommand.Text)) return;

            commandStore.AppendValues(txtCommand.Text);
            txtCommand.Text = string.Empty;
        }

        private void OnRemoveCommand(object sender, EventArgs args)
        {
            // Does nothing when no row is selected.
            if (treeCommands.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
            {
                commandStore.Remove(ref iter);
            }
        }

        private void OnCommandTextChange(object sender, EventArgs args)
        {
            butAdd.Sensitive = !string.IsNullOrEmpty(txtCommand.Text);
        }

        private void OnCommandSelected(object sender, EventArgs args)
        {
            butRemove.Sensitive = SelectedCommand != null;
        }

        #endregion
    }
}
