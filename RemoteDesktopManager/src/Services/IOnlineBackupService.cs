/*
 * Handles online backups for data sources. A backup sends connections as a string together with
 * entry and item counts. History is listed by data-source name, and connections are restored by
 * history id. tokenRefreshed defaults to false on the backup and history calls.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IOnlineBackupService : IService
	{
		RDMOSaveBackupResult Backup(BaseConnectionDataSource dataSource, string connections, int entryCount, int itemCount, bool manualBackup, bool tokenRefreshed = false);

		RDMOBackupHistory[] GetBackupHistory(string dataSourceName, bool tokenRefreshed = false);

		Connection[] Restore(string dataSourceName, int historyId);
	}
}
