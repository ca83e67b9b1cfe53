namespace Daldevel.RemoteDesktopManager.Services
{
    public partial interface IActionService
    {
        /// <summary>
        /// Lets the user pick one of the data source's vaults, starting at the given one (the Switch vault entry's
        /// browse button); ActionService answers the picked vault.
        /// </summary>
        Business.Entities.RepositoryEntity SelectRepository(Business.Entities.RepositoryEntity entity);
    }
}
