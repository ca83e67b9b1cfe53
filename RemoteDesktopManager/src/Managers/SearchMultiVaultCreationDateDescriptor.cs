/*
 * Multi-vault search criterion for creation date; it only sets its SearchItemType, leaving all
 * behavior to the multi-vault base descriptor.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchCreationDateDescriptor
    public class SearchMultiVaultCreationDateDescriptor : MultiVaultSearchDescriptor
    {
        public SearchMultiVaultCreationDateDescriptor()
        {
            this.SearchItemType = SearchItemType.CreationDate;
        }
    }
    #endregion
}
