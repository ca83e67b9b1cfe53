using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The private key service Kernel hands out: an entry's private key, resolved and applied by PrivateKeyManager.
    /// </summary>
    public class PrivateKeyService : IPrivateKeyService
    {
        public string ServiceName => "PrivateKeyService";

        public void ApplyPrivateKey(Connection connection) => PrivateKeyManager.ApplyPrivateKey(connection);

        public DataPrivateKey ResolvePrivateKey(Connection connection) => PrivateKeyManager.ResolvePrivateKey(connection);
    }
}
