using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// Stand-in for the online account's service (sign-in and cloud backups), which can't be had here: no account
    /// signs in, so there is no cloud client, a backup fails as not signed in, none is found, and nothing is sent.
    /// </summary>
    public class RDMOService : IRDMOService
    {
        public string ServiceName => "RDMOService";

        public string DEFAULT_SERVER => CloudManager.DEFAULT_SERVER;

        public bool DisableGoOfflineFromLucidLogin { get; set; }

        public bool IsLogged => false;

        public string LoggedUserName => null;

        public RDMOWebApiClient WebProxy => null;

        public RDMOWebApiClient CreateCloudClient() => null;

        public RDMOSaveBackupResult Backup(BaseConnectionDataSource dataSource, string connections, int entryCount, int itemCount, bool manualBackup) => RDMOSaveBackupResult.AuthFailure;

        public RDMOBackupHistory[] GetBackupHistory(string dataSourceName) => Array.Empty<RDMOBackupHistory>();

        public bool Login(bool forcePromptLucid, bool isFirstLogin) => false;

        public void ProcessMessages(RDMOLoginEntity rdmoLoginInfo)
        {
        }

        public void ShowSaveResultError(SaveResult result, string details)
        {
            UIManager.ShowErrorMessage(details);
        }

        public void Logout(bool reset)
        {
        }

        public Connection[] Restore(string dataSourceName, int historyId) => Array.Empty<Connection>();

        public bool SendSchemaMessage(string xml, string body = null) => false;
    }
}
