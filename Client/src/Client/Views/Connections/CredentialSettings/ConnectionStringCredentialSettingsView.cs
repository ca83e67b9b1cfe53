/*
 * Edits connection-string credentials: a data source combo, a data provider combo whose choices
 * depend on the data source, and a masked connection string. The constructor lists every data
 * source except Genexus, fills the providers for the selected source and loads the stored string.
 * SaveInConnection reads the enum values from column 1 of each combo's model and fails if either
 * combo has no active row. LoadDataProviders rebuilds the provider list, leaving out the providers
 * banned for the current source.
 */
using System.Collections.Generic;
using Client.Services;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Utils;
using Client.Utils;
using Gtk;

namespace Client.Views.Connections.CredentialSettings
{
	[EditorForTypeDescriptor(typeof(ConnectionStringCredentialResolverConnectionTypeDescriptor))]
	public class ConnectionStringCredentialSettingsView : BaseConnectionSettingsView
	{

#pragma warning disable CS0649
		[Builder.Object] private readonly ComboBox cbDataProvider;
		[Builder.Object] private readonly ComboBox cbDataSource;

		private readonly PasswordEntry txtConnectionString;
#pragma warning restore CS0649

		public ConnectionStringCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
		{
			new PasswordVisibilityButton(Builder.GetRawOwnedObject("butHidePassword"));
			this.txtConnectionString = new PasswordEntry(Builder.GetRawOwnedObject("txtConnectionString"), Builder.GetObject("butHidePassword") as Button)
			{
				TouchConnection = Connection
			};

			// Genexus is passed as the exclusion array, the same position LoadDataProviders uses
			// for banList, so it is not offered.
			cbDataSource.PopulateLocalized<ConnectionStringDataSourceType>(value => value == connection.Credentials.DataSourceType, new [] { ConnectionStringDataSourceType.Genexus });

			// Runs after the data source combo is filled because it reads the active data source;
			// it is called directly with the event-handler signature.
			LoadDataProviders(this, System.EventArgs.Empty);

			txtConnectionString.Password = connection.Credentials.ConnectionString;
		}

		/// <summary>
		/// DataSourceType is written before the provider combo is checked, so a missing provider
		/// returns false after the data source has already been updated.
		/// </summary>
		public override bool SaveInConnection(Connection connectionToSave)
		{
			if (!cbDataSource.GetActiveIter(out var iter))
				return false;

			// Column 1 of the combo model holds the enum value.
			connectionToSave.Credentials.DataSourceType = (ConnectionStringDataSourceType) cbDataSource.Model.GetValue(iter, 1);

			if (!cbDataProvider.GetActiveIter(out iter))
				return false;

			connectionToSave.Credentials.DataProviderType = (ConnectionStringDataProviderType) cbDataProvider.Model.GetValue(iter, 1);

			connectionToSave.Credentials.ConnectionString = txtConnectionString.Password;

			return true;

		}
		
		/// <summary>
		/// Clearing the model first keeps repeated calls from appending a second copy of the
		/// providers; with no active data source the list stays empty.
		/// </summary>
		private void LoadDataProviders(object sender, System.EventArgs args)
		{
			((ListStore)cbDataProvider.Model).Clear();

			List<ConnectionStringDataProviderType> banList = new List<ConnectionStringDataProviderType>();

			if (!cbDataSource.GetActiveIter(out var iter))
				return;

			// Data sources not listed here ban nothing. Excel, for example, bans Unknown,
			// SqlClient and OleDb.
			switch ((ConnectionStringDataSourceType)cbDataSource.Model.GetValue(iter, 1))
			{
				case ConnectionStringDataSourceType.MicrosoftSql:
					banList.Add(ConnectionStringDataProviderType.Unknown);
					banList.Add(ConnectionStringDataProviderType.SqlClient);
					break;
				case ConnectionStringDataSourceType.Excel:
					banList.Add(ConnectionStringDataProviderType.Unknown);
					banList.Add(ConnectionStringDataProviderType.SqlClient);
					banList.Add(ConnectionStringDataProviderType.OleDb);
					break;
				case ConnectionStringDataSourceType.Oracle:
					banList.Add(ConnectionStringDataProviderType.Unknown);
					banList.Add(ConnectionStringDataProviderType.OdbcDsn);
					break;
				case ConnectionStringDataSourceType.MySql:
					banList.Add(ConnectionStringDataProviderType.Unknown);
					banList.Add(ConnectionStringDataProviderType.SqlClient);
					banList.Add(ConnectionStringDataProviderType.OdbcDsn);
					break;
				case ConnectionStringDataSourceType.SybaseAse:
					banList.Add(ConnectionStringDataProviderType.SqlClient);
					banList.Add(ConnectionStringDataProviderType.OdbcDsn);
					banList.Add(ConnectionStringDataProviderType.OleDb);
					break;
			}

			// If the stored provider is banned, the predicate is true for every offered value;
			// otherwise only the stored provider matches. For example, MicrosoftSql with a stored
			// SqlClient makes it true for all of them.
			cbDataProvider.PopulateLocalized(value => banList.Contains(Connection.Credentials.DataProviderType) || value == Connection.Credentials.DataProviderType, banList.ToArray());

		}

	}
}
