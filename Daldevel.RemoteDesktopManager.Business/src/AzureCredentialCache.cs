using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// In-memory cache of authenticated <see cref="AzureCredential"/> instances.
/// Keyed by <see cref="AzureCredentialKey"/> (scope, authority, tenant,
/// login hint and authentication methods).
/// </summary>
internal sealed class AzureCredentialCache
{
    /// <summary>
    /// These fields are static, so one cache and one lock are shared process-wide by every caller.
    /// </summary>
    private static readonly System.Threading.Lock CacheLock = new();
    private static readonly Dictionary<AzureCredentialKey, AzureCredential> Credentials = new();

    /// <summary>
    /// The keys each entry's sign-ins asked for (by entry ID), so FlushCredential can drop that entry's credentials.
    /// </summary>
    private static readonly Dictionary<string, HashSet<AzureCredentialKey>> ConnectionKeys = new();

    /// <summary>
    /// Store a credential under the supplied key. Credentials that were not
    /// interactively authenticated are skipped.
    /// </summary>
    internal static void Cache(AzureCredential credential, AzureCredentialKey key, Action<string>? logDebug)
    {
        if (!credential.Cacheable)
        {
            logDebug?.Invoke($"Azure credential cache: not cacheable, skipping ({key})");
            return;
        }

        using (CacheLock.EnterScope())
        {
            // The indexer replaces any credential already stored under an equal key.
            Credentials[key] = credential;
        }

        // Logging happens after the lock is released, so the callback never runs while the lock is
        // held.
        logDebug?.Invoke($"Azure credential cache: stored ({key}) as {AzureCredentialKey.MaskAccount(credential.Account)}");
    }

    internal static void Clear()
    {
        using (CacheLock.EnterScope())
        {
            Credentials.Clear();
        }
    }

    /// <summary>
    /// Drops every credential the entry's sign-ins cached, so its next open signs in again.
    /// </summary>
    internal static void FlushCredential(string connectionID)
    {
        if (string.IsNullOrEmpty(connectionID))
        {
            return;
        }

        using (CacheLock.EnterScope())
        {
            if (ConnectionKeys.Remove(connectionID, out var keys))
            {
                foreach (var key in keys)
                {
                    Credentials.Remove(key);
                }
            }
        }
    }

    /// <summary>
    /// Records that the entry asked for a token under this key.
    /// </summary>
    internal static void Track(string connectionID, AzureCredentialKey key)
    {
        if (string.IsNullOrEmpty(connectionID))
        {
            return;
        }

        using (CacheLock.EnterScope())
        {
            if (!ConnectionKeys.TryGetValue(connectionID, out var keys))
            {
                ConnectionKeys[connectionID] = keys = new HashSet<AzureCredentialKey>();
            }

            keys.Add(key);
        }
    }

    internal static void Invalidate(AzureCredentialKey key, Action<string>? logDebug)
    {
        bool removed;
        // Removing a missing key is a no-op and logs nothing.
        using (CacheLock.EnterScope())
        {
            removed = Credentials.Remove(key);
        }

        if (removed)
        {
            logDebug?.Invoke($"Azure credential cache: invalidated ({key})");
        }
    }

    internal static bool TryGet(AzureCredentialKey key, out AzureCredential? credential, Action<string>? logDebug)
    {
        int count;
        using (CacheLock.EnterScope())
        {
            // The count is read under the same lock as the lookup, so the miss message reflects
            // the cache at that moment.
            count = Credentials.Count;
            Credentials.TryGetValue(key, out credential);
        }

        if (credential is null)
        {
            logDebug?.Invoke($"Azure credential cache: miss ({key}), {count} cached");
            return false;
        }

        logDebug?.Invoke($"Azure credential cache: hit ({key}) as {AzureCredentialKey.MaskAccount(credential.Account)}");
        return true;
    }
}
