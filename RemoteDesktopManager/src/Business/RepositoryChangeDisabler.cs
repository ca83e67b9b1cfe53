/*
 * Sets RepositoryManager.DisableRepositoryChange for the lifetime of a using block. Dispose writes
 * false rather than the earlier value, so an inner scope re-enables changes while an outer one is
 * still open.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RepositoryChangeDisabler : IDisposable
    {
        public RepositoryChangeDisabler()
        {
            RepositoryManager.DisableRepositoryChange = true;
        }

        public void Dispose()
        {
            RepositoryManager.DisableRepositoryChange = false;
        }
    }
}
