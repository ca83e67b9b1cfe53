/*
 * Declares, as an IService, the contract for working offline against a connection data source.
 * Read-only properties report the current offline state and mode, and expose the password as a
 * SecureString. Most methods take a BaseConnectionDataSource and name, size, diagnose, clear or
 * open an engine over that source's offline file or cache. The rest switch between offline and
 * online, merge pending changes, and record connection, VPN, credential and macro/script/tool
 * events. The interface itself fixes no order of calls.
 */
using System;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IOfflineService : IService
    {
        bool AllowExport { get; }
        bool HasOfflineChanges { get; }
        bool IsOffline { get; }
        bool IsOnlineOrWritableOffline { get; }

        OfflineMode OfflineMode { get; }

        SecureString Password { get; }

        /// <summary>
        /// Calling this with no argument asks about OfflineMode.ReadOnly, because mode defaults to
        /// that value.
        /// </summary>
        bool AllowOffline(OfflineMode mode = OfflineMode.ReadOnly);
        void ChangeOfflineSecurity(OfflineSecurity offlineSecurity, string offlinePassword, bool promptForPassword);
        void ClearAllOfflineFiles();
        /// <summary>
        /// The report callback is optional and is null when omitted, so callers that want no
        /// progress text can leave it out.
        /// </summary>
        bool ClearCache(BaseConnectionDataSource dataSource, Action<string> report = null);
        /// <summary>
        /// The data source may be omitted, in which case null is passed.
        /// </summary>
        void ClearOfflineFile(BaseConnectionDataSource connectionDataSource = null);
        string ConnectionString(BaseConnectionDataSource dataSource);
        bool DiagnoseOfflineCache(BaseConnectionDataSource dataSource);
        BaseOfflineEngine GetOfflineEngine(BaseConnectionDataSource dataSource);
        RepositoryEntity[] GetOfflineRepositories();
        void GoOffline(BaseConnectionDataSource connectionDataSource);
        bool GoOfflineFromException();
        void GoOnline();
        bool LoadSecurity(BaseConnectionDataSource dataSource);
        void LogConnectionClosed(LogConnectionClosedInfo logConnectionClosedInfo);
        void LogConnectionInformation(Connection connection, string dataSourceID, string message);
        void LogConnectionOpened(LogConnectionOpenedInfo logConnectionOpenedInfo);
        void LogCredentialsSentToPlugin(LogCredentialsSentToPluginInfo logCredentialsSentToPluginInfo);
        void LogMacroScriptToolExecution(LogMacroScriptToolExecutionInfo logMacroScriptToolExecutionInfo);
        void LogVPNClosed(LogVPNClosedInfo logVpnClosedInfo);
        void LogVPNOpened(LogVPNOpenedInfo logVpnOpenedInfo);
        void MergeOfflineChanges();
        string OfflineFileName(BaseConnectionDataSource dataSource);
        long OfflineFileSize(BaseConnectionDataSource dataSource);
        bool OfflineModeAvailable(BaseConnectionDataSource connectionDataSource);
        void SaveOfflineRepositories(RepositoryEntity[] entities);
        void SetUserOverrides(string content);
    }
}
