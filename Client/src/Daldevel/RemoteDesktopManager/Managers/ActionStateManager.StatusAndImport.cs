/*
 * Defines the cached action states for the vault list tabs, renaming, connection status, reports,
 * the deleted-items view and import. Each property builds one ActionState on first read and stores
 * it through ??= in a backing field, so later reads return that same instance and its delegates.
 * Visible and Enabled predicates combine options, data source features, role rights and the
 * selection held in states. Command delegates pass the engine and source to UIManager,
 * ActionManager, ReportManager or ConnectionStatusUIManager.
 */
using Daldevel.RemoteDesktopManager.Properties;
using Client.Views.Controls;
using Client.Windows.Select;
using DaldevelToolkit.MessageDialog;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.BusinessRule;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.DependencyInjection;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Plugins;
using Daldevel.RemoteDesktopManager.Presentations;
using Daldevel.RemoteDesktopManager.Sessions;
using Daldevel.RemoteDesktopManager.Translations;
using Daldevel.RemoteDesktopManager.Windows;
using Daldevel.Utils;
using System;
using System.IO;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        /// <summary>
        /// Shown only when the options tab flag is on, the engine supports private connections and
        /// the shared-vault-only view is off; the command only switches the view mode.
        /// </summary>
        internal static ActionState PersonalConnectionState => personalConnectionState ??= new ActionState()
        {
            Visible = (source, states) => OptionManager.Options.UILayoutOption.ShowTabPersonalConnections && PrivateConnectionManager.IsSupported(states.Engine) && !ShowOnlySharedVault(states),
            Command = (session, source) =>
            {
                UIManager.ViewMode = ViewMode.PersonalSessionList;
            }
        };

        /// <summary>
        /// Visibility also requires that the app is not running as a launcher, unlike the personal
        /// tab.
        /// </summary>
        internal static ActionState PamVaultState => pamVaultState ??= new ActionState()
        {
            Visible = (source, states) => !LauncherManager.IsLauncher
                                          && OptionManager.Options.UILayoutOption.ShowTabPamVault
                                          && PamVaultManager.IsSupported(states.Engine)
                                          && !ShowOnlySharedVault(states),
            Command = (engine, source) =>
            {
                // The license check runs on each click, not in Visible, so the tab can show while
                // its command refuses to open.
                if (!LicenseManager.HasValidPAMLicense(engine, out string message))
                {
                    UIManager.ShowErrorMessage(message);
                    // Returning here leaves ViewMode unchanged, so the user stays on the current
                    // list after the error.
                    return;
                }

                UIManager.ViewMode = ViewMode.PamSessionList;
            }
        };

        /// <summary>
        /// Global vault visibility is decided by whether the data source supports editing global
        /// connections.
        /// </summary>
        internal static ActionState GlobalVaultState => globalVaultState ??= new ActionState()
        {
            Visible = (source, states) => !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabGlobalConnections && GlobalConnectionManager.IsEditSupported(states.Engine.DataSource) && !ShowOnlySharedVault(states),
            Command = (session, source) =>
            {
                // The feature event is recorded before the view switch, so it is logged even if
                // the switch changes nothing.
                AnalyticsManager.AddFeatureEvent(FeatureType.VaultGlobal, Daldevel.RemoteDesktopManager.Properties.AnalyticsResources.Feature_VaultGlobal_List);
                UIManager.ViewMode = ViewMode.GlobalSessionList;
            }
        };

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the first clause reads (IsSingle &amp;&amp;
        /// HasValidConnection) || IsGroupSelected: a selected group passes without a valid
        /// connection, while a single entry needs one. All remaining checks must hold too,
        /// including a tree source.
        /// </summary>
        internal static ActionState RenameConnectionState => renameConnectionState ??= new ActionState()
        {
            Visible = (source, states) => !states.IsPam && !IsFavoritesVault,
            Enabled = (source, states) => (states.IsSingle && states.HasValidConnection || states.IsGroupSelected) && states.CanEdit && IsActionAllowedByCheckOut(states) && IsActionAllowedInOfflineMode(states) && !states.IsRootSelected && IsTreeSource(source) && AllowEnabledEvenOffline(states),
            Command = (session, source) => ActionManager.BeginRename(source)
        };

        /// <summary>
        /// Only Visible and Enabled are set here; the status commands below carry the actions. For
        /// an RDMSConnectionDataSource with a valid connection, the item is hidden when that
        /// connection is a legacy child; a group with no valid connection skips that check, and the
        /// null-forgiving Connection access runs only after HasValidConnection is true.
        /// </summary>
        internal static ActionState StatusConnectionState => statusConnectionState ??= new ActionState()
        {
            Visible = (source, states) => states.Engine.DataSource.Feature.Status.IsSupported && (states.HasValidConnection || states.IsGroupSelected) && !states.IsRootSelected && IsActionAllowedByCheckOut(states) && IsActionAllowedInOfflineMode(states) && states.CanEdit && (!(states.Engine.DataSource is RDMSConnectionDataSource) || !states.HasValidConnection || !states.Connection!.IsChildLegacy),
            Enabled = (source, states) => IsNotLimitedMode(states),
        };

        /// <summary>
        /// Each status state below sets only Command: it looks up a descriptor by a fixed
        /// identifier string and applies it to the current connections including groups.
        /// </summary>
        internal static ActionState RemoveStatusConnectionState => removeStatusConnectionState ??= new ActionState()
        {
            Command = (engine, source) => ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{B299F468-BC24-43cb-9417-4FEDFC813E7C}"), source.CurrentConnectionsWithGroups)
        };

        internal static ActionState LockedStatusConnectionState => lockedStatusConnectionState ??= new ActionState()
        {
            Command = (engine, source) => ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{DE4018E0-38E4-416b-AB4E-DEA6B754C711}"), source.CurrentConnectionsWithGroups)
        };

        internal static ActionState DisabledStatusConnectionState => disabledStatusConnectionState ??= new ActionState()
        {
            Command = (engine, source) => ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{380B6ED9-94F9-4e1e-B4F6-72714B9D44CD}"), source.CurrentConnectionsWithGroups)
        };

        internal static ActionState WarningStatusConnectionState => warningStatusConnectionState ??= new ActionState()
        {
            Command = (engine, source) => ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{123A44CB-7EDC-4ecb-926B-031793668148}"), source.CurrentConnectionsWithGroups)
        };

        internal static ActionState ExpiredStatusConnectionState => expiredStatusConnectionState ??= new ActionState()
        {
            Command = (engine, source) => ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{7B926104-9C7E-4c91-BDAC-DFCCC36B8D70}"), source.CurrentConnectionsWithGroups)
        };

        internal static ActionState ArchivedStatusConnectionState => archivedStatusConnectionState ??= new ActionState()
        {
            Command = (engine, source) => ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{333FB448-F180-448E-BE46-4773AD0F1679}"), source.CurrentConnectionsWithGroups)
        };

        internal static ActionState BrokenStatusConnectionState => brokenStatusConnectionState ??= new ActionState()
        {
            Command = (engine, source) => ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{3B07FDA8-FF2A-428B-8D96-24D77365A47E}"), source.CurrentConnectionsWithGroups)
        };

        /// <summary>
        /// Visibility depends on the pending-approval message flag alone; Enabled repeats the
        /// selection, edit and offline checks used by the status menu.
        /// </summary>
        internal static ActionState EditStatusConnectionState => editStatusConnectionState ??= new ActionState()
        {
            Visible = (source, states) => states.CanEditPendingApprovalStatusMessage,
            Enabled = (source, states) => (states.HasValidConnection || states.IsGroupSelected) && states.CanEdit && !states.IsRootSelected && AllowEnabledEvenOffline(states),
            Command = (engine, source) => ConnectionStatusUIManager.StatusEdit(engine, source.CurrentConnectionsWithGroups, source.IsGroupSelected)
        };

        /// <summary>
        /// The null check on DataSource comes before SupportReports, so short-circuiting avoids
        /// reading a property of a missing data source.
        /// </summary>
        internal static ActionState ReportsState => reportsState ??= new ActionState()
        {
            Visible = (source, states) => ReportManager.IsSupported && states.Engine.DataSource != null && states.Engine.DataSource.SupportReports && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.AccessReports) && IsNotReadOnlyMode(states),
            Enabled = (source, states) => AllowEnabled(states),
            Command = (engine, source) => ReportManager.SelectReport(engine),
        };

        /// <summary>
        /// Visible if the data source keeps version history and the role grants deleted-session
        /// access, or the admin check for a private vault passes. The command uses
        /// EngineCurrencyManager.CurrentUIEngine rather than the engine argument it receives.
        /// </summary>
        internal static ActionState ViewDeletedState => viewDeletedState ??= new ActionState()
        {
            Visible = (source, states) => SupportsVersionHistory(states) && (states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.AccessDeletedSession) || AdminForPrivateVault(states)),
            Enabled = (source, states) => AllowEnabled(states) && IsNotReadOnlyMode(states),
            Command = (engine, source) => ActionManager.ViewDeletedSessions(EngineCurrencyManager.CurrentUIEngine),
        };

        /// <summary>
        /// No Command is set, so this state only governs whether the import entry shows and is
        /// enabled.
        /// </summary>
        internal static ActionState ImportState => importState ??= new ActionState
        {
            Visible = (source, states) => VisibleImportExportOption(states) && states.Feature.Import.IsSupported && !IsFavoritesVault,
            Enabled = (source, states) => CanImport(states),
        };

        /// <summary>
        /// Visible checks only that the vault is not the global one; Enabled adds CanImport to that
        /// same test.
        /// </summary>
        internal static ActionState ImportSessionFromOtherApplicationState => importSessionFromOtherApplicationState ??= new ActionState
        {
            Visible = (source, states) => !IsGlobalVault(states),
            Enabled = (source, states) => CanImport(states) && !IsGlobalVault(states),
        };
    }
}
