using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Dropbox.Api;
using Newtonsoft.Json.Linq;
using PasswordManagerAccess.DropboxPasswords;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Dropbox for the data source (a client per access token, token renewal with the application's
    /// key from IDropBoxService) and Dropbox Passwords for the credential resolver (the vault opened
    /// by Init, its accounts and the entry picker).
    /// </summary>
    public static partial class DropBoxManager
    {
        private const string TokenUrl = "https://api.dropboxapi.com/oauth2/token";

        private static Vault vault;
        private static string vaultUsername;

        public static bool IsInitialized => vault != null;

        /// <summary>
        /// The access token handed back by Dropbox's sign-in; the waiting dialog closes once it is set.
        /// </summary>
        public static string DropboxAccessToken { get; set; }

        /// <summary>
        /// Signs in to Dropbox: the UI service's waiting dialog runs the sign-in and closes once the token is handed
        /// back (through DropboxAccessToken). Null when the dialog is cancelled or no token came back.
        /// </summary>
        public static string GetAccessToken()
        {
            DropboxAccessToken = null;
            var result = Kernel.UIService.ShowWaitingForDropBox(new PKCEOAuthFlow(), true);
            if (result == null || result.Result != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }

            return string.IsNullOrEmpty(DropboxAccessToken) ? null : DropboxAccessToken;
        }

        /// <summary>Null for no token.</summary>
        public static DropboxClient GetDropBoxClient(string accessToken)
        {
            return string.IsNullOrEmpty(accessToken) ? null : new DropboxClient(accessToken);
        }

        /// <summary>
        /// A new access token for the refresh token (which stays the same); the access token is null
        /// when Dropbox refuses or can't be reached.
        /// </summary>
        public static (string accessToken, string refreshToken) GetTokenInfo(string refreshToken)
        {
            if (string.IsNullOrEmpty(refreshToken))
            {
                return (null, refreshToken);
            }

            try
            {
                var service = ServiceContainer.Resolve<IDropBoxService>();
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
                using var content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "refresh_token",
                    ["refresh_token"] = refreshToken,
                    ["client_id"] = service?.ApiKey,
                    ["client_secret"] = service?.AppSecret,
                });
                using var response = client.PostAsync(TokenUrl, content).Result;
                var body = response.Content.ReadAsStringAsync().Result;

                if (!response.IsSuccessStatusCode)
                {
                    LogManager.LogDebug($"Dropbox token renewal refused: {(int)response.StatusCode} {body}", DebugLevel.Warning);
                    return (null, refreshToken);
                }

                return ((string)JObject.Parse(body)["access_token"], refreshToken);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return (null, refreshToken);
            }
        }

        /// <summary>
        /// Opens the Dropbox Passwords vault of the entry's account, unless it is already open; on
        /// failure the manager stays uninitialized.
        /// </summary>
        public static void Init(CredentialsConnection credentials, CredentialResolveMode credentialResolveMode = CredentialResolveMode.FullCredentials)
        {
            var username = credentials?.DropBoxAccountName;
            if (vault != null && string.Equals(vaultUsername, username, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            vault = null;
            vaultUsername = null;
            try
            {
                vault = Vault.Open(username);
                vaultUsername = username;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
            }
        }

        /// <summary>Null before a successful Init.</summary>
        public static Account[] AccountList()
        {
            return vault?.Accounts;
        }

        public static bool TryGetItem(string id, out Account account)
        {
            account = vault?.Accounts.FirstOrDefault(a => string.Equals(a.Id, id, StringComparison.Ordinal));
            return account != null;
        }

        /// <summary>The account the user picks among the vault's, shown as credential entries; null when cancelled.</summary>
        public static Account SelectDropBoxEntry(CredentialsConnection credentials)
        {
            var accounts = AccountList();
            if (accounts == null || accounts.Length == 0)
            {
                return null;
            }

            var entries = accounts.Select(a =>
            {
                var entry = new Connection { Name = a.Name, ConnectionType = ConnectionType.Credential };
                entry.Credentials.UserName = a.Username;
                return entry;
            }).ToArray();
            var selected = Kernel.UIService.ShowSelectEntry(entries);
            var index = Array.IndexOf(entries, selected);

            return index < 0 ? null : accounts[index];
        }
    }
}
