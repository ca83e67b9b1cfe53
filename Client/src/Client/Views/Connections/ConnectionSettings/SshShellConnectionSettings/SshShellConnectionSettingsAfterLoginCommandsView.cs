/*
 * Edits the commands sent after an SSH shell connects, along with the automatic Enter flag and the
 * delay. LoadSettings merges the connection's three command arrays into one store, and the add and
 * remove handlers edit that store. SaveInConnection writes every row back as terminal macros and
 * empties the other two arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public class SshShellConnectionSettingsAfterLoginCommandsView : BaseSshShellConnectionSettingsView
    {
        public SshShellConnectionSettingsAfterLoginCommandsView(Connection connection, ConnectionEngine engine) : base(engine, connection)
        {
            LoadSettings(connection);
        }

        /// <summary>
        /// Text of the selected row's command, or null when nothing is selected or the value is
        /// null; it decides whether Remove is enabled.
        /// </summary>
        private string SelectedCommand
        {
            get
            {
                if (treeCommands.Selection.GetSelected(out var model, out var iter))
                {
                    return model.GetValue(iter, COMMAND_INDEX)?.ToString();
                }

                return null;
            }
        }

        /// <summary>
        /// Walks the top-level rows from first to last, so the saved order matches the list. For
        /// example, two AfterConnectMacros entries and one terminal macro load as three rows. Those
        /// save as three TerminalMacro items built with an empty string and 0, and both older
        /// arrays become empty.
        /// </summary>
        public override bool SaveInConnection(Connection connection)
        {
            var list = new List<string>();

            if (commandStore.GetIterFirst(out var iter))
            {
                do
                {
                    list.Add(commandStore.GetValue(iter, COMMAND_INDEX)?.ToString());
                } while (commandStore.IterNext(ref iter));
            }

            connection.Terminal.AfterConnectMacros = Array.Empty<string>();
            connection.Terminal.AfterConnectMacrosMore = Array.Empty<string>();
            connection.Terminal.AfterConnectTerminalMacros = list.Select(command => new TerminalMacro(command, string.Empty, 0)).ToArray();
            connection.Terminal.AfterConnectMacroEnterAfterCommand = ckbAutomaticEnter.Active;
            connection.Terminal.AfterConnectMacroDelay = spinDelay.ValueAsInt;

            return true;
        }

        private void LoadSettings(Connection connection)
        {
            // The two older arrays come first, then the terminal macros, each in its array order.
            connection.Terminal.AfterConnectMacros.ForEach(value => commandStore.AppendValues(value));

            connection.Terminal.AfterConnectMacrosMore.ForEach(value => commandStore.AppendValues(value));

            connection.Terminal.AfterConnectTerminalMacros.ForEach(value => commandStore.AppendValues(value.Macro));

            ckbAutomaticEnter.Active = connection.Terminal.AfterConnectMacroEnterAfterCommand;
            spinDelay.Value = connection.Terminal.AfterConnectMacroDelay;
        }

        private void OnAddCommand(object sender, EventArgs args)
        {
            // Only empty text is refused; text made only of spaces is still added.
            if (string.IsNullOrEmpty(txtCommand.Text)) return;

            commandStore.AppendValues(txtCommand.Text);

            txtCommand.Text = string.Empty;
        }

        private void OnRemoveCommand(object sender, EventArgs args)
        {
            if (treeCommands.Selection.GetSelected(out var model, out var iter))
            {
                commandStore.Remove(ref iter);
            }
        }

        /// <summary>
        /// Add is enabled only while there is text, matching the check in OnAddCommand.
        /// </summary>
        private void OnCommandTextChange(object sender, EventArgs args)
        {
            butAdd.Sensitive = !string.IsNullOrEmpty(txtCommand.Text);
        }

        private void OnCommandSelected(object sender, EventArgs args)
        {
            butRemove.Sensitive = SelectedCommand != null;
        }

        private const int COMMAND_INDEX = 0;

        [Builder.Object] private readonly CheckButton ckbAutomaticEnter = null;
        [Builder.Object] private readonly SpinButton spinDelay = null;
        [Builder.Object] private readonly TreeView treeCommands = null;
        [Builder.Object] private readonly TreeStore commandStore = null;
        [Builder.Object] private readonly Entry txtCommand = null;
        [Builder.Object] private readonly Button butAdd = null;
        [Builder.Object] private readonly Button butRemove = null;
    }
}
