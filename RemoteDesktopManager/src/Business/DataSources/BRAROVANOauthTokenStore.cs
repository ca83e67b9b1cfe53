/*
 * Implements an OAuth token store for one server and key pair, holding no tokens itself. Every
 * token property reads them through GetTokens from a cache in DaldevelServerManager. Initialize
 * should run first, because ClearTokens and SetTokens do nothing while Server is null or empty.
 * Each write updates the cache, then syncs the refresh token to data sources; clearing syncs an
 * empty string.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Server.ApiWrapper;
using Daldevel.Server.ApiWrapper.Models;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class BRAROVANOauthTokenStore : IOAuthTokenStore
    {
        public string AccessToken => GetTokens()?.AccessToken;
        /// <summary>
        /// Each property calls GetTokens again, so it reflects the cache at the moment of the read,
        /// and a whitespace-only token counts as absent.
        /// </summary>
        public bool HasAccessToken => !string.IsNullOrWhiteSpace(GetTokens()?.AccessToken);
        public bool HasIdentityToken => !string.IsNullOrWhiteSpace(GetTokens()?.IdentityToken);
        public bool HasRefreshToken => !string.IsNullOrWhiteSpace(GetTokens()?.RefreshToken);
        public string IdentityToken => GetTokens()?.IdentityToken;

        public string Key { get; private set; }
        public string RefreshToken => GetTokens()?.RefreshToken;
        public string Server { get; private set; }

        public void ClearTokens()
        {
            if (string.IsNullOrEmpty(Server))
                return;

            LogManager.LogDebug($"[BRAROVAN] Clear and sync refresh token for url: { Server } key: { Key}");
            DaldevelServerManager.RemoveTokensCache(Server, Key);
            DaldevelServerManager.SyncDataSourcesRefreshToken(Server, Key, string.Empty);
        }

        public OAuthTokens GetTokens()
        {
            return DaldevelServerManager.GetTokensCache(Server, Key);
        }

        public void Initialize(string server, string key)
        {
            Server = server;
            Key = key;
        }

        public void SetTokens(OAuthTokens tokens)
        {
            if (string.IsNullOrEmpty(Server))
                return;

            // Null tokens pass both the access-token and refresh-token checks here.
            LogManager.LogDebug($"[BRAROVAN] Save and sync refresh token for url: { Server } key: { Key}, HasAccessToken: { !string.IsNullOrWhiteSpace(tokens?.AccessToken) }, HasRefreshTokens: { !string.IsNullOrWhiteSpace(tokens?.RefreshToken) }");
            DaldevelServerManager.SetTokensCache(Server, Key, tokens);
            // When tokens is null, a null refresh token is synced, not the empty string that
            // ClearTokens passes.
            DaldevelServerManager.SyncDataSourcesRefreshToken(Server, Key, tokens?.RefreshToken);
        }
    }
}
