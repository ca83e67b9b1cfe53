using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A configured V3 shared passphrase: the passphrase typed, kept to open the master key at once.</summary>
    public class SharedPasswordSecurityProviderConfigurationResultV3 : SecurityProviderConfigurationResult
    {
        public SharedPasswordSecurityProviderConfigurationResultV3(IConnectionDataSource dataSource, string passphrase, string configuration, bool isLocalMachine = false)
            : base(dataSource, true, configuration)
        {
            this.Passphrase = passphrase;
            this.IsLocalMachine = isLocalMachine;
        }

        public bool IsLocalMachine { get; }

        public string Passphrase { get; }
    }
}
