/*
 * Loads the root entry's three tree-view custom-field column labels into text entries when the
 * view is built and copies them back unchanged on save, which always reports success.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Utils;

namespace Client.Views.Connections
{
    public class ConnectionRootUserInterfaceSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly Entry txtCustomField1 = null;
        [Builder.Object] private readonly Entry txtCustomField2 = null;
        [Builder.Object] private readonly Entry txtCustomField3 = null;

        #region constructor
        public ConnectionRootUserInterfaceSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            LoadSettings();
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// To save the information in the local object to save to parameter
        /// </summary>
        /// <param name="connectionToSave"></param>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Entry text is copied as typed, so an empty entry stores an empty label.
            connectionToSave.Root.TreeViewCustomField1ColumnLabel = txtCustomField1.Text;
            connectionToSave.Root.TreeViewCustomField2ColumnLabel = txtCustomField2.Text;
            connectionToSave.Root.TreeViewCustomField3ColumnLabel = txtCustomField3.Text;
            return true;
        }
        #endregion
        #region Load values

        private void LoadSettings()
        {
            txtCustomField1.Text = Connection.Root.TreeViewCustomField1ColumnLabel;
            txtCustomField2.Text = Connection.Root.TreeViewCustomField2ColumnLabel;
            txtCustomField3.Text = Connection.Root.TreeViewCustomField3ColumnLabel;

        }
        #endregion

    }
}
