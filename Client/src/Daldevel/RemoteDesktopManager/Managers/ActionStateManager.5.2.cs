/*
 * Builds, for one part of the static ActionStateManager class, the ActionState objects behind
 * status, report, administration, import, export, layout and refresh commands. Each property
 * creates its ActionState on first read, stores it in a static backing field and returns that same
 * instance on later reads. Visible and Enabled delegates take the source and a states snapshot of
 * engine, features and selection, while Command takes only the source. Shared helpers such as
 * CanImport, CanExport, AllowEnabled and IsNotReadOnlyMode hold the common gating rules, so a
 * change to one of them affects every state that calls it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Client.Helpers;
using Client.Toolbar;
using Client.Views.Controls;
using Client.Windows.Administration;
using Client.Windows.Dialogs;
using Client.Windows.Dialogs.Cloud;
using Client.Windows.Import;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers.Maintenance;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.UI.PinnedToolTip;
using Daldevel.RemoteDesktopManager.Views.Controls;
using Daldevel.RemoteDesktopManager.Views.Windows;
using Daldevel.RemoteDesktopManager.Views.Windows.Vault;
using Daldevel.RemoteDesktopManager.Windows.Maintenance;
using Daldevel.Utils;
using Source.Popup;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionStateManager
    {
        /// <summary>
        /// Sets only a Command and no Visible or Enabled delegate. It looks up a status descriptor
        /// by a fixed identifier string and applies it to the current selection, groups included.
        /// </summary>
        public static ActionState ExpiredStatusConnectionState
        {
            get
            {
                // The null-coalescing assignment builds the state once. Later reads get the cached
                // object, so its delegates are created a single time rather than on every refresh
                // of the UI.
                return expiredStatusConnectionState ?? (expiredStatusConnectionState = new ActionState()
                {
                    Command = (source) => ConnectionStatusUIManager.StatusClick(ConnectionStatusManager.FindConnectionStatusDescriptor("{7B926104-9C7E-4c91-BDAC-DFCCC36B8D70}"), source.CurrentConnectionsWithGroups)
                });
            }
        }

        /// <summary>
        /// Same shape as the expired state, but it looks up a different fixed descriptor identifier
        /// and applies it to the current connections together with any selected groups.
        /// </summary>
        public static ActionState ArchivedStatusConnectionState
        {
            get
            {
                return archivedStatusConnectionState ?? (archivedStatusConnectionState = new ActionState()
                {
                    Command = (source) => ConnectionStatusUIManager.StatusClick(ConnectionStatusManager.FindConnectionStatusDescriptor("{333FB448-F180-448E-BE46-4773AD0F1679}"), source.CurrentConnectionsWithGroups)
                });
            }
        }

        /// <summary>
        /// Third fixed-descriptor status command. Only the identifier string passed to
        /// FindConnectionStatusDescriptor differs from the two states above.
        /// </summary>
        public static ActionState BrokenStatusConnectionState
        {
            get
            {
                return brokenStatusConnectionState ?? (brokenStatusConnectionState = new ActionState()
                {
                    Command = (source) => ConnectionStatusUIManager.StatusClick(ConnectionStatusManager.FindConnectionStatusDescriptor("{3B07FDA8-FF2A-428B-8D96-24D77365A47E}"), source.CurrentConnectionsWithGroups)
                });
            }
        }

        /// <summary>
        /// Unlike the fixed-status commands, this one is gated. The selection must be a connection
        /// or a group, the role must allow editing, and the root must not be selected.
        /// </summary>
        public static ActionState EditStatusConnectionState
        {
            get
            {
                // AllowEnabledEvenOffline is used here where most other states call AllowEnabled.
                // IsGroupSelected is passed to StatusEdit so the editor knows whether the
                // selection is a group.
                return editStatusConnectionState ?? (editStatusConnectionState = new ActionState()
                {
                    Enabled = (source, states) => (states.HasConnection || states.IsGroupSelected) && states.CanEdit && !states.IsRootSelected && AllowEnabledEvenOffline(states),
                    Command = (source) => ConnectionStatusUIManager.StatusEdit(source.CurrentConnectionsWithGroups, source.IsGroupSelected)
                });
            }
        }

        /// <summary>
        /// ReportManager.IsSupported, a non-null data source, report support, the ExecuteReport
        /// right and a mode that is not read-only must all hold before the item appears.
        /// </summary>
        public static ActionState ReportsState
        {
            get
            {
                // The DataSource null test comes before SupportReports in the && chain. With no
                // data source the item is hidden through short-circuiting instead of reaching the
                // SupportReports member.
                return reportsState ?? (reportsState = new ActionState
                {
                    Visible = (_, states) => ReportManager.IsSupported && states.Engine.DataSource != null && states.Engine.DataSource.SupportReports && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.ExecuteReport) && IsNotReadOnlyMode(states),
                    Enabled = (_, states) => AllowEnabled(states),
                    Command = _ => ReportManager.SelectReport(EngineCurrencyManager.CurrentUIEngine)
                });
            }
        }

        /// <summary>
        /// Visible checks the null data source before touching Log, then needs both
        /// administration-log support and the AdministrationLogs right.
        /// </summary>
        public static ActionState AdministrationLogsState
        {
            get
            {
                // Enabled adds !IsOffline on top of AllowEnabled, so the logs item greys out while
                // the engine is offline even when it is visible.
                return administrationLogsState ?? (administrationLogsState = new ActionState
                {
                    Visible = (source, states) => states.Engine.DataSource != null && states.Engine.DataSource.Log.IsAdministrationLogSupported && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.AdministrationLogs),
                    Enabled = (source, states) => AllowEnabled(states) && !states.Engine.IsOffline,
                    Command = (source) => ActionManager.ViewAdministrationLogs()
                });
            }
        }

        /// <summary>
        /// Shown when the data source supports version history and the user either holds
        /// ViewDeletedEntries or passes AdminForPrivateVault. Either branch of the || is enough.
        /// </summary>
        public static ActionState ViewDeletedState
        {
            get
            {
                // The command always works against EngineCurrencyManager.CurrentUIEngine, not
                // against anything taken from source.
                return viewDeletedState ?? (viewDeletedState = new ActionState()
                {
                    Visible = (source, states) => SupportsVersionHistory(states) && (states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.ViewDeletedEntries) || AdminForPrivateVault(states)),
                    Enabled = (source, states) => AllowEnabled(states) && IsNotReadOnlyMode(states),
                    Command = (source) => ActionManager.ViewDeletedSessions(EngineCurrencyManager.CurrentUIEngine)
                });
            }
        }

        /// <summary>
        /// Has neither Visible nor Enabled, only a command that rebuilds the main window layout.
        /// </summary>
        public static ActionState ResetLayoutState
        {
            get
            {
                return resetLayoutState ?? (resetLayoutState = new ActionState
                {
                    Command = (source) =>
                    {
                        UIManager.FrmMain.ReinitializeWindow();
                    }
                });
            }
        }

        /// <summary>
        /// Requires SupportSecurity, the administrator context, no need to resolve sensitive
        /// properties, and security-provider support in the data source, all at once.
        /// </summary>
        public static ActionState SecurityProviderState
        {
            get
            {
                return securityProviderState ?? (securityProviderState = new ActionState
                {
                    Visible = (source, states) => SupportSecurity(states) && states.Engine.Context.IsAdministrator && !states.Engine.DataSource.MustResolveSensitiveProperties && states.Engine.DataSource.Security.IsSecurityProviderSupported,
                    Enabled = (source, states) => AllowEnabled(states) && IsNotReadOnlyMode(states),
                    Command = (source) =>
                    {
                        // The enterprise registration check runs first. If it fails, the command
                        // returns before any window is created.
                        if (!RegistrationManager.ValidateEnterprise())
                        {
                            return;
                        }

                        // The using block disposes the selection window as soon as Run returns.
                        using (var frm = new SelectSecurityProviderWindow(EngineCurrencyManager.CurrentUIEngine, null))
                        {
                            frm.Run();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Sets Visible and Enabled but no Command. It is also hidden for the favorites vault,
        /// whatever the feature and import/export checks say.
        /// </summary>
        public static ActionState ImportState
        {
            get
            {
                // Visibility needs the shared import/export option check,
                // Feature.Import.IsSupported and !IsFavoritesVault to be true together.
                return importState ?? (importState = new ActionState
                {
                    Visible = (source, states) => VisibleImportExportOption(states) && states.Feature.Import.IsSupported && !IsFavoritesVault,
                    Enabled = (source, states) => CanImport(states)
                });
            }
        }

        /// <summary>
        /// Passes null for both DoImport arguments, where the RDP and Remmina variants pass a
        /// filter and, for Remmina, a path.
        /// </summary>
        public static ActionState ImportConnectionState
        {
            get
            {
                return importConnectionState ?? (importConnectionState = new ActionState
                {
                    Enabled = (source, states) => CanImport(states),
                    Command = (source) => SessionMenuManager.DoImport(null, null)
                });
            }
        }

        /// <summary>
        /// Differs from the generic import only in passing FilterConsts.RDP_FILTER as the first
        /// DoImport argument.
        /// </summary>
        public static ActionState ImportRDPState
        {
            get
            {
                return importRDPState ?? (importRDPState = new ActionState
                {
                    Enabled = (_, states) => CanImport(states),
                    Command = (source) =>  SessionMenuManager.DoImport(FilterConsts.RDP_FILTER, null)
                });
            }
        }

        /// <summary>
        /// Has no Command. Both Visible and Enabled exclude the global vault, so the item is hidden
        /// there and, if shown elsewhere, also needs CanImport.
        /// </summary>
        public static ActionState ImportSessionFromOtherApplicationState
        {
            get
            {
                return importSessionFromOtherApplicationState ?? (importSessionFromOtherApplicationState = new ActionState
                {
                    Visible = (_, states) => !IsGlobalVault(states),
                    Enabled = (_, states) => CanImport(states) && !IsGlobalVault(states)
                });
            }
        }

        /// <summary>
        /// Combines the user profile folder with ".local/share/remmina" and passes the result to
        /// DoImport as its second argument, next to the Remmina filter.
        /// </summary>
        public static ActionState ImportRemminaState
        {
            get
            {
                return importRemminaState ?? (importRemminaState = new ActionState
                {
                    Enabled = (_, states) => CanImport(states),
                    Command = _ => SessionMenuManager.DoImport(FilterConsts.REMMINA_FILTER, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local/share/remmina"))
        
                });
            }
        }

        /// <summary>
        /// Like the other dedicated importers below, it is enabled only by CanImport and calls its
        /// own SessionMenuManager method.
        /// </summary>
        public static ActionState ImportFromSSHConfigFileState
        {
            get
            {
                return importFromSSHConfigFileState ?? (importFromSSHConfigFileState = new ActionState
                {
                    Enabled = (_, states) => CanImport(states),
                    Command = _ => SessionMenuManager.ImportFromSSHConfigFile()
                });
            }
        }

        public static ActionState ImportFromAsbruState
        {
            get
            {
                return importFromAsbruState ?? (importFromAsbruState = new ActionState
                {
                    Enabled = (_, states) => CanImport(states),
                    Command = _ => SessionMenuManager.ImportFromAsbru()
                });
            }
        }

        public static ActionState ImportFromRoyalTSState
        {
            get
            {
                return importFromRoyalTSState ?? (importFromRoyalTSState = new ActionState
                {
                    Enabled = (_, states) => CanImport(states),
                    Command = _ => SessionMenuManager.ImportFromRoyalTS()
                });
            }
        }

        public static ActionState ImportFromRDCMState
        {
            get
            {
                return importFromRDCMState ?? (importFromRDCMState = new ActionState
                {
                    Enabled = (_, states) => CanImport(states),
                    Command = _ => SessionMenuManager.ImportFromRDCM()
                });
            }
        }

        public static ActionState ImportFromCSVState
        {
            get
            {
                return importFromCSVState ?? (importFromCSVState = new ActionState
                {
                    Enabled = (_, states) => CanImport(states),
                    Command = _ => SessionMenuManager.ImportFromCSV()
                });
            }
        }

        /// <summary>
        /// Visibility combines the shared import/export option check with
        /// Feature.Export.IsSupported. Enabled adds a private-entry rule before falling back to
        /// CanExport.
        /// </summary>
        public static ActionState ExportState
        {
            get
            {
                return exportState ?? (exportState = new ActionState
                {
                    Visible = (_, states) => VisibleImportExportOption(states) && states.Feature.Export.IsSupported,
                    Enabled = (_, states) =>
                    {
                        // The private-entry rule runs only when the selection is non-empty and
                        // holds at least one private entry. An empty selection goes straight to
                        // CanExport.
                        if (!states.CurrentConnections.IsNullOrEmpty() && states.CurrentConnections.Any(x => x.IsPrivate))
                        {
                            // The global policy or the data source setting alone is enough to
                            // block export. For example, three selected entries with one private
                            // and DisableUserVaultExport set in the policy give false, even when
                            // CanExport would return true.
                            if (PolicyManager.Policy.DisableUserVaultExport || states.Engine.DataSourceSettings.DisableUserVaultExport)
                            {
                                return false;
                            }
                        }

                        // Reached when no private entry is selected or neither setting disables
                        // user vault export.
                        return CanExport(states);
                    }
                });
            }
        }

        /// <summary>
        /// Needs at least one selected item, connections or groups, as well as both export checks,
        /// and exports that selection in JSON.
        /// </summary>
        public static ActionState ExportSelectionState
        {
            get
            {
                return exportSelectionState ?? (exportSelectionState = new ActionState()
                {
                    Enabled = (_, states) => states.CurrentConnectionsWithGroups.Length > 0 && CanExport(states) && CanExportSelectedEntry(states),
                    Command = (source) => ActionManager.ExportCurrentConnections(source, SerializationFormat.Json)
                });
            }
        }

        /// <summary>
        /// Enabled only when exactly the current connection exists, has type RDPConfigured and
        /// CanExport passes.
        /// </summary>
        public static ActionState ExportRDPState
        {
            get
            {
                return exportRDPState ?? (exportRDPState = new ActionState
                {
                    Enabled = (_, states) => states.Connection != null && states.Connection.ConnectionType == ConnectionType.RDPConfigured && CanExport(states),
                    Command = (source) => ActionManager.ExportConnectionToRDP(source)
                });
            }
        }

        /// <summary>
        /// XML counterpart of the selection export, enabled by CanExport and CanExportSelectedEntry
        /// and passing SerializationFormat.Xml.
        /// </summary>
        public static ActionState ExportSelectionXmlState
        {
            get
            {
                return exportSelectionXmlState ?? (exportSelectionXmlState = new ActionState()
                {
                    Enabled = (_, states) => CanExport(states) && CanExportSelectedEntry(states),
                    Command = (source) => ActionManager.ExportCurrentConnections(source, SerializationFormat.Xml)
                });
            }
        }

        /// <summary>
        /// Shown when handbook support exists and the user is an admin or vault owner, or the vault
        /// is private.
        /// </summary>
        public static ActionState ExportSelectionMdState
        {
            get
            {
                // Enabled needs both Write and Read rights on the current connection, not just
                // CanExport. Passing false to ExportDocumentationToMarkdown separates this
                // selection export from the all-entries variant.
                return exportSelectionMdState ?? (exportSelectionMdState = new ActionState()
                {
                    Visible = (_, states) => states.Engine.DataSource.Handbook.IsSupported && (states.Engine.IsAdminOrVaultOwner || IsPrivateVault(states)),
                    Enabled = (_, states) => CanExport(states) && states.Engine.Role.HasAccess(states.CurrentConnection, SecurityRoleRight.Write) && states.Engine.Role.HasAccess(states.CurrentConnection, SecurityRoleRight.Read),
                    Command = (source) => ActionManager.ExportDocumentationToMarkdown(source, false)
                });
            }
        }

        /// <summary>
        /// Same visibility rule as the selection Markdown export, but enabled by CanExport alone,
        /// and passes true to export all entries.
        /// </summary>
        public static ActionState ExportAllConnectionMdState
        {
            get
            {
                return exportAllConnectionMdState ?? (exportAllConnectionMdState = new ActionState
                {
                    Visible = (_, states) => states.Engine.DataSource.Handbook.IsSupported && (states.Engine.IsAdminOrVaultOwner || IsPrivateVault(states)),
                    Enabled = (_, states) => CanExport(states),
                    Command = (source) => ActionManager.ExportDocumentationToMarkdown(source, true)
                });
            }
        }

        /// <summary>
        /// Visible in a private vault even when DisableExportVaultMenus is set. In any other vault
        /// that setting hides the item.
        /// </summary>
        public static ActionState ExportAllConnectionsState
        {
            get
            {
                // The command asks for confirmation first. Declining returns before
                // ExportAllConnections runs, so nothing is exported.
                return exportAllConnectionsState ?? (exportAllConnectionsState = new ActionState
                {
                    Visible = (_, states) => IsPrivateVault(states) || !states.Engine.DataSourceSettings.DisableExportVaultMenus,
                    Enabled = (_, states) => CanExport(states),
                    Command = (_) => { if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries, false, MessageBoxIcon.Question)) { return; }; ActionManager.ExportAllConnections(SerializationFormat.Json); }
                });
            }
        }

        /// <summary>
        /// Same visibility, enablement and confirmation as the JSON export-all, with only the
        /// serialization format changed to Xml.
        /// </summary>
        public static ActionState ExportAllConnectionsXmlState
        {
            get
            {
                return exportAllConnectionsXmlState ?? (exportAllConnectionsXmlState = new ActionState
                {
                    Visible = (_, states) => IsPrivateVault(states) || !states.Engine.DataSourceSettings.DisableExportVaultMenus,
                    Enabled = (_, states) => CanExport(states),
                    Command = (source) => { if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries, false, MessageBoxIcon.Question)) { return; }; ActionManager.ExportAllConnections(SerializationFormat.Xml); }
                });
            }
        }

        /// <summary>
        /// Enabled whenever the engine has a data source.
        /// </summary>
        public static ActionState RefreshState
        {
            get
            {
                // The Control key state is read when the command runs. Holding Control selects
                // RefreshConnectionsMode.Force, and otherwise Default is used.
                return refreshState ?? (refreshState = new ActionState
                {
                    Enabled = (_, states) => states.Engine.DataSource != null,
                    Command = (_) => ActionManager.RefreshConnections(force: UIService.ControlPressed ? RefreshConnectionsMode.Force : RefreshConnectionsMode.Default)
                });
            }
        }
    }
}
