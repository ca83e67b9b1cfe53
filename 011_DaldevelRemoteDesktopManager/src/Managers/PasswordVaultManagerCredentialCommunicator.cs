using System;
using System.Net.Sockets;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PasswordVaultManagerCredentialCommunicator
    {
        private static IPasswordVaultManagerCredentialProvider _proxy ;
        /// <summary>
        /// The proxy is created once on first use and reused; it is not rebuilt if the server
        /// restarts.
        /// </summary>
        public static IPasswordVaultManagerCredentialProvider Proxy
        {
            get
            {
                if (_proxy == null)
                    CreateProxy();

                return _proxy;
            }
        }
        static void CreateProxy()
        {
            string connectionUrl = string.Format("ipc://{0}/{1}", PasswordVaultManagerCredentialListener.ChannelServerName, PasswordVaultManagerCredentialListener.ChannelServerPath);
            // Activator.GetObject makes no connection here; failures surface only on the first
            // remote call.
            _proxy = (IPasswordVaultManagerCredentialProvider)Activator.GetObject(typeof(IPasswordVaultManagerCredentialProvider), connectionUrl);
        }

    }
}
