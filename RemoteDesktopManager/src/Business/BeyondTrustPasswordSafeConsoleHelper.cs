using System.Collections.Concurrent;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The vault sessions of the BeyondTrust Password Safe views and connectors: one signed-in
    /// BeyondTrustPasswordSafeConsoleReader for each API credential, from Login until LogOut, through
    /// which the other calls go.
    /// </summary>
    public static class BeyondTrustPasswordSafeConsoleHelper
    {
        private static readonly ConcurrentDictionary<BeyondTrustPasswordSafeConsoleAPICredential, BeyondTrustPasswordSafeConsoleReader> readers = new ConcurrentDictionary<BeyondTrustPasswordSafeConsoleAPICredential, BeyondTrustPasswordSafeConsoleReader>();

        /// <summary>
        /// Signs in with the credential, unless its session is already signed in.
        /// </summary>
        public static void Login(BeyondTrustPasswordSafeConsoleAPICredential credential)
        {
            var reader = GetReader(credential);
            if (!reader.IsLoggedIn)
            {
                reader.Login();
            }
        }

        /// <summary>
        /// Signs the credential's session out and forgets it.
        /// </summary>
        public static void LogOut(BeyondTrustPasswordSafeConsoleAPICredential credential)
        {
            if (credential != null && readers.TryRemove(credential, out var reader))
            {
                reader.Dispose();
            }
        }

        public static BeyondTrustPasswordSafeConsoleAccount[] GetManagedAccounts(BeyondTrustPasswordSafeConsoleAPICredential credential) => GetReader(credential).GetManagedAccounts();

        public static BeyondTrustPasswordSafeConsoleRequest GetLatestRequest(BeyondTrustPasswordSafeConsoleAPICredential credential, string systemId, string accountId) => GetReader(credential).GetLatestRequest(systemId, accountId);

        public static string CreateRequest(BeyondTrustPasswordSafeConsoleAPICredential credential, string systemId, string accountId, string durationMinutes, string reason, string ticketType) => GetReader(credential).CreateRequest(systemId, accountId, durationMinutes, reason, ticketType);

        public static void RefreshRequests(BeyondTrustPasswordSafeConsoleAPICredential credential) => GetReader(credential).RefreshRequests();

        public static BeyondTrustPasswordSafeConsoleRequest GetRequest(BeyondTrustPasswordSafeConsoleAPICredential credential, string requestId) => GetReader(credential).GetRequest(requestId);

        public static BeyondTrustPasswordSafeConsoleCredential GetCredential(BeyondTrustPasswordSafeConsoleAPICredential credential, string requestId) => GetReader(credential).GetCredential(requestId);

        public static BeyondTrustPasswordSafeConsoleSession CreateSession(BeyondTrustPasswordSafeConsoleAPICredential credential, string requestId, string sessionType) => GetReader(credential).CreateSession(requestId, sessionType);

        public static void ReleaseRequest(BeyondTrustPasswordSafeConsoleAPICredential credential, string requestId, string reason) => GetReader(credential).ReleaseRequest(requestId, reason);

        /// <summary>
        /// A signed-in reader for the session entry of that ID (its vault settings' host and credentials), handed over to
        /// the caller, who disposes it (signing out). The connectors sign out when the session is opened, so no session is
        /// kept here: a new one is signed in. Null when the entry is not found or the sign-in fails.
        /// </summary>
        public static BeyondTrustPasswordSafeConsoleReader GetAndRemoveReader(string connectionID)
        {
            var settings = EngineCurrencyManager.DataSourceEngine?.FindConnection(connectionID)?.BeyondTrustPasswordSafeConsole;
            if (settings == null)
            {
                return null;
            }

            var reader = new BeyondTrustPasswordSafeConsoleReader(new BeyondTrustPasswordSafeConsoleAPICredential
            {
                Host = settings.Host,
                Username = settings.UserName,
                Domain = settings.Domain,
                Password = settings.Password,
                ApplicationAPIKey = settings.ApplicationAPIKey
            });
            reader.Login();
            return reader.IsLoggedIn ? reader : null;
        }

        private static BeyondTrustPasswordSafeConsoleReader GetReader(BeyondTrustPasswordSafeConsoleAPICredential credential)
        {
            return readers.GetOrAdd(credential, c => new BeyondTrustPasswordSafeConsoleReader(c));
        }
    }
}
