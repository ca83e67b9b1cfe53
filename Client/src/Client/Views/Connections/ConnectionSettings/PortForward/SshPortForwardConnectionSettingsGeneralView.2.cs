/*
 * Lists the port forwards of an SSH port-forward connection in a tree view backed by
 * storePortForward. Each row holds six display columns followed by the PortForward object itself.
 * Rows are loaded from connection.Terminal.PortForwards, added and edited through
 * EditPortForwardWindow, removed after a confirmation prompt, appended from imported CSV files or
 * exported to one, and SaveInConnection writes the row objects back to the connection. The edit
 * dialog receives the current objects so that it can reject duplicates.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.ConnectionSettings.PortForward
{
    using PortForward = Daldevel.RemoteDesktopManager.Business.PortForward;

    public class SshPortForwardConnectionSettingsGeneralView : ConnectionSettings.SshShellConnectionSettings.BaseSshShellConnectionSettingsView
    {
        [UI] private readonly Button butShowPassword = null;
        [UI] private readonly Button butPasswordGenerator = null;
        [UI] private readonly Button butBrowseHost = null;
        [UI] private readonly ListStore storePortForward = null;
        [UI] private readonly TreeView tvPortForwards = null;
        
        /// <summary>
        /// Column index of the PortForward object in each row; it matches the last position in
        /// PortForwardToValues.
        /// </summary>
        private const int MODEL_PORTFORWARD_VALUE = 6;

        public SshPortForwardConnectionSettingsGeneralView(Connection connection, ConnectionEngine engine) : base(connection, engine, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionSettings/PortForward/SshPortForwardConnectionSettingsGeneralView.cs")
        {
            LoadSettings(connection);
        }

        /// <summary>
        /// The order must match the store's columns: source, source port, destination, destination
        /// port, mode name and description, then the object itself at index 6, which is what
        /// GetValues reads back.
        /// </summary>
        private static object[] PortForwardToValues(PortForward portForward)
        {
            return new object[]
            {
                portForward.Source,
                portForward.SourcePort,
                portForward.Destination,
                portForward.DestinationPort,
                portForward.Mode.ToString(),
                portForward.Description,
                portForward
            };
        }

        public override bool SaveInConnection(Connection connection)
        {
            connection.Terminal.PortForwards = storePortForward.GetValues<PortForward>(-1);
            return true;
        }

        private void LoadSettings(Connection connection)
        {
            var portForwards = connection.Terminal.PortForwards;
            // With no stored list the store stays empty.
            if (portForwards == null) 
                return;
            
            foreach (var item in portForwards)
                storePortForward.AppendValues(PortForwardToValues(item));
        }

        private void OnAddPortForward(object sender, EventArgs args)
        {
            using (var editWindow = new EditPortForwardWindow(true, storePortForward.GetValues<PortForward>(MODEL_PORTFORWARD_VALUE)))
            {
                // Cancelling or closing the dialog leaves the store unchanged.
                if (editWindow.Run() is not (int)ResponseType.Ok)
                    return;

                // The dialog was given no entry, so its PortForward is a new object with a fresh
                // ID, and it is appended as a new row.
                storePortForward.AppendValues(PortForwardToValues(editWindow.PortForward));
            }
        }

        private void OnDeletePortForward(object sender, EventArgs args)
        {
            if (!tvPortForwards.Selection.GetSelected(out var iter))
                return;
            
            if(!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedSettings))
                return;

            // Only the row is removed here; the connection changes when SaveInConnection runs.
            storePortForward.Remove(ref iter);
        }

        private void OnEditPortForward(object sender, EventArgs args)
        {
            if(!tvPortForwards.Selection.GetSelected(out var iter))
                return;
            
            // The selected row's object is passed in, and the dialog writes the widget values into
            // that same object when its PortForward is read.
            using (var editWindow = new EditPortForwardWindow(true, storePortForward.GetValues<PortForward>(MODEL_PORTFORWARD_VALUE), tvPortForwards.GetSelectedValue<PortForward>(MODEL_PORTFORWARD_VALUE)))
            {
                if (editWindow.Run() is not (int)ResponseType.Ok)
                    return;

                // Rewrites the row's display columns in place, so the row keeps its position.
                storePortForward.SetValues(iter, PortForwardToValues(editWindow.PortForward));
            }
        }

        private void OnExport(object sender, EventArgs args)
        {
            var filename = string.Empty;

            // The filename stays empty if the callback never assigns it, and the next check treats
            // that as a cancel.
            UIManager.ShowOpenPanel(FilterConsts.CSV_FILTER, false, strings =>
            {
                filename = strings[0];
            });

            if (string.IsNullOrEmpty(filename))
                return;

            PortForwardImporter.Export(filename, storePortForward.GetValues<PortForward>(MODEL_PORTFORWARD_VALUE));
        }

        private void OnImport(object sender, EventArgs args)
        {
            var fileName = string.Empty;

            UIManager.ShowOpenPanel(FilterConsts.CSV_FILTER, false, strings =>
            {
                fileName = strings[0];
            });

            if (string.IsNullOrEmpty(fileName))
                return;

            // The current entries are passed along with the file. A null result means nothing is
            // appended.
            var values = PortForwardImporter.ImportToList(fileName, storePortForward.GetValues<PortForward>(MODEL_PORTFORWARD_VALUE));

            if (values == null)
                return;
            
            foreach (var item in values)
                storePortForward.AppendValues(PortForwardToValues(item));
        }
    }
}
