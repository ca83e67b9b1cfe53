/*
 * Edits a database group's data source type, data provider type and connection string.
 * LoadSettings fills both combo boxes with localized enum values and preselects the ones stored on
 * the connection. It also puts the connection string into a maskable password entry with a
 * visibility toggle. SaveInConnection reads the value column of each combo's active row and the
 * entry's text back into GroupDetails.
 */
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.GroupSettings
{
    [EditorForTypeDescriptor(typeof(GroupDatabaseConnectionTypeDescriptor))]
    public class DatabaseGroupSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly ComboBox cbDataSource;
        [Builder.Object] private readonly ComboBox cbDataProvider;

        private readonly PasswordEntry txtConnectionString;

        public DatabaseGroupSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, GetSourceFileName())
        {
            PasswordVisibilityButton passwordVisibilityButton = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));

            // The connection string goes through a PasswordEntry so it can be masked like a
            // secret.
            txtConnectionString = new PasswordEntry(Builder.GetRawOwnedObject("txtConnectionString"), Builder.GetObject("butPasswordVisibility") as Button)
            {
                TouchConnection = this.Connection
            };
            LoadSettings(connection);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (cbDataSource.GetActiveIter(out TreeIter outIter))
            {
                // Column 1 holds the enum value, read as object and unboxed to the enum type. With
                // no active row the stored type is left as it was.
                connectionToSave.GroupDetails.DataSourceType = ((ConnectionStringDataSourceType)(object)this.cbDataSource.Model.GetValue(outIter, 1));
            }
            if (cbDataProvider.GetActiveIter(out TreeIter parIter))
            {
                connectionToSave.GroupDetails.DataProviderType = ((ConnectionStringDataProviderType)(object)cbDataProvider.Model.GetValue(parIter, 1));
            }

            // The connection string is overwritten on every save, even when the entry is empty.
            connectionToSave.GroupDetails.ConnectionString = txtConnectionString.Password;
            return true;
        }
        private void LoadSettings(Connection connection)
        {
            cbDataSource.PopulateLocalized<ConnectionStringDataSourceType>(value => value == connection.GroupDetails.DataSourceType);
            cbDataProvider.PopulateLocalized<ConnectionStringDataProviderType>(value => value == connection.GroupDetails.DataProviderType);
            txtConnectionString.Password = connection.GroupDetails.ConnectionString;
        }
    }
}
