using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Modules.CredentialOperation.CredentialManager.SecureCredentialsHandling;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        private static readonly List<Action> actions = new();

        /// <summary>
        /// Performs a sync operation on all vaults in a data source.
        /// </summary>
        /// <param name="engine">The connection engine whose data source vaults to sync.</param>
	    public static void DoSyncAllVaults(ConnectionEngine engine, VaultSyncMode mode)
	    {
		    if (engine.IsOffline)
			    return;

		    // The offline check runs before dispatch, so an offline engine never queues work; the
		    // sync itself runs through ThreadManager.Invoke.
		    ThreadManager.Invoke(() => { SyncAllVaults(engine, mode); });
	    }
		
		/// <summary>
        /// Performs a sync operation on all vaults in a data source.
        /// </summary>
        /// <param name="engine">The connection engine whose data source vaults to sync. If NULL, the data source in the current engine context is used.</param>
        public static void SyncAllVaults(ConnectionEngine engine, VaultSyncMode mode = VaultSyncMode.Default)
        {
            // A null engine falls back to the current data source engine; callers may pass null
            // only when that context is set.
            engine ??= EngineCurrencyManager.DataSourceEngine;
            var dataSource = engine.DataSource;
            
            if (!dataSource.IsReady)
                return;

            if (!dataSource.IsSyncVaultsSupported)
                return;

            // The resolved mode decides whether to skip, while the mode argument is only passed on
            // to the background sync.
            var syncMode = dataSource.ResolvedVaultSyncMode;

            if (syncMode == VaultSyncMode.Manual)
                return;
            
            // Policy value 1 proceeds regardless of the data source setting, 2 always skips, and
            // any other value defers to the data source setting.
            switch (PolicyManager.Policy.AllowSyncAllVaultsBackground)
            {
                case 1: break; // Do nothing. AllowSyncAllVaults is a no-op when AllowSyncAllVaultsBackground is ON.
                case 2: return; // Nothing more to do, sync all vaults background is off.
                default: // Use, engine.Context.DataSourceSettings.AllowSyncAllVaults to determine if we should proceed. 
                {
                    if (!engine.Context.DataSourceSettings.AllowSyncAllVaults)
                        return;
                    break;
                }
            }

            var repos = engine.Context.Repositories;
            
            // With no repositories there is nothing to sync, so the background sync is never
            // started.
            if (repos.IsNullOrEmpty())
                return;
            
            OfflineManager.BackgroundSyncVaults(engine, repos, mode);
        }
    }
}
