using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The user's favourite vaults (their IDs), saved to a local file and, where the data source
    /// supports it, as a roaming setting. CacheID changes on each save.
    /// </summary>
    [Serializable]
    public class FavoriteRepositoriesList
    {
        public string CacheID { get; set; }

        public List<string> FavoriteRepositories { get; set; } = new List<string>();

        public void Add(string id)
        {
            if (!FavoriteRepositories.Contains(id))
                FavoriteRepositories.Add(id);
        }

        public void Remove(string id) => FavoriteRepositories.Remove(id);
    }
}
