/*
 * Edits the database group settings: a data source type, a data provider type and a connection
 * string. The two combo boxes list localized enum values with the stored value preselected. The
 * connection string sits in a masked password entry. SaveInConnection reads the active rows and
 * the entry back into the group details and always returns true.
 */
#region Using Directives

using System;

using Client.Views.Controls;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using Client.Utils;

#endregion

namespace Client.Views.Connections.GroupSettings
{
    [EditorForTypeDescriptor(typeof(GroupDatabaseConnectionTypeDescriptor))]
    public class DatabaseGroupSettingsView : BaseConnectionSettingsView
    {
        #region Fields

        [Builder.Object] private readonly ComboBox cbDataSource;
        [Builder.Object] private readonly ComboBox cbDataProvider;
        private readonly PasswordEntry txtConnectionString;

        #endregion

        public DatabaseGroupSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            PasswordVisibilityButton visibilityButton = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            // The connection string goes through the Password property of this masked entry, both
            // when loading and when saving.
            txtConnectionString                       = new PasswordEntry(Builder.GetRawOwnedObject("txtConnectionString"), Builder.GetObject("butPasswordVisibility") as Button)
            {
                TouchConnection = this.Connection
            };

            // Runs only after txtConnectionString is assigned, since loading writes its Password.
            LoadSettings(connection);
        }

        #region Methods

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Column 1 of each combo model holds the enum value that gets cast here; with no
            // active row the stored type is left unchanged.
            if (this.cbDataSource.GetActiveIter(out TreeIter iter))
                connectionToSave.GroupDetails.DataSourceType = (ConnectionStringDataSourceType)this.cbDataSource.Model.GetValue(iter, 1);

            // The same iter variable is reused for the provider combo box.
            if (this.cbDataProvider.GetActiveIter(out iter))
                connectionToSave.GroupDetails.DataProviderType = (ConnectionStringDataProviderType)this.cbDataProvider.Model.GetValue(iter, 1);

            connectionToSave.GroupDetails.ConnectionString = this.txtConnectionString.Password;

            return true;
        }

        private void LoadSettings(Connection connection)
        {
            // The predicate picks which localized entry starts out selected: the one equal to the
            // stored value.
            this.cbDataSource.PopulateLocalized<ConnectionStringDataSourceType>(value => value == connection.GroupDetails.DataSourceType);
            this.cbDataProvider.PopulateLocalized<ConnectionStringDataProviderType>(value => value == connection.GroupDetails.DataProviderType);
            this.txtConnectionString.Password = connection.GroupDetails.ConnectionString;
        }
        #endregion
    }
}
