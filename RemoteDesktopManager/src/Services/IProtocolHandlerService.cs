/*
 * Declares one method that builds an open URI string from a Connection.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IProtocolHandlerService : IService
    {
        string GenerateOpenUri(Connection connection);
    }
}
