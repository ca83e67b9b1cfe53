/*
 * Resolves a connection's private key data and applies it to the connection.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPrivateKeyService : IService
	{
        void ApplyPrivateKey(Connection connection);

        DataPrivateKey ResolvePrivateKey(Connection connection);
	}
}
