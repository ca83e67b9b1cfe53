/*
 * Keeps a process-wide, in-memory cache of Azure credentials behind one static lock.
 * CacheCredential stores each cacheable credential once in a shared list and can also bind it to a
 * connection. TryGetCredential checks that binding first and otherwise searches the list.
 * FlushCredential drops only one connection's bindings, so those credentials can still be found by
 * name later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Az;
using Daldevel.RemoteDesktopManager.Business.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class AzureCredentialCache
    {
        /// <summary>
        /// One lock guards both collections, so a binding and its list entry are always read and
        /// changed together.
        /// </summary>
        private static readonly object CacheLock = new object();
        /// <summary>
        /// Keyed by (scope, connection ID); caching again for the same pair replaces the earlier
        /// credential.
        /// </summary>
        private static readonly Dictionary<(string, string), AzureCredential> ConnectionCredentials = new Dictionary<(string, string), AzureCredential>();
        private static readonly List<AzureCredential> Credentials = new List<AzureCredential>();

        public static void CacheCredential(AzureCredential credential, string connectionID = null, TokenAuthenticatorOptions options = null)
        {
            if (!credential.Cacheable)
                return;

            lock (CacheLock)
            {
                CacheAdd(credential);

                if (!string.IsNullOrEmpty(connectionID))
                    ConnectionCredentials[(credential.Scope, connectionID)] = credential;
            }
        }

        public static void FlushCredential(string connectionID)
        {
            if (string.IsNullOrEmpty(connectionID))
                return;

            lock (CacheLock)
            {
                // ToList takes a snapshot of the matching pairs first, because removing from a
                // Dictionary while enumerating it throws.
                foreach (var pair in ConnectionCredentials.Where(x => x.Key.Item2 == connectionID).ToList())
                    ConnectionCredentials.Remove(pair.Key);
            }
        }

        public static bool TryGetCredential(string scope, out AzureCredential credential, string connectionID = null, string loginHint = null, TokenAuthenticatorOptions options = null)
        {
            lock (CacheLock)
            {
                if (!string.IsNullOrEmpty(connectionID) && ConnectionCredentials.TryGetValue((scope, connectionID), out credential))
                    return true;

                return TryCacheGet(scope, loginHint, out credential, options);
            }
        }

        private static void CacheAdd(AzureCredential credential)
        {
            if (!Credentials.Contains(credential))
                Credentials.Add(credential);
        }

        private static bool TryCacheGet(string scope, string username, out AzureCredential credential, TokenAuthenticatorOptions options = null)
        {
            var query = Credentials.Where(x => x.Scope == scope);
            // The username compare ignores case under the current culture; a null login hint
            // matches no entry.
            query = query.Where(x => x.Record.Username.Equals(username, StringComparison.CurrentCultureIgnoreCase));

            if (!string.IsNullOrEmpty(options?.TenantId))
                query = query.Where(x => x.Record.TenantId == options.TenantId);

            // Only the host part of AuthorityHost is compared with the stored authority.
            if (options?.AuthorityHost != null)
                query = query.Where(x => x.Record.Authority == options.AuthorityHost.Host);

            // All filters apply together, and the first match in insertion order wins.
            credential = query.FirstOrDefault();

            return credential != null;
        }
    }
}
