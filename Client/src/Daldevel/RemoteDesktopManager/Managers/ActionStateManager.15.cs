/*
 * Decides, for each menu or toolbar command, whether it is shown and whether it is enabled, and
 * runs the command when it is invoked. The Is…Visible and Is…Enabled predicates read a
 * ConnectionControlStates snapshot together with static option, policy, license and launcher
 * state. The action methods take the engine and the connection source and hand the real work to
 * ActionManager, UIManager, SessionMenuManager and similar helpers. The commands cover opening
 * entries, switching vault tabs, entry status, reports and logs, security providers, and import
 * and export. Many enabled checks go through common gates such as CanImport, CanExport,
 * CanExportSelectedEntry and AllowEnabled, so changing one of those changes many commands at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Attributes;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        /// <summary>
        /// Opens whatever the source currently has selected in Connect mode; the source supplies
        /// the connections itself, unlike OpenAsAction, which builds its own array.
        /// </summary>
        public static void OpenConnectionsAction(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.OpenConnections(engine, OpenConnectionMode.Connect, source, false, false);
        }
        
        /// <summary>
        /// Every condition must hold. Because &amp;&amp; short-circuits, a null CurrentConnections
        /// stops the check before IsSessionType, SupportOpen or the checkout rule are read.
        /// </summary>
        public static bool IsOpenVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return IsNotLimitedMode(states) && states.CurrentConnections != null && states.IsSessionType && states.SupportOpen && IsActionAllowedByCheckOut(states);
        }

        public static bool IsOpenEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return CanOpen(states);
        }
       
        /// <summary>
        /// Opens the selected entries with a credential the user picks now. The credential is
        /// applied to the objects returned by Copy, not to the selected connections themselves.
        /// </summary>
        public static void OpenAsAction(ConnectionEngine engine, IConnectionSource source)
        {
            // A null source or a null selection ends the action with no prompt and no message.
            if (source?.CurrentConnections is null)
            {
                return;
            }

            // The flag arguments are passed through as they are. A null result ends the action
            // before any connection is copied or opened.
            var selectedCredential = UIService.SelectCredential(engine, null, null, null, false, false, false, true, true, false, false);
            if (selectedCredential is null)
            {
                return;
            }

            var newConnections = new List<Connection>();
            foreach (var connection in source.CurrentConnections)
            {
                // Null entries in the selection are skipped, so the array can be shorter than the
                // selection. If every entry is null, an empty array is still handed to
                // OpenConnections.
                if (connection is null) continue;
                var copy = connection.Copy();
                // Each copy carries DisableUserSpecificSettings = true into OpenConnections, and
                // the flag is set before the chosen credential is applied.
                copy.DisableUserSpecificSettings = true;
                CredentialTypeManager.ApplyCredentialEntry(selectedCredential, copy);
                newConnections.Add(copy);
            }
            
            // This uses OpenConnectionMode.DoNothing with the explicit copies, whereas
            // OpenConnectionsAction uses Connect mode and lets the source supply the originals.
            ActionManager.OpenConnections(engine, newConnections.ToArray(), OpenConnectionMode.DoNothing, source, false);
        }

        public static void ShowPasswordGeneratorAction(ConnectionEngine engine, IConnectionSource source)
        {
            // The generator receives the password complexity referenced by the current
            // connection's PasswordComplexityId. When nothing is selected it receives null.
            UIManager.ShowPasswordGenerator(engine, false, source.CurrentConnection != null ? PasswordComplexityManager.GetPasswordComplexity(engine, source.CurrentConnection?.Security.PasswordComplexityId) : null);
        }
        
        public static void ShowSSHKeyGeneratorAction(ConnectionEngine engine, IConnectionSource source)
        {
            UIManager.ShowSSHKeyGenerator();
        }
        
        public static void ShowPersonalConnectionTab(ConnectionEngine engine, IConnectionSource source)
        {
            // Tab switching is done only by assigning UIManager.ViewMode; the other tab actions
            // below work the same way.
            UIManager.ViewMode = ViewMode.PersonalConnection;
        }
        
        public static bool IsPersonalConnectionTabVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Shown only when the layout option is on, the engine supports personal connections,
            // and ShowOnlySharedVault is false.
            return OptionManager.Options.UILayoutOption.ShowTabPersonalConnections && PrivateConnectionManager.IsSupported(states.Engine) && !ShowOnlySharedVault(states);
        }
        
        public static void ShowPamVaultTab(ConnectionEngine engine, IConnectionSource source)
        {
            // A missing or invalid PAM license shows the returned error and leaves ViewMode
            // unchanged.
            if (!LicenseManager.HasValidPAMLicense(engine, out var error))
            {
                UIManager.ShowErrorMessage(error);
                return;
            }
            UIManager.ViewMode = ViewMode.PamVault;
        }

        public static bool IsPamVaultTabVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabPamVault && PamVaultManager.IsSupported(states.Engine) && !ShowOnlySharedVault(states);
        }
        
        public static void ShowGlobalConnectionTab(ConnectionEngine engine, IConnectionSource source)
        {
            // The analytics feature event is recorded before the view mode changes, with three
            // empty strings as its extra values.
            AnalyticsManager.AddFeatureEvent(FeatureType.SessionGlobalConnections, "", "", "");
            UIManager.ViewMode = ViewMode.GlobalConnection;
        }

        public static bool IsGlobalConnectionTabVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Hidden in launcher mode, when the layout option is off, when the engine reports
            // global connections as not visible, or when only the shared vault is shown.
            return !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabGlobalConnections && GlobalConnectionManager.IsVisible(states.Engine) && !ShowOnlySharedVault(states);
        }
        
        public static bool IsAddEditEntryVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Add/edit is hidden for PAM states and for the favorites vault.
            return !states.IsPam && !ActionStateManager.IsFavoritesVault;
        }

        public static bool IsRenameEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // && binds tighter than ||, so the first clause reads (IsSingle && HasValidConnection)
            // || IsGroupSelected. For example, a selected group with no valid connection passes
            // it, while a selected root fails on !IsRootSelected. When every check passes,
            // AllowEnabledEvenOffline makes the final decision.
            if ((states.IsSingle && states.HasValidConnection || states.IsGroupSelected) && states.CanEdit && ActionStateManager.IsActionAllowedByCheckOut(states) && ActionStateManager.IsActionAllowedInOfflineMode(states) && !states.IsRootSelected && ActionStateManager.IsTreeSource(source))
            {
                return ActionStateManager.AllowEnabledEvenOffline(states);
            }

            return false;
        }
        
        public static void RenameAction(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.BeginRename(source);
        }

        public static bool IsStatusEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Requires Status feature support, a valid connection or a group, no root selection,
            // checkout and offline-mode permission, and edit rights.
            if (states.Engine.DataSource.Feature.Status.IsSupported && (states.HasValidConnection || states.IsGroupSelected) && !states.IsRootSelected && ActionStateManager.IsActionAllowedByCheckOut(states) && ActionStateManager.IsActionAllowedInOfflineMode(states) && states.CanEdit)
            {
                // This matters only for RDMSConnectionDataSource. There, a valid connection whose
                // IsChildLegacy is true disables the command. A group selection
                // (HasValidConnection false) stays enabled, and any other data source type returns
                // true.
                return states.Engine.DataSource is not RDMSConnectionDataSource || !states.HasValidConnection || !states.Connection.IsChildLegacy;
            }

            return false;
        }
        
        public static bool IsStatusVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return IsNotLimitedMode(states);
        }
        
        public static void SetStatusInSession(ConnectionEngine engine, IConnectionSource source)
        {
            // Each SetStatus… method looks up a descriptor by its fixed identifier string and
            // applies it to CurrentConnectionsWithGroups, so selected groups receive the status
            // along with entries. The methods differ only in that identifier.
            ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{B299F468-BC24-43cb-9417-4FEDFC813E7C}"), source.CurrentConnectionsWithGroups);
        }

        public static void SetStatusAway(ConnectionEngine engine, IConnectionSource source)
        {
            ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{DE4018E0-38E4-416b-AB4E-DEA6B754C711}"), source.CurrentConnectionsWithGroups);
        }

        public static void SetStatusBusy(ConnectionEngine engine, IConnectionSource source)
        {
            ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{380B6ED9-94F9-4e1e-B4F6-72714B9D44CD}"), source.CurrentConnectionsWithGroups);
        }

        public static void SetStatusVip(ConnectionEngine engine, IConnectionSource source)
        {
            ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{123A44CB-7EDC-4ecb-926B-031793668148}"), source.CurrentConnectionsWithGroups);
        }
        
        public static void SetStatusTesting(ConnectionEngine engine, IConnectionSource source)
        {
            ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{7B926104-9C7E-4c91-BDAC-DFCCC36B8D70}"), source.CurrentConnectionsWithGroups);
        }
        
        public static void SetStatusNotAvailable(ConnectionEngine engine, IConnectionSource source)
        {
            ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{333FB448-F180-448E-BE46-4773AD0F1679}"), source.CurrentConnectionsWithGroups);
        }
        
        public static void SetStatusUrgent(ConnectionEngine engine, IConnectionSource source)
        {
            ConnectionStatusUIManager.StatusClick(engine, ConnectionStatusManager.FindConnectionStatusDescriptor("{3B07FDA8-FF2A-428B-8D96-24D77365A47E}"), source.CurrentConnectionsWithGroups);
        }

        public static bool IsStatusMessageEditable(IConnectionSource source, ConnectionControlStates states)
        {
            // Editability is taken directly from CanEditPendingApprovalStatusMessage.
            return states.CanEditPendingApprovalStatusMessage;
        }

        public static void EditStatusMessage(ConnectionEngine engine, IConnectionSource source)
        {
            // IsGroupSelected is passed along with the selection, so the editor receives both
            // entries and groups and knows whether a group is part of it.
            ConnectionStatusUIManager.StatusEdit(engine, source.CurrentConnectionsWithGroups, source.IsGroupSelected);
        }
        
        public static bool IsStatusMessageEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Unlike IsStatusEnabled, this does not check Status feature support, checkout,
            // offline mode or legacy children; AllowEnabledEvenOffline is the only extra gate.
            if ((states.HasValidConnection || states.IsGroupSelected) && states.CanEdit && !states.IsRootSelected && ActionStateManager.AllowEnabledEvenOffline(states))
            {
                return true;
            }

            return false;
        }
        
        public static bool IsReportVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // The DataSource null check must stay ahead of SupportReports, or a missing data
            // source would throw instead of hiding the item.
            return ReportManager.IsSupported
                && states.Engine.DataSource != null
                && states.Engine.DataSource.SupportReports
                && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.Report)
                && IsNotReadOnlyMode(states);
        }
        
        public static void SelectReportAction(ConnectionEngine engine, IConnectionSource source)
        {
            ReportManager.SelectReport(engine);
        }

        public static bool IsReportEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return AllowEnabled(states);
        }

        public static void ViewAdministrationLogsAction(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.ViewAdministrationLogs(engine);
        }

        public static bool IsAdministrationLogVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // The same null-before-member order applies here: DataSource is checked before its Log
            // property is read.
            return states.Engine.DataSource != null && states.Engine.DataSource.Log.IsAdministrationLogSupported && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.Activity);
        }
        
        public static bool IsRestoreDeletedVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Requires version history support, plus either the Deletion right or admin rights
            // over a private vault.
            return ActionStateManager.SupportsVersionHistory(states) && (states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.Deletion) || ActionStateManager.AdminForPrivateVault(states));
        }
        
        public static bool IsAdministrationLogEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Administration logs are also disabled when the engine is offline, on top of the
            // usual AllowEnabled gate.
            return AllowEnabled(states) && !states.Engine.IsOffline;
        }

        public static void RestoreDeletedAction(ConnectionEngine engine, IConnectionSource source)
        {
            // Deleted entries are listed for EngineCurrencyManager.CurrentUIEngine, not for the
            // engine argument.
            ActionManager.ViewDeletedSessions(EngineCurrencyManager.CurrentUIEngine);
        }
        
        public static bool IsRestoreDeletedEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return AllowEnabled(states) && ActionStateManager.IsNotReadOnlyMode(states);
        }
        
        public static void ReinitializeWindowAction(ConnectionEngine engine, IConnectionSource source)
        {
            UIManager.FrmMain.ReinitializeWindow();
        }
        
        public static bool IsSecurityProviderVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Shown only to administrators of a data source that supports security providers and
            // does not have to resolve sensitive properties.
            return SupportSecurity(states) && states.Engine.Context.IsAdministrator && !states.Engine.DataSource.MustResolveSensitiveProperties && states.Engine.DataSource.Security.IsSecurityProviderSupported;
        }
        
        public static void ManageSecurityProviderAction(ConnectionEngine engine, IConnectionSource source)
        {
            // The window opens only after ValidateEnterprise succeeds; otherwise the action
            // returns silently.
            if (!RegistrationManager.ValidateEnterprise())
            {
                return;
            }

            var selectSecurityProviderWindow = new Client.Windows.Select.SelectSecurityProviderWindow(EngineCurrencyManager.CurrentUIEngine);
            // Dispose sits in finally, so the window is released even if Run throws.
            try
            {
                selectSecurityProviderWindow.Run();
            }
            finally
            {
                selectSecurityProviderWindow.Dispose();
            }
        }
        
        public static bool IsSecurityProviderEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return AllowEnabled(states) && ActionStateManager.IsNotReadOnlyMode(states);
        }
        
        public static bool IsImportVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Import is hidden in the favorites vault even when the data source supports it.
            return ActionStateManager.VisibleImportExportOption(states) && states.Feature.Import.IsSupported && !ActionStateManager.IsFavoritesVault;
        }

        public static bool IsImportEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanImport(states);
        }
        
        public static bool IsImportNativeEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanImport(states);
        }
        
        public static void ImportNativeAction(ConnectionEngine engine, IConnectionSource source)
        {
            // Native import passes no file filter and no starting folder, whereas the
            // format-specific imports pass a FilterConsts value.
            SessionMenuManager.DoImport(engine, null, null);
        }

        public static bool IsImportRdpEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanImport(states);
        }
        
        public static void ImportRdpAction(ConnectionEngine engine, IConnectionSource source)
        {
            SessionMenuManager.DoImport(engine, FilterConsts.RDP_FILTER, null);
        }
        
        public static bool IsImportJsonEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanImport(states);
        }

        public static void ImportJsonAction(ConnectionEngine engine, IConnectionSource source)
        {
            // An expired data source shows the subscription message before any file dialog opens.
            if (ConnectionManager.DataSource.IsExpired)
            {
                UIManager.ShowExpiredSubscriptionMessage();
                return;
            }

            UIService.ShowOpenPanel(FilterConsts.JSON_FILTER, false, (files) =>
            {
                // A null or empty file list means nothing was chosen, and nothing happens.
                if (files == null || files.Length < 1)
                {
                    return;
                }
                
                // Only the first returned file is imported, even if the panel returns more.
                var fileName = files[0];
                // The whole import runs inside ThreadManager.Invoke, and the try/catch sits inside
                // the delegate, so failures become a message rather than escaping the callback.
                ThreadManager.Invoke(() => {
                    try
                    {
                        // Imported entries are targeted at the source's current group.
                        var rdmExport = JsonImportManager.Import(engine, fileName, source.CurrentGroup);
                        
                        // A null result ends silently. An export whose Connections list is null or
                        // empty gets the "no session found" message, followed by the file name
                        // after a blank line.
                        if (rdmExport is null) return;  

                        if (rdmExport.Connections.IsNullOrEmpty())
                        {
                            UIManager.ShowMessage(MsgResources.NoSessionFound + "\n\n" + fileName);
                            return;
                        }
                        
                        SessionMenuManager.SelectImportSessionList(engine, rdmExport.Connections);
                    }
                    catch (Exception ex)
                    {
                        // Any exception, whatever its cause, is reported as an invalid file format
                        // with its message appended.
                        UIManager.ShowErrorMessage(MsgResources.InvalidFileFormat + "\n" + ex.Message);
                    }
                });
            }, true, true);
        }
        
        public static bool IsThirdPartyImportVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Third-party imports are hidden in the global vault. The enabled check repeats this
            // condition alongside CanImport.
            return !ActionStateManager.IsGlobalVault(states);
        }
        
        public static bool IsThirdPartyImportEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanImport(states) && !ActionStateManager.IsGlobalVault(states);
        }
        
        public static bool IsImportRemminaEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanImport(states);
        }

        public static void ImportRemminaAction(ConnectionEngine engine, IConnectionSource source)
        {
            // The starting folder is .local/share/remmina under the user profile, joined with
            // Path.Combine.
            SessionMenuManager.DoImport(engine, FilterConsts.REMMINA_FILTER, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),".local/share/remmina"));
        }
        
        public static bool IsImportSSHConfigEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanImport(states);
        }

        public static void ImportSSHConfigAction(ConnectionEngine engine, IConnectionSource source)
        {
            SessionMenuManager.ImportFromSSHConfigFile();
        }
        
        public static bool IsImportAsbruEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanImport(states);
        }

        public static void ImportAsbruAction(ConnectionEngine engine, IConnectionSource source)
        {
            SessionMenuManager.ImportFromAsbru(engine);
        }
        
        public static bool IsImportRoyalTSEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanImport(states);
        }
        
        public static void ImportRoyalTSAction(ConnectionEngine engine, IConnectionSource source)
        {
            SessionMenuManager.ImportFromRoyalTS(engine);
        }
        
        public static bool IsImportRDCManEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanImport(states);
        }
        
        public static void ImportRDCManAction(ConnectionEngine engine, IConnectionSource source)
        {
            SessionMenuManager.ImportFromRDCM(engine);
        }
        
        public static bool IsImportSpreadsheetEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanImport(states);
        }

        public static void ImportSpreadsheetAction(ConnectionEngine engine, IConnectionSource source)
        {
            SessionMenuManager.ImportFromCSV(engine);
        }
        
        public static bool IsExportVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.VisibleImportExportOption(states) && states.Feature.Export.IsSupported;
        }
        
        public static bool IsExportEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Export is blocked for a selection containing private entries when either the policy
            // or the data source settings disable user-vault export. For example, three selected
            // entries with one private entry and DisableUserVaultExport set in either place give
            // false. A null or empty selection skips this check and goes straight to CanExport.
            if (!states.CurrentConnections.IsNullOrEmpty() && states.CurrentConnections.Any(x => x.IsPrivate))
            {
                if (PolicyManager.Policy.DisableUserVaultExport || states.Engine.DataSourceSettings.DisableUserVaultExport)
                {
                    return false;
                }
            }

            return ActionStateManager.CanExport(states);
        }
        
        public static bool IsExportSelectionEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Counts groups as well as entries, so a selection of only a group passes the length
            // test.
            return states.CurrentConnectionsWithGroups.Length != 0 && ActionStateManager.CanExportSelectedEntry(states);
        }
        
        public static void ExportSelectionWithKeyAction(ConnectionEngine engine, IConnectionSource source)
        {
            // Export "with key" uses the Json serialization format for the current selection.
            ActionManager.ExportCurrentConnections(engine, source, SerializationFormat.Json);
        }

        public static bool IsExportFileEntryEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Enabled only when the single selected connection is a File entry.
            return states.Connection != null && states.Connection.ConnectionType == ConnectionType.File && ActionStateManager.CanExport(states);
        }

        public static bool IsExportSelectionReadOnlyEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanExportSelectedEntry(states);
        }
        
        public static void ExportSelectionReadOnlyAction(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.ExportCurrentConnections(engine, source, SerializationFormat.Readonly);
        }
        
        public static bool IsExportSelectionCsvEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanExportSelectedEntry(states);
        }
        
        public static void ExportSelectionCsvAction(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.ExportCurrentConnections(engine, source, SerializationFormat.CSV);
        }

        public static bool IsExportSelectionEntriesEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanExportSelectedEntry(states);
        }

        public static void ExportSelectionEntriesAction(ConnectionEngine engine, IConnectionSource source)
        {
            // Entry export uses CurrentConnections, which excludes groups, while the selection
            // exports above pass the whole source to ExportCurrentConnections.
            ActionManager.ExportDataEntry(engine, ConnectionExportType.Json, source.CurrentConnections);
        }

        public static bool IsExportSelectionOfflineWebEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanExportSelectedEntry(states);
        }
        
        public static void ExportSelectionOfflineWebAction(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.ExportDataEntry(engine, ConnectionExportType.OfflineWeb, source.CurrentConnections);
        }
        
        public static void ExportHandbookAction(ConnectionEngine engine, IConnectionSource source)
        {
            // The final flag is false here and true in ExportHandbookHtmlAction; it is the only
            // difference between the two actions.
            ActionManager.ExportDocumentationToMarkdown(engine, source, false);
        }

        public static bool IsHandbookExportVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Shown to admins or vault owners, or to anyone in a private vault, when the data
            // source supports handbooks.
            return states.Engine.DataSource.Handbook.IsSupported && (states.Engine.IsAdminOrVaultOwner || ActionStateManager.IsPrivateVault(states));
        }
        
        public static bool IsHandbookExportEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            // Markdown export also needs both HandbookRead and HandbookWrite on the current
            // connection, whereas the HTML variant only needs CanExport.
            return ActionStateManager.CanExport(states) && states.Engine.Role.HasAccess(states.CurrentConnection, SecurityRoleRight.HandbookRead) && states.Engine.Role.HasAccess(states.CurrentConnection, SecurityRoleRight.HandbookWrite);
        }

        public static void ExportHandbookHtmlAction(ConnectionEngine engine, IConnectionSource source)
        {
            ActionManager.ExportDocumentationToMarkdown(engine, source, true);
        }

        public static bool IsHandbookHtmlExportVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return states.Engine.DataSource.Handbook.IsSupported &&
                   (states.Engine.IsAdminOrVaultOwner || ActionStateManager.IsPrivateVault(states));
        }
        
        public static bool IsHandbookHtmlExportEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanExport(states);
        }

        public static bool IsExportVaultWithKeyVisible(IConnectionSource source, ConnectionControlStates states)
        {
            // Whole-vault export menus stay visible in a private vault even when
            // DisableExportVaultMenus is set; the four other vault-export visibility checks use
            // the same rule.
            return IsPrivateVault(states) || !states.Engine.DataSourceSettings.DisableExportVaultMenus;
        }
        
        public static bool IsExportVaultWithKeyEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanExport(states);
        }

        public static void ExportVaultWithKeyAction(ConnectionEngine engine, IConnectionSource source)
        {
            // Declining the confirmation ends the action before anything is exported. Only the CSV
            // vault export uses a different message.
            if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries, false, MessageBoxIcon.Warning))
            {
                return;
            }
            
            ActionManager.ExportAllConnections(engine, SerializationFormat.Json);
        }
        
        public static bool IsExportVaultReadOnlyVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return IsPrivateVault(states) || !states.Engine.DataSourceSettings.DisableExportVaultMenus;
        }

        public static bool IsExportVaultReadOnlyEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanExport(states);
        }
        
        public static void ExportVaultReadOnlyAction(ConnectionEngine engine, IConnectionSource source)
        {
            if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries, false, MessageBoxIcon.Warning))
            {
                return;
            }
            
            ActionManager.ExportAllConnections(engine, SerializationFormat.Readonly);
        }
        
        public static bool IsExportVaultCsvVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return IsPrivateVault(states) || !states.Engine.DataSourceSettings.DisableExportVaultMenus;
        }

        public static bool IsExportVaultCsvEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanExport(states);
        }
        
        public static void ExportVaultCsvAction(ConnectionEngine engine, IConnectionSource source)
        {
            if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportTheVault, false, MessageBoxIcon.Warning))
            {
                return;
            }
            
            ActionManager.ExportAllConnections(engine, SerializationFormat.CSV);
        }
        
        public static bool IsExportVaultEntriesVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return IsPrivateVault(states) || !states.Engine.DataSourceSettings.DisableExportVaultMenus;
        }

        public static bool IsExportVaultEntriesEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanExport(states);
        }
        
        public static void ExportVaultEntriesAction(ConnectionEngine engine, IConnectionSource source)
        {
            if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries, false, MessageBoxIcon.Warning))
            {
                return;
            }
            
            // Exports every connection held by the engine, not the current selection.
            ActionManager.ExportDataEntry(engine, ConnectionExportType.Json, engine.Connections);
        }
        
        public static bool IsExportVaultOfflineWebVisible(IConnectionSource source, ConnectionControlStates states)
        {
            return IsPrivateVault(states) || !states.Engine.DataSourceSettings.DisableExportVaultMenus;
        }

        public static bool IsExportVaultOfflineWebEnabled(IConnectionSource source, ConnectionControlStates states)
        {
            return ActionStateManager.CanExport(states);
        }
        
        public static void ExportVaultOfflineWebAction(ConnectionEngine engine, IConnectionSource source)
        {
            if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries, false, MessageBoxIcon.Warning))
            {
                return;
            }
            
            ActionManager.ExportDataEntry(engine, ConnectionExportType.OfflineWeb, engine.Connections);
        }
        
        public static bool IsDataSourceAvailable(IConnectionSource source, ConnectionControlStates states)
        {
            // Reports whether the engine has a data source at all.
            return states.Engine.DataSource != null;
        }
    }
}
