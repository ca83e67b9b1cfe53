namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public enum DeleteHistoryScope
    {
        AdminOnly,
        All,
        AllVaults,
        ByConnectionIdAndHistoryId,
        ConnectionHistory,
        CurrentDataSource,
        CurrentPrivateVaultHistory,
        CurrentRepositoryOnly,
        CurrentUser,
        DataSource,
        DataSourceAndFolder,
        Entry,
        Everywhere,
        ExcludeDefaultRepository,
        IncludingHomeAndSharedVault,
        IncludingPrivateVault,
        OwnerVaultOnly,
        SearchAllVaults,
        SearchUserVaults,
        SearchVaults,
        SharedHistory,
        SpecificEntry,
    }
}
