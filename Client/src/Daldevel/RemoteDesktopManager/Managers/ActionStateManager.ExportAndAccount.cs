/*
 * Defines the export, refresh, data-source log-off and account actions of ActionStateManager as
 * lazily created ActionState objects. Each property builds its state on first access through ??=
 * into a backing field and returns that same instance afterward. A state pairs Visible and Enabled
 * predicates, evaluated against the current states snapshot, with a Command delegate that receives
 * the engine and a source and hands work to ActionManager, ConnectionManager, ActionService or
 * UIService. Availability mostly rests on shared helpers such as CanExport,
 * CanExportSelectedEntry, IsPrivateVault and AllowEnabled, and the whole-vault exports ask the
 * user for confirmation before running.
 */
using System.Linq;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        /// <summary>
        /// Visible only when the import/export option is shown and the data source reports export
        /// support; no Command is set here, so this state only gates availability.
        /// </summary>
        internal static ActionState ExportState => exportState ??= new ()
        {
            Visible = (_, states) => VisibleImportExportOption(states) && states.Feature.Export.IsSupported,
            Enabled = (_, states) =>
            {
                // A selection holding any private entry is refused before CanExport runs, when
                // either the global policy or the data-source settings turn off user vault export.
                // For example, with two selected entries, one of them IsPrivate, and
                // DisableUserVaultExport true in either place, the result is false. The
                // IsNullOrEmpty check comes first, so Any is never run on a null collection.
                if (!states.CurrentConnections.IsNullOrEmpty() &&
                    states.CurrentConnections.Any(x => x.IsPrivate) &&
                    (PolicyManager.Policy.DisableUserVaultExport || states.Engine.DataSourceSettings.DisableUserVaultExport))
                {
                    return false;
                }

                return CanExport(states);
            },
        };

        /// <summary>
        /// Needs at least one selected item, counting groups. An empty selection therefore disables
        /// the JSON selection export even where CanExportSelectedEntry alone would pass.
        /// </summary>
        internal static ActionState ExportSelectionState => exportSelectionState ??= new()
        {
            Enabled = (_, states) => states.CurrentConnectionsWithGroups.Length > 0 && CanExportSelectedEntry(states),
            Command = (engine, source) => ActionManager.ExportCurrentConnections(engine, source, SerializationFormat.Json),
        };

        /// <summary>
        /// The null check short-circuits before ConnectionType is read. Only an entry of type
        /// RDPConfigured can be exported to RDP.
        /// </summary>
        internal static ActionState ExportRDPState => exportRDPState ??= new()
        {
            Enabled = (_, states) => states.Connection != null && states.Connection.ConnectionType == ConnectionType.RDPConfigured && CanExport(states),
            Command = ActionManager.ExportConnectionToRDP,
        };

        /// <summary>
        /// Same as the JSON selection export except for the format, and it has no count check on
        /// the selection.
        /// </summary>
        internal static ActionState ExportSelectionXmlState => exportSelectionXmlState ??= new ()
        {
            Enabled = (_, states) => CanExportSelectedEntry(states),
            Command = (engine, source) => ActionManager.ExportCurrentConnections(engine, source, SerializationFormat.Xml),
        };

        internal static ActionState ExportRDMConnectionJsonState => exportRDMConnectionJsonState ??= new ()
        {
            Enabled = (_, states) => CanExportSelectedEntry(states),
            Command = (engine, source) => ActionManager.ExportCurrentConnections(engine, source, SerializationFormat.RDMConnection),
        };

        /// <summary>
        /// CSV and HTML exports go through ExportDataEntry and receive source.CurrentConnections,
        /// not the whole source that the serialization exports receive.
        /// </summary>
        internal static ActionState ExportSelectionCsvState => exportSelectionCsvState ??= new()
        {
            Enabled = (_, states) => CanExportSelectedEntry(states),
            Command = (engine, source) => ActionManager.ExportDataEntry(engine, ConnectionExportType.Csv, source.CurrentConnections),
        };

        internal static ActionState ExportSelectionHtmlState => exportSelectionHtmlState ??= new()
        {
            Enabled = (_, states) => CanExportSelectedEntry(states),
            Command = (engine, source) => ActionManager.ExportDataEntry(engine, ConnectionExportType.Html, source.CurrentConnections),
        };

        /// <summary>
        /// Shown only when the handbook feature is supported and the user is admin or vault owner,
        /// or the vault is private. Enabling also requires both Read and ReadDocument rights on the
        /// current entry.
        /// </summary>
        internal static ActionState ExportSelectionMdState => exportSelectionMdState ??= new()
        {
            Visible = (_, states) => states.Engine.DataSource.Handbook.IsSupported && (states.Engine.IsAdminOrVaultOwner || IsPrivateVault(states)),
            Enabled = (_, states) => CanExport(states) && states.Engine.Role.HasAccess(states.CurrentConnection, SecurityRoleRight.Read) && states.Engine.Role.HasAccess(states.CurrentConnection, SecurityRoleRight.ReadDocument),
            Command = (engine, source) => ActionManager.ExportDocumentationToMarkdown(engine, source),
        };

        /// <summary>
        /// Same visibility as the single-entry Markdown export. It passes true as the extra
        /// argument and drops the per-entry rights checks, leaving only CanExport.
        /// </summary>
        internal static ActionState ExportAllConnectionMdState => exportAllConnectionMdState ??= new ()
        {
            Visible = (_, states) => states.Engine.DataSource.Handbook.IsSupported && (states.Engine.IsAdminOrVaultOwner || IsPrivateVault(states)),
            Enabled = (_, states) => CanExport(states),
            Command = (engine, source) => ActionManager.ExportDocumentationToMarkdown(engine, source, true),
        };

        /// <summary>
        /// In a private vault the menu is always visible. Otherwise DisableExportVaultMenus hides
        /// it, and this rule is repeated by each whole-vault export below.
        /// </summary>
        internal static ActionState ExportAllConnectionsState => exportAllConnectionsState ??= new ()
        {
            Visible = (_, states) => IsPrivateVault(states) || !states.Engine.DataSourceSettings.DisableExportVaultMenus,
            Enabled = (_, states) => CanExport(states),
            Command = (engine, _) =>
            {
                // Declining the confirmation returns before ActionManager is called, so nothing is
                // exported.
                if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries))
                {
                    return;
                }

                ActionManager.ExportAllConnections(engine, SerializationFormat.Json);
            },
        };

        internal static ActionState ExportAllConnectionsXmlState => exportAllConnectionsXmlState ??= new ()
        {
            Visible = (_, states) => IsPrivateVault(states) || !states.Engine.DataSourceSettings.DisableExportVaultMenus,
            Enabled = (_, states) => CanExport(states),
            Command = (engine, _) =>
            {
                if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries))
                {
                    return;
                }

                ActionManager.ExportAllConnections(engine, SerializationFormat.Xml);
            },
        };

        internal static ActionState ExportConnectionListJsonState => exportConnectionListJsonState ??= new ()
        {
            Visible = (_, states) => IsPrivateVault(states) || !states.Engine.DataSourceSettings.DisableExportVaultMenus,
            Enabled = (_, states) => CanExport(states),
            Command = (engine, _) =>
            {
                // This variant uses the vault-specific confirmation message instead of the
                // all-entries one.
                if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportTheVault))
                {
                    return;
                }

                ActionManager.ExportAllConnections(engine, SerializationFormat.RDMConnection);
            },
        };

        internal static ActionState ExportAllConnectionsCsvState => exportAllConnectionsCsvState ??= new ()
        {
            Visible = (_, states) => IsPrivateVault(states) || !states.Engine.DataSourceSettings.DisableExportVaultMenus,
            Enabled = (_, states) => CanExport(states),
            Command = (engine, _) =>
            {
                if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries))
                {
                    return;
                }

                // Passes engine.Connections, the whole loaded set, rather than the current
                // selection.
                ActionManager.ExportDataEntry(engine, ConnectionExportType.Csv, engine.Connections);
            },
        };

        internal static ActionState ExportAllConnectionsHtmlState => exportAllConnectionsHtmlState ??= new ()
        {
            Visible = (_, states) => IsPrivateVault(states) || !states.Engine.DataSourceSettings.DisableExportVaultMenus,
            Enabled = (_, states) => CanExport(states),
            Command = (engine, _) =>
            {
                if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries))
                {
                    return;
                }
                ActionManager.ExportDataEntry(engine, ConnectionExportType.Html, engine.Connections);
            },
        };

        /// <summary>
        /// Enabled whenever a data source is loaded. Visible is not set for this action.
        /// </summary>
        internal static ActionState RefreshState => refreshState ??= new ()
        {
            Enabled = (_, states) => states.Engine.DataSource != null,
            Command = (engine, _) =>
            {
                // Holding Control at the moment the command runs selects RegularRefreshAll;
                // otherwise only the data source is refreshed. The hub refresh is forced after
                // either mode.
                ActionManager.RefreshConnections(engine: engine, mode: UIService.ControlPressed ? RefreshConnectionsMode.RegularRefreshAll : RefreshConnectionsMode.DatasourceOnly);
                engine.Context.ForceRefreshForHub();
            },
        };

        /// <summary>
        /// Comparing to true hides the action when DataSource is null as well as when it reports no
        /// log-off support.
        /// </summary>
        internal static ActionState LogOffDataSourceState => logOffDataSourceState ??= new()
        {
            Visible = (_, states) => states.Engine.DataSource?.SupportLogOff == true,
            Enabled = (_, states) => AllowEnabled(states),
            Command = (engine, _) => ConnectionManager.Logoff(engine),
        };

        /// <summary>
        /// Sets neither Visible nor Enabled. The command reads engine.DataSource.IDString without a
        /// null-conditional, unlike the log-off check above.
        /// </summary>
        internal static ActionState DataSourcesState => dataSourcesState ??= new ()
        {
            Command = (engine, _) => ActionManager.EditDataSource(engine, engine.DataSource.IDString),
        };

        /// <summary>
        /// Gates availability only, with no Command. It requires a ready engine that is not in
        /// limited mode.
        /// </summary>
        internal static ActionState MyAccountInfoState => myAccountInfoState ??= new()
        {
            Enabled = (_, states) => IsReady(states) && IsNotLimitedMode(states),
        };

        /// <summary>
        /// Visibility and enabling share AllowEnabled. The policy flag can only disable the item,
        /// so it stays visible but greyed out.
        /// </summary>
        internal static ActionState MyPersonalCredentialsState => myPersonalCredentialsState ??= new()
        {
            Visible = (_, states) => AllowEnabled(states),
            Enabled = (_, states) => AllowEnabled(states) && !PolicyManager.Policy.DisableMyPersonalCredentials,
            Command = (engine, _) => ActionService.EditMyPersonalCredentials(engine),
        };

        internal static ActionState MyPrivilegedAccountState => myPrivilegedAccountState ??= new()
        {
            Visible = (_, states) => AllowEnabled(states),
            Enabled = (_, states) => AllowEnabled(states) && !PolicyManager.Policy.DisableMyPrivilegedAccount,
            Command = (engine, _) => ActionManager.EditMyPrivilegedAccount(engine),
        };

        /// <summary>
        /// Enabled also in offline mode, unlike MyAccountInfoState, which uses IsReady. Visibility
        /// depends on an enterprise data source.
        /// </summary>
        internal static ActionState AzureKeyVaultMyAccountSettingsState => azureKeyVaultMyAccountSettingsState ??= new()
        {
            Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
            Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
            Command = (engine, connectionSource) =>
            {
                // Enterprise registration and the policy flag are checked again when the command
                // runs. If either check fails, the command returns silently without showing the
                // settings.
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }
                UIService.ShowMyAccountSettings(engine, MyAccountSettingsType.AzureKeyVault);
            },
        };
    }
}
