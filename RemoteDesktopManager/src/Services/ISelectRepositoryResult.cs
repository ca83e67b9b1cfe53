/*
 * Carries the RepositoryEntity a picker returned, or that the user canceled it.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISelectRepositoryResult
    {
        bool Canceled { get; }

        RepositoryEntity Repository { get; }
    }
}
