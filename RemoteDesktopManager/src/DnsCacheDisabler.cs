/*
 * Turns off .NET DNS caching for a scope when the matching option is set, meant to wrap
 * authentication in a using block.
 */
using System;
using System.Net;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public class DnsCacheDisabler: IDisposable
    {
        public DnsCacheDisabler()
        {
            if (OptionManager.Options.DisableDnsCachingForAuthentication)
            {
                // The setting is process-wide, so it affects every request made while the scope is
                // open.
                ServicePointManager.DnsRefreshTimeout = 0;
            }
        }

        public void Dispose()
        {
            // The option is read again here, so the timeout is reset only if the option is still
            // set at dispose time.
            if (OptionManager.Options.DisableDnsCachingForAuthentication)
            {
                // Sets a fixed 120000 ms value; whatever timeout was in place before construction
                // is not kept.
                ServicePointManager.DnsRefreshTimeout = 120000; // default 2 minutes
            }
        }
    }
}
