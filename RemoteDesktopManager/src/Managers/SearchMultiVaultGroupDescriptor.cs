/*
 * Multi-vault group criterion that only tags itself with the Group item type; the base descriptor
 * does everything else.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchGroupDescriptor
    public class SearchMultiVaultGroupDescriptor : MultiVaultSearchDescriptor
    {

        public SearchMultiVaultGroupDescriptor()
        {
            this.SearchItemType = SearchItemType.Group;
        }
    }
    #endregion
}
