using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class BackupConfigurationViewController
	{
		/// <summary>
		/// Fills the fields from connectionDataSource, the reverse of SaveDataSource: the data source model,
		/// the backup type, the online backup's name, the file backup's folder, file name and master key, its
		/// triggers and its interval (stored in milliseconds, shown in minutes). Setting the type last runs
		/// SetControlStates, so the tab views must be built. isMigration is the mode the controller was
		/// created in (the type list follows it).
		/// </summary>
		void LoadData(BaseConnectionDataSource connectionDataSource, bool isMigration)
		{
			if (connectionDataSource == null)
			{
				return;
			}

			this.ConnectionDataSource = ConnectionDataSourceModelFactory.CreateModel(this.Engine, connectionDataSource);

			this.BackupName = connectionDataSource.OnlineBackupDataSourceName;
			this.FolderName = connectionDataSource.BackupDirectory;
			this.FileName = connectionDataSource.BackupFileName;
			this.BackupMasterKey = connectionDataSource.BackupMasterkey;
			this.OnEntryModification = connectionDataSource.BackupAfterEntryEdited;
			this.BeforeSwitchingDatasource = connectionDataSource.BackupBeforeDataSourceChanged;
			this.OnApplicationClose = connectionDataSource.BackupOnApplicationClose;
			this.BackupInterval = connectionDataSource.BackupInterval / (1000 * 60);

			this.SelectedBackupType = UIHelper.GetEnumValues<BackupConnectionType>().ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)connectionDataSource.BackupConnectionType);
		}
	}
}
