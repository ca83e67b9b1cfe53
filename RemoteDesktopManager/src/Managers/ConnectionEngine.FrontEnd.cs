using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public sealed partial class ConnectionEngine
    {
        private static readonly EmptyConnectionDataSource dummyDataSource = new EmptyConnectionDataSource();
        private static readonly Lazy<ConnectionEngine> dummy = new Lazy<ConnectionEngine>(() => new ConnectionEngine(dummyDataSource, RepositoryManager.DefaultRepositoryIDString, null));

        /// <summary>
        /// Engine over an empty data source, held by views and windows that have no engine yet or
        /// had theirs cleared, so that Engine stays usable.
        /// </summary>
        public static ConnectionEngine Dummy => dummy.Value;

        /// <summary>
        /// The user's private vault engine, as the front end names UserVaultEngine.
        /// </summary>
        public ConnectionEngine UserEngine => UserVaultEngine;

        /// <summary>
        /// The shared vault engine beside UserEngine: this engine, or for a private vault the engine of
        /// its data source's current vault.
        /// </summary>
        public ConnectionEngine SharedEngine => VaultMode == VaultMode.Private ? EngineCurrencyManager.Engine(DataSource) : this;

        /// <summary>
        /// Whether the engine's data source is ready (connected and loaded).
        /// </summary>
        public bool IsReady => DataSource?.IsReady ?? false;
    }
}
