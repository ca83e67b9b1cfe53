/*
 * Builds the callbacks behind the root overview's empty state, where each button runs an action
 * state from ActionStateManager and each visibility check asks that same action state. Every click
 * and check calls engineProvider again, so each one acts on whatever engine it returns at that
 * moment, not on one captured when Create ran. Reconnect and unlock both run the refresh action
 * and get no visibility check here. The user-vault pair is set only when
 * supportsNavigateToUserVault is true and is left null otherwise.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Helpers
{
    internal static class RootOverviewEmptyStateFactory
    {
        public static RootOverviewEmptyState Create(
            Func<ConnectionEngine> engineProvider,
            bool supportsNavigateToUserVault)
        {
            return new RootOverviewEmptyState
            {
                OnAddEntry = () => Execute(engineProvider, ActionStateManager.AddEntryState),
                IsAddEntryVisible = () => IsAvailable(engineProvider, ActionStateManager.AddEntryState),
                OnImportEntries = () => Execute(engineProvider, ActionStateManager.ImportConnectionState),
                IsImportEntriesVisible = () => IsAvailable(engineProvider, ActionStateManager.ImportConnectionState),
                OnScanNetwork = () => Execute(engineProvider, ActionStateManager.ImportNetworkScanState),
                IsNetworkScanVisible = () => IsAvailable(engineProvider, ActionStateManager.ImportNetworkScanState),
                OnAddVPN = () => Execute(engineProvider, ActionStateManager.AddVPNState),
                IsAddVPNVisible = () => IsAvailable(engineProvider, ActionStateManager.AddVPNState),
                OnAddMacro = () => Execute(engineProvider, ActionStateManager.AddSessionScriptToolState),
                IsAddMacroVisible = () => IsAvailable(engineProvider, ActionStateManager.AddSessionScriptToolState),
                OnAddContact = () => Execute(engineProvider, ActionStateManager.AddContactState),
                IsAddContactVisible = () => IsAvailable(engineProvider, ActionStateManager.AddContactState),
                OnChatWithSupport = () => Execute(engineProvider, ActionStateManager.EmailSupportState),
                IsChatWithSupportVisible = () => IsAvailable(engineProvider, ActionStateManager.EmailSupportState),
                OnManageLicenses = () => Execute(engineProvider, ActionStateManager.LicensesState),
                IsManageLicensesVisible = () => IsAvailable(engineProvider, ActionStateManager.LicensesState),
                OnReconnect = () => Execute(engineProvider, ActionStateManager.RefreshState),
                OnUnlock = () => Execute(engineProvider, ActionStateManager.RefreshState),
                OnNavigateToUserVault = supportsNavigateToUserVault ? NavigateToUserVault : null,
                IsNavigateToUserVaultVisible = supportsNavigateToUserVault ? IsNavigateToUserVaultVisible : null
            };
        }

        /// <summary>
        /// Runs the action's command with the current engine and the main form. If the action state
        /// or its command is null this does nothing, and because the null-conditional call
        /// short-circuits, engineProvider is not even called.
        /// </summary>
        private static void Execute(Func<ConnectionEngine> engineProvider, ActionState actionState)
        {
            actionState?.Command?.Invoke(engineProvider(), UIManager.FrmMain);
        }

        /// <summary>
        /// A button counts as available only when its action is both visible and enabled. A null
        /// action state returns false without calling engineProvider.
        /// </summary>
        private static bool IsAvailable(Func<ConnectionEngine> engineProvider, ActionState actionState)
        {
            if (actionState == null)
            {
                return false;
            }

            // A fresh ConnectionControlStates is built on every poll. Because of &&, Enabled is
            // asked only when Visible is true.
            var controlStates = new ConnectionControlStates(engineProvider(), UIManager.FrmMain);
            return actionState.Visible(UIManager.FrmMain, controlStates) &&
                   actionState.Enabled(UIManager.FrmMain, controlStates);
        }

        /// <summary>
        /// Reads user vault support from the current data source context each time it is polled, so
        /// it follows a change of data source.
        /// </summary>
        private static bool IsNavigateToUserVaultVisible()
        {
            return IServiceExtensions.Instance.DataSource.Context.IsUserVaultSupported;
        }

        /// <summary>
        /// Navigation here is only a switch of the main view mode and uses no engine.
        /// </summary>
        private static void NavigateToUserVault()
        {
            UIManager.ViewMode = ViewMode.VaultInformation;
        }
    }
}
