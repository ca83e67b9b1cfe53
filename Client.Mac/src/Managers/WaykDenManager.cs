using System;
using System.Collections.Concurrent;
using Daldevel.RemoteDesktopManager.Business.WaykDen;
using Daldevel.WaykDen.Credentials;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The Wayk Den sign-ins of the Wayk Den entries: one credential per entry, its refresh token kept in the entry's
    /// TokenStore. The web sign-in window that would give a first refresh token (a WebAuthenticationProvider over the
    /// Den's identity provider) is in no part: a credential signs in with the refresh token its entry stored.
    /// </summary>
    public static class WaykDenManager
    {
        private static readonly ConcurrentDictionary<Guid, Credential> Credentials = new ConcurrentDictionary<Guid, Credential>();

        public static Credential GetCredential(Guid connectionId)
        {
            return Credentials.GetOrAdd(connectionId, id => new Credential(null, new TokenStore(id)));
        }
    }
}
