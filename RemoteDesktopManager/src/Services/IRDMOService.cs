/*
 * Declares the cloud service client: login and logout with the logged-in state and user name, the
 * web API client, backups of a data source's connections with their history and restore, and
 * schema messages.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.RDMOProxy;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRDMOService : IService
    {
        string DEFAULT_SERVER { get; }

        bool DisableGoOfflineFromLucidLogin { get; set; }

        bool IsLogged { get; }

        string LoggedUserName { get; }

        RDMOWebApiClient WebProxy { get; }

        RDMOWebApiClient CreateCloudClient();

        /// <summary>
        /// Takes the connections already serialized to one string, their entry and item counts, and
        /// whether the user asked for this backup.
        /// </summary>
        RDMOSaveBackupResult Backup(BaseConnectionDataSource dataSource, string connections, int entryCount, int itemCount, bool manualBackup);

        RDMOBackupHistory[] GetBackupHistory(string dataSourceName);

        bool Login(bool forcePromptLucid, bool isFirstLogin);

        /// <summary>
        /// Shows the messages the cloud service sent with a login.
        /// </summary>
        void ProcessMessages(RDMOLoginEntity rdmoLoginInfo);

        /// <summary>
        /// Tells the user why a save to the cloud failed.
        /// </summary>
        void ShowSaveResultError(SaveResult result, string details);

        void Logout(bool reset);

        /// <summary>
        /// Takes the same data-source name as GetBackupHistory, plus the id of one history record.
        /// </summary>
        Connection[] Restore(string dataSourceName, int historyId);

        /// <summary>
        /// body defaults to null, so a caller may send the xml alone.
        /// </summary>
        bool SendSchemaMessage(string xml, string body = null);
    }
}
