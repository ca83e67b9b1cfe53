using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial interface IActionService
    {
        /// <summary>
        /// Renames a folder path in the entries of the tree; the entry with ignoreID is left out.
        /// </summary>
        void RenameGroup(Client.ITreeList treeList, string oldValue, string newValue, Guid ignoreID);
    }
}
