/*
 * Edits a connection-string credential: a data source type, a data provider and the connection
 * string itself, which is held in a masked entry. The constructor fills the data source combo from
 * the stored value, then calls LoadDataProviders, which rebuilds the provider combo while leaving
 * out the providers listed for the chosen source. SaveInConnection reads the enum value from
 * column 1 of each combo's active row and writes it back together with the string.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Views.Connections;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(ConnectionStringCredentialResolverConnectionTypeDescriptor))]
    public class ConnectionStringCredentialSettingsView : BaseConnectionSettingsView
    {
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbDataProvider;

        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbDataSource;
        private readonly PasswordEntry txtConnectionString;

        public ConnectionStringCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) :
            base(engine, connection, connectionEditMode)
        {
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butHidePassword"));

            txtConnectionString = new PasswordEntry(Builder.GetRawOwnedObject("txtConnectionString"), Builder.GetObject("butHidePassword") as Gtk.Button)
            {
                TouchConnection = Connection
            };

            // The array argument, in the same place as banList in LoadDataProviders, lists values
            // kept out of the combo, here LocalConnection.
            cbDataSource.PopulateLocalized<ConnectionStringDataSourceType>(value => value == connection.Credentials.DataSourceType, new[] { ConnectionStringDataSourceType.LocalConnection });

            // Called directly so the provider list matches the stored data source from the start;
            // its handler-style signature lets it also serve as an event handler.
            LoadDataProviders(this, EventArgs.Empty);

            txtConnectionString.Password = connection.Credentials.ConnectionString;
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Returns false when either combo has no active row; a missing provider row is found
            // only after DataSourceType has already been written.
            if (!cbDataSource.GetActiveIter(out Gtk.TreeIter activeIter))
            {
                return false;
            }

            // Column 1 of each combo model holds the enum value.
            connectionToSave.Credentials.DataSourceType = ((ConnectionStringDataSourceType)cbDataSource.Model.GetValue(activeIter, 1));
            
            if (!cbDataProvider.GetActiveIter(out activeIter))
            {
                return false;
            }

            connectionToSave.Credentials.DataProviderType = ((ConnectionStringDataProviderType)cbDataProvider.Model.GetValue(activeIter, 1));

            connectionToSave.Credentials.ConnectionString = txtConnectionString.Password;

            return true;
        }

        private void LoadDataProviders(object sender, EventArgs args)
        {
            ((Gtk.ListStore)cbDataProvider.Model).Clear();

            var banList = new List<ConnectionStringDataProviderType>();

            if (!cbDataSource.GetActiveIter(out Gtk.TreeIter activeIter))
            {
                return;
            }

            // Each case bans providers for that source; for example, Oracle leaves out Npgsql and
            // MicrosoftSql. A source without a case bans nothing.
            switch ((ConnectionStringDataSourceType)cbDataSource.Model.GetValue(activeIter, 1))
            {
                case ConnectionStringDataSourceType.IBMDb2:
                    banList.Add(ConnectionStringDataProviderType.Npgsql);
                    banList.Add(ConnectionStringDataProviderType.OdbcDsn);
                    break;
                case ConnectionStringDataSourceType.MicrosoftSQLServer:
                    banList.Add(ConnectionStringDataProviderType.Npgsql);
                    banList.Add(ConnectionStringDataProviderType.OdbcDsn);
                    banList.Add(ConnectionStringDataProviderType.Odbc);
                    break;
                case ConnectionStringDataSourceType.Oracle:
                    banList.Add(ConnectionStringDataProviderType.Npgsql);
                    banList.Add(ConnectionStringDataProviderType.MicrosoftSql);
                    break;
                case ConnectionStringDataSourceType.MySql:
                    banList.Add(ConnectionStringDataProviderType.Npgsql);
                    banList.Add(ConnectionStringDataProviderType.OdbcDsn);
                    banList.Add(ConnectionStringDataProviderType.MicrosoftSql);
                    break;
                case ConnectionStringDataSourceType.Sybase:
                    banList.Add(ConnectionStringDataProviderType.OdbcDsn);
                    banList.Add(ConnectionStringDataProviderType.MicrosoftSql);
                    banList.Add(ConnectionStringDataProviderType.Odbc);
                    break;
            }
            
            // The predicate picks the stored provider; if the stored provider is itself banned, it
            // returns true for every offered value.
            cbDataProvider.PopulateLocalized<ConnectionStringDataProviderType>(value => banList.Contains(Connection.Credentials.DataProviderType) || (value == Connection.Credentials.DataProviderType), banList.ToArray());
        }
    }
}
