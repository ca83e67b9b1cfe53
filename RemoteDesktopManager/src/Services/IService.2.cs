/*
 * The base contract the services extend; it gives each one a ServiceName.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IService
    {
        string ServiceName { get; }
    }
}
