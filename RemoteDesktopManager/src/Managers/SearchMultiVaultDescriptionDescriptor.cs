/*
 * Multi-vault description criterion; only the item type is set here, and matching rests entirely
 * on the multi-vault base descriptor.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchDescriptionDescriptor
    public class SearchMultiVaultDescriptionDescriptor : MultiVaultSearchDescriptor
    {

        public SearchMultiVaultDescriptionDescriptor()
        {
            this.SearchItemType = SearchItemType.Description;
        }
    }
    #endregion
}
