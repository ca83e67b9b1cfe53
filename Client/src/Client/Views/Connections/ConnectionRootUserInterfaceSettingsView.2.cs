/*
 * Lets the user rename the tree view's three custom-field column labels, which are stored on the
 * root connection. LoadSettings copies the labels into the entries at construction, and
 * SaveInConnection writes the entry text back without any condition and always reports success.
 */
using System;
using Gtk;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Connections
{
    public class ConnectionRootUserInterfaceSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object]
        private readonly Entry txtCustomField1;

        [Builder.Object]
        private readonly Entry txtCustomField2;

        [Builder.Object]
        private readonly Entry txtCustomField3;

        public ConnectionRootUserInterfaceSettingsView(Connection connection) : base(connection, ConnectionEditMode.AllSettings)
        {
            LoadSettings();
        }

        /// <summary>
        /// Empty entries are saved as empty labels, since nothing checks them.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.Root.TreeViewCustomField1ColumnLabel = txtCustomField1.Text;
            connectionToSave.Root.TreeViewCustomField2ColumnLabel = txtCustomField2.Text;
            connectionToSave.Root.TreeViewCustomField3ColumnLabel = txtCustomField3.Text;

            return true;
        }

        private void LoadSettings()
        {
            txtCustomField1.Text = Connection.Root.TreeViewCustomField1ColumnLabel;
            txtCustomField2.Text = Connection.Root.TreeViewCustomField2ColumnLabel;
            txtCustomField3.Text = Connection.Root.TreeViewCustomField3ColumnLabel;
        }
    }
}
