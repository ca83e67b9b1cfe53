/*
 * Two log kinds: DataSource at 0 and Administration at 1.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum AdministrationLogType
    {
        DataSource,
        Administration
    }
}
