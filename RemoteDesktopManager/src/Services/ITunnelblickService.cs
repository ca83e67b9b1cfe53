/*
 * Declares a service that connects or disconnects a named Tunnelblick configuration, each
 * reporting success as a bool.
 */
using Daldevel.RemoteDesktopManager.Business.Connections;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITunnelblickService : IService
    {
        /// <summary>
        /// Each credential value is paired with a flag saying whether it should be autofilled.
        /// </summary>
        bool Connect(string configuration, bool autofillCredentials, string username, string password, bool autofillPassphrase, string passphrase);
        bool Disconnect(string configuration);
    }
}
