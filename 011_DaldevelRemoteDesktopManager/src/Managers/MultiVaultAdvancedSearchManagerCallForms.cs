using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// MultiVaultAdvancedSearchManager's engine-first call form, as the front end writes it (apart
    /// from EngineCallForms, whose AdvancedSearchManager.GetDescriptor has the same parameters).
    /// </summary>
    public static class MultiVaultAdvancedSearchManagerCallForms
    {
        extension(MultiVaultAdvancedSearchManager)
        {
            /// <summary>
            /// The descriptors are the same for every vault.
            /// </summary>
            public static MultiVaultSearchDescriptor GetDescriptor(ConnectionEngine engine, SearchItemType searchItemType) => MultiVaultAdvancedSearchManager.GetDescriptor(searchItemType);
        }
    }
}
