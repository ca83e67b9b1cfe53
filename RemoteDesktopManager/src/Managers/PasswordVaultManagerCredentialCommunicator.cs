/*
 * Lazily creates and caches one named-pipe proxy to the vault's credential provider, using the
 * listener's PipeName so that the client reaches the server's pipe.
 */
using System;
using System.Net.Sockets;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PasswordVaultManagerCredentialCommunicator
    {
        private static IPasswordVaultManagerCredentialProvider _proxy ;
        public static IPasswordVaultManagerCredentialProvider Proxy
        {
            get
            {
                // The proxy is built on first access and reused afterwards. Because building it
                // makes no connection, it is created without error even when no vault is running.
                if (_proxy == null)
                    CreateProxy();

                return _proxy;
            }
        }
        static void CreateProxy()
        {
            // Creating the proxy makes no connection; failures surface only on the first call.
            _proxy = Daldevel.Ipc.Client.NamedPipeIpcClient.CreateProxy<IPasswordVaultManagerCredentialProvider>(PasswordVaultManagerCredentialListener.PipeName);
        }

    }
}
