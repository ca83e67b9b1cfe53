/*
 * Settings page that lists an SSH connection's port forwards in a ListStore and edits them.
 * LoadSettings appends one row per stored forward; PortForwardToValues lays out the columns and
 * keeps the entry object itself in column MODEL_PORTFORWARD_VALUE. The add and edit handlers run
 * EditPortForwardWindow with the store's current entries for its duplicate check, and append or
 * overwrite a row when it returns Ok. Delete and import also work directly on the store, and
 * export reads its entries. SaveInConnection copies the store's entries back into
 * connection.Terminal.PortForwards.
 */
using System;
using System.Linq;
using Client.Utils;
using Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings.PortForward
{
    public class SshPortForwardConnectionSettingsGeneralView : BaseSshShellConnectionSettingsView
    {
        /// <summary>
        /// Column index of the PortForward object, which is the seventh value written by
        /// PortForwardToValues.
        /// </summary>
        private const int MODEL_PORTFORWARD_VALUE = 6;
        [Builder.Object] private readonly Button butShowPassword;
        [Builder.Object] private readonly Button butPasswordGenerator;
        [Builder.Object] private readonly Button butBrowseHost;

        [Builder.Object] private readonly ListStore storePortForward;
        [Builder.Object] private readonly TreeView tvPortForwards;

        public SshPortForwardConnectionSettingsGeneralView(Connection connection, ConnectionEngine engine) : base(engine, connection)
        {
            LoadSettings(connection);
        }

        /// <summary>
        /// Row values in column order: source, source port, destination, destination port, mode
        /// name, description, and then the entry itself, so it can be read back without parsing the
        /// display columns.
        /// </summary>
        private static object[] PortForwardToValues(Daldevel.RemoteDesktopManager.Business.PortForward portForward)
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
            // The stored array is replaced in full, so deleted rows are dropped from the
            // connection.
            connection.Terminal.PortForwards = storePortForward.GetValues<Daldevel.RemoteDesktopManager.Business.PortForward>().ToArray();
            return true;
        }

        private void LoadSettings(Connection connection)
        {
            // A null list leaves the store empty.
            if (connection.Terminal.PortForwards == null) return;
            
            foreach (var pf in connection.Terminal.PortForwards)
            {
                storePortForward.AppendValues(PortForwardToValues(pf));
            }
        }

        private void OnAddPortForward(object sender, EventArgs args)
        {
            using (PortForward.EditPortForwardWindow editPortForwardWindow =
                   new PortForward.EditPortForwardWindow(true,
                       this.storePortForward.GetValues<Daldevel.RemoteDesktopManager.Business.PortForward>(MODEL_PORTFORWARD_VALUE)
                           .ToArray<Daldevel.RemoteDesktopManager.Business.PortForward>()))
            {
                // Any response other than Ok leaves the store unchanged.
                ResponseType responseType = (ResponseType) editPortForwardWindow.Run();
                if (responseType != ResponseType.Ok)
                {
                    return;
                }

                // The dialog's PortForward getter builds the new entry from its widgets, including
                // a fresh GUID ID.
                this.storePortForward.AppendValues(PortForwardToValues(editPortForwardWindow.PortForward));
            }
        }

        private void OnDeletePortForward(object sender, EventArgs args)
        {
            if (!this.tvPortForwards.Selection.GetSelected(out var iter))
            {
                return;
            }

            // Deletion happens only after a Yes answer to the confirmation.
            if (!UIManager.ShowYesNoQuestionMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources
                    .DoYouReallyWantToDeleteTheSelectedSettings))
            {
                return;
            }

            this.storePortForward.Remove(ref iter);
        }

        private void OnEditPortForward(object sender, EventArgs args)
        {
            if (!this.tvPortForwards.Selection.GetSelected(out var iter))
            {
                return;
            }

            // The selected row's entry object is handed to the dialog, which writes the widget
            // values into that same object.
            using (PortForward.EditPortForwardWindow editPortForwardWindow =
                   new PortForward.EditPortForwardWindow(true,
                       this.storePortForward.GetValues<Daldevel.RemoteDesktopManager.Business.PortForward>(MODEL_PORTFORWARD_VALUE)
                           .ToArray<Daldevel.RemoteDesktopManager.Business.PortForward>(), this.tvPortForwards.GetSelectedValue<Daldevel.RemoteDesktopManager.Business.PortForward>(6)))
            {
                ResponseType responseType = (ResponseType) editPortForwardWindow.Run();
                if (responseType != ResponseType.Ok)
                {
                    return;
                }

                // The row is overwritten at the same iter, so the list order is kept.
                this.storePortForward.SetValues(iter, PortForwardToValues(editPortForwardWindow.PortForward));
            }
        }

        private void OnExport(object sender, EventArgs args)
        {
            string filename = string.Empty;
            // filename stays empty unless the panel's callback supplies a path, and only the first
            // selected path is used.
            UIManager.ShowOpenPanel(Daldevel.RemoteDesktopManager.FilterConsts.CSV_FILTER, false, strings =>
            {
                filename = strings[0];
            });

            if (string.IsNullOrEmpty(filename))
            {
                return;
            }
            
            // All entries, in store order, are written to the chosen CSV file.
            PortForwardImporter.Export(filename, this.storePortForward.GetValues<Daldevel.RemoteDesktopManager.Business.PortForward>(MODEL_PORTFORWARD_VALUE)
                .ToArray());
        }

        private void OnImport(object sender, EventArgs args)
        {
            string fileName = string.Empty;
            UIManager.ShowOpenPanel(Daldevel.RemoteDesktopManager.FilterConsts.CSV_FILTER, false, strings =>
            {
                fileName = strings[0];
            });

            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            
            // The existing entries are passed to the importer along with the file name.
            var portForwards = PortForwardImporter.ImportToList(fileName, this.storePortForward.GetValues<Daldevel.RemoteDesktopManager.Business.PortForward>(MODEL_PORTFORWARD_VALUE)
                .ToArray());
            
            // A null result means no rows are appended.
            if (portForwards == null)
            {
                return;
            }

            foreach (Daldevel.RemoteDesktopManager.Business.PortForward portForward in portForwards)
            {
                // Each imported entry is appended as a new row after the existing ones.
                this.storePortForward.AppendValues(PortForwardToValues(portForward));
            }
        }
    }
}
