using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// The members the SQL Server tab controllers read from the model, over the wrapped data source.
	/// </summary>
	public partial class SQLServerConnectionDataSourceModel
	{
		private NSArray _availableLoginModes;

		public SQLServerConnectionDataSource SQLServerConnectionDataSource => _sqlServerConnectionDataSource;

		/// <summary>The data source's connection string pointed at the server's master database, to test the server alone.</summary>
		public string ServerConnectionString => _sqlServerConnectionDataSource == null ? null : SqlClientUtils.ChangeConnectionStringDatabaseToMaster(_sqlServerConnectionDataSource.SqlServerConnectionString);

		[Export("SessionCachingType")]
		public SessionCachingType SessionCachingType => _sqlServerConnectionDataSource?.SessionCachingType ?? default;

		/// <summary>The AllowBetaDatabaseUpgrade setting, under the key the advanced tab binds.</summary>
		[Export("IsBetaUpgradeAllowed")]
		public bool IsBetaUpgradeAllowed
		{
			get => AllowBetaDatabaseUpgrade;
			set
			{
				WillChangeValue("IsBetaUpgradeAllowed");
				AllowBetaDatabaseUpgrade = value;
				DidChangeValue("IsBetaUpgradeAllowed");
			}
		}

		[Export("availableLoginModes")]
		public NSArray AvailableLoginModes => _availableLoginModes ??= UIHelper.GetEnumValues<SqlServerLoginMode>();

		[Export("loginMode")]
		public EnumValueModel LoginMode
		{
			get => _sqlServerConnectionDataSource == null ? null : AvailableLoginModes.Cast<EnumValueModel>().FirstOrDefault(mode => mode.Value == (int)_sqlServerConnectionDataSource.LoginMode);
			set
			{
				WillChangeValue("loginMode");
				_sqlServerConnectionDataSource.LoginMode = value == null ? default : (SqlServerLoginMode)value.Value;
				DidChangeValue("loginMode");
			}
		}

		public DatabaseUpdater Upgrader => _sqlServerConnectionDataSource?.Upgrader;

		public void SendSchemaToSupport(string body) => _sqlServerConnectionDataSource.SendSchemaToSupport(body);
	}
}
