/*
 * Carries only the kind of search item to match.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class MultiVaultSearchDescriptor
    {
        public SearchItemType SearchItemType { get; set; }
    }
}
