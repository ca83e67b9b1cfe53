/*
 * Declares one check telling whether a Connection supports remote commands.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRemoteCommandService : IService
    {
        bool SupportsRemoteCommands(Connection connection);
    }
}
