using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Disables offline logging for the lifetime of a using scope by setting a static flag in the
    /// constructor and clearing it in Dispose.
    /// </summary>
    public class LogToOfflineDisabler : IDisposable
    {
        public LogToOfflineDisabler()
        {
            // The flag is static, so the change applies to all code running while the scope is
            // open.
            OfflineManager.LogToOfflineDisabled = true;
        }

        public void Dispose()
        {
            OfflineManager.LogToOfflineDisabled = false;
        }
    }
}
