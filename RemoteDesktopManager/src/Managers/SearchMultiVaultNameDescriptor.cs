/*
 * Multi-vault name criterion identified only by its Name item type; its behavior comes from the
 * base descriptor.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchNameDescriptor
    public class SearchMultiVaultNameDescriptor : MultiVaultSearchDescriptor
    {
        public SearchMultiVaultNameDescriptor()
        {
            this.SearchItemType = SearchItemType.Name;
        }
    }
    #endregion
}
