/*
 * Multi-vault last-update criterion; its constructor sets the LastUpdateDate item type and the
 * base descriptor supplies all other behavior.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchLastUpdateDateDescriptor
    public class SearchMultiVaultLastUpdateDateDescriptor : MultiVaultSearchDescriptor
    {
        public SearchMultiVaultLastUpdateDateDescriptor()
        {
            this.SearchItemType = SearchItemType.LastUpdateDate;
        }
    }
    #endregion
}
