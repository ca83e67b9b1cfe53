using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public sealed partial class ConnectionEngine
    {
        /// <summary>
        /// The engine's view of the data source's security providers: a user vault engine encrypts
        /// with the user's provider, every other engine with the data source's.
        /// </summary>
        public class SecurityProviderEngine : BaseSubEngine
        {
            public SecurityProviderEngine(ConnectionEngine engine) : base(engine)
            {
            }

            public ISecurityProvider Current => Engine.UserVaultMode ? Context.SecurityProvider.User : Context.SecurityProvider.DataSource;

            public string Decrypt(IConnectionDataSource dataSource, Guid connectionID, string value) => Current.Decrypt(dataSource, connectionID, value);

            public bool IsDecrypted(string value) => Current.IsDecrypted(value);

            /// <summary>
            /// Loads and initializes the engine's provider from the settings, before it is first read.
            /// </summary>
            public void Initialize() => InitializeCurrent();

            /// <summary>
            /// Loads and initializes the current provider now, so parallel readers find it ready.
            /// </summary>
            public void InitializeCurrent() => _ = Current;

            /// <summary>
            /// Drops the data source's provider, so the next read loads it again from the settings.
            /// </summary>
            public void Reset() => Context.SecurityProvider.Reset();
        }
    }
}
