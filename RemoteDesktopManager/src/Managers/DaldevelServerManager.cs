/*
 * Supports server data sources with three helpers. One copies authentication onto the engine's
 * currently loaded data source when server and user match, and another checks the reported server
 * version against a minimum. The third is an in-memory OAuth token cache keyed by server and user
 * name. SyncDataSourcesRefreshToken writes a new refresh token into every configured server data
 * source for that server and user. The token cache is a static dictionary that lasts only as long
 * as the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using System.Timers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DaldevelServerManager
    {
        /// <summary>
        /// Both thresholds are the same version. Any server below it therefore gets the warning and
        /// also fails the check.
        /// </summary>
        private static readonly Version minimalSupportedServerFailVersion = new Version(2022, 3, 0, 0);
        private static readonly Version minimalSupportedServerWarningVersion = new Version(2022, 3, 0, 0);
        private static Dictionary<(string server, string username), OAuthTokens> tokensCache { get; set; } = new();

        public static void CheckForCachedAuthentication(RDMSConnectionDataSource dataSource)
        {
            // Does nothing unless a data source is given and the engine's current data source is
            // also an RDMSConnectionDataSource.
            if (!(dataSource is not null && EngineCurrencyManager.DataSourceEngine.DataSource is RDMSConnectionDataSource cachedDataSource))
            {
                return;
            }

            var username = dataSource.UserName;
            var server = dataSource.Server;
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(username))
                return;

            // Server and user names are compared after upper-casing and trimming. A null server or
            // user on the cached source counts as no match.
            if (!(cachedDataSource.Server?.ToUpperInvariant().Trim().Equals(server.ToUpperInvariant().Trim()) ?? false) || !(cachedDataSource.UserName?.ToUpperInvariant().Trim().Equals(username.ToUpperInvariant().Trim()) ?? false))
                return;

            cachedDataSource.AssignAuthentication(dataSource);
        }

        public static bool CheckServerVersion(RDMSConnectionDataSource dataSource)
        {
            // A missing or unparseable version passes the check, so only a readable version below
            // the minimum can fail it.
            if (dataSource == null || string.IsNullOrEmpty(dataSource.ServerVersion))
            {
                return true;
            }

            var serverVersion = dataSource.ServerVersion;

            if (!VersionUtils.IsValid(serverVersion))
            {
                return true;
            }

            var serverVersionObj = new Version(serverVersion);

            // Example: "2021.1.0.0" is below 2022.3, so it shows the warning and returns false,
            // while "2022.3.0.0" passes silently.
            if (!string.IsNullOrEmpty(serverVersion) && serverVersionObj < minimalSupportedServerWarningVersion)
            {
                UIManager.ShowWarningMessage(string.Format(MsgResources.DataSourceServerVersionCheckFailled, minimalSupportedServerWarningVersion));

                if (serverVersionObj < minimalSupportedServerFailVersion)
                {
                    return false;
                }
            }

            return true;
        }

        public static OAuthTokens GetTokensCache(string server, string username)
        {
            // Keys match exactly as given, with no trimming or case folding. A miss returns a new
            // empty OAuthTokens that is not stored in the cache.
            if (!tokensCache.ContainsKey((server, username)))
            {
                return new OAuthTokens();
            }

            return tokensCache[(server, username)];
        }

        public static void RemoveTokensCache(string server, string username)
        {
            tokensCache.Remove((server, username));
        }

        public static void SetTokensCache(string server, string username, OAuthTokens tokens)
        {
            tokensCache[(server, username)] = tokens;
        }

        public static void SyncDataSourcesRefreshToken(string server, string username, string refreshToken)
        {
            // Both inputs are normalized the same way as the data source fields compared below,
            // and a null server or username throws here.
            server = server.ToUpperInvariant().Trim();
            username = username.ToUpperInvariant().Trim();

            // Each user name is resolved through GetResolvedUserName before the comparison. Data
            // sources whose server or resolved user is null are skipped.
            foreach (var ds in DataSourceManager.DataSources.Where(ds => ds is RDMSConnectionDataSource).Cast<RDMSConnectionDataSource>().Where(ds => ds.Server?.ToUpperInvariant().Trim().Equals(server) ?? false).Where(ds => ds.GetResolvedUserName(true, false)?.ToUpperInvariant().Trim().Equals(username) ?? false))
            {
                ds.OAuthRefreshToken = refreshToken;
            }
        }
    }
}
