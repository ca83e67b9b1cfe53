using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The user's own folders of entries (as the favorites), which a tree shows instead of the data
    /// source's folders.
    /// </summary>
    public abstract class CustomFolderManager
    {
        public abstract ICustomConnectionFolder[] Folders { get; }

        public abstract void AddInRoot(Connection connection);

        /// <summary>
        /// The folder that holds the entry, or null.
        /// </summary>
        public ICustomConnectionFolder Find(Connection connection)
        {
            var id = connection?.ID.ToString();
            return id == null ? null : Folders.FirstOrDefault(f => f.IDs != null && f.IDs.Contains(id, StringComparer.OrdinalIgnoreCase));
        }
    }
}
