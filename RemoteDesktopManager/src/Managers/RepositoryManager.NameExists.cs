using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    internal static class RepositoryManagerNameExists
    {
        extension(RepositoryManager)
        {
            /// <summary>
            /// Whether another vault of the given manager (the current data source's when none is given) has that name.
            /// As the data source's context rules it: an empty name counts as taken, the vault being edited is excluded
            /// by its ID, and names compare case-insensitively.
            /// </summary>
            public static bool RepositoryNameExists(string name, string repositoryId, ISecurityManager manager)
            {
                if (manager == null)
                {
                    return ConnectionManager.DataSource.Context.RepositoryNameExists(name, repositoryId);
                }

                if (string.IsNullOrEmpty(name))
                {
                    return true;
                }

                return (manager.GetAllRepositories() ?? Array.Empty<Business.Entities.RepositoryEntity>())
                    .Any(r => !string.Equals(r.IDString, repositoryId, StringComparison.OrdinalIgnoreCase) && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
