/*
 * Supplies the Visible, Enabled and Execute callbacks behind the application's user, account,
 * data-source and document commands. Each Visible or Enabled predicate receives the command source
 * and a ConnectionControlStates snapshot and returns a bool computed from the engine, its data
 * source, role, policy and selection flags. Each Execute method receives the engine and source and
 * hands the real work to ActionManager, ConnectionManager, UIService or UIManager. Most
 * account-settings commands share one template: they are shown for enterprise data sources,
 * enabled when the engine is ready or offline and not in limited mode, and they re-check
 * enterprise registration and policy before opening a settings page. Shared helpers such as
 * AllowEnabled and IsNotLimitedMode keep the gating rules consistent across commands.
 */
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Client.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        private sealed partial class ActionHandlers
        {
            /// <summary>
            /// Reloads the connection list for the given engine, then asks the engine context to
            /// refresh its hub state so that both views reflect the same data.
            /// </summary>
            internal void RefreshConnectionsExecute(ConnectionEngine engine, IConnectionSource source)
            {
                // The refresh mode is read at click time: holding Ctrl selects
                // RefreshConnectionsMode.ClearCache, and a plain click uses
                // RefreshConnectionsMode.Default; the four boolean flags are passed through
                // unchanged.
                ActionManager.RefreshConnections(false, false, true, false, engine, UIService.ControlPressed ? RefreshConnectionsMode.ClearCache : RefreshConnectionsMode.Default);
                // Runs after RefreshConnections, so the hub refresh is forced even when the list
                // refresh used the default mode.
                engine.Context.ForceRefreshForHub();
            }

            /// <summary>
            /// Log off is offered only when a data source is present and reports SupportLogOff.
            /// </summary>
            internal bool LogOffVisible(IConnectionSource source, ConnectionControlStates states)
            {
                BaseConnectionDataSource dataSource = states.Engine.DataSource;
                // The null check comes first so that an engine with no data source hides the
                // command instead of dereferencing null.
                return dataSource != null && dataSource.SupportLogOff;
            }

            /// <summary>
            /// Enabling uses only the shared AllowEnabled gate, so log off becomes available under
            /// the same conditions as the other basic commands.
            /// </summary>
            internal bool LogOffEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return AllowEnabled(states);
            }

            internal void LogOffExecute(ConnectionEngine engine, IConnectionSource source)
            {
                ConnectionManager.Logoff(true, false, engine);
            }

            internal void EditDataSourceExecute(ConnectionEngine engine, IConnectionSource source)
            {
                // The engine's data source IDString tells ActionManager which data source
                // definition to open for editing.
                ActionManager.EditDataSource(engine, engine.DataSource.IDString);
            }

            internal bool PreferencesEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                // Preferences need both IsReady and a non-limited mode. This is the IsReady check,
                // not the IsReadyOrOffline check that the account-settings predicates below use.
                return IsReady(states) && IsNotLimitedMode(states);
            }

            internal bool MyPersonalCredentialsVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return AllowEnabled(states);
            }

            internal bool MyPersonalCredentialsEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                // Visibility and enabling both rely on AllowEnabled, but enabling also respects
                // the DisableMyPersonalCredentials policy, so a disabled policy leaves the item
                // shown but greyed out.
                return AllowEnabled(states) && !PolicyManager.Policy.DisableMyPersonalCredentials;
            }

            internal void MyPersonalCredentialsExecute(ConnectionEngine engine, IConnectionSource source)
            {
                ActionService.EditMyPersonalCredentials(engine);
            }

            internal bool MyPrivilegedAccountVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return AllowEnabled(states);
            }

            internal bool MyPrivilegedAccountEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                // Same pattern as personal credentials, but gated by the
                // DisableMyPrivilegedAccount policy flag.
                return AllowEnabled(states) && !PolicyManager.Policy.DisableMyPrivilegedAccount;
            }

            internal void MyPrivilegedAccountExecute(ConnectionEngine engine, IConnectionSource source)
            {
                ActionManager.EditMyPrivilegedAccount(engine);
            }

            /// <summary>
            /// This predicate begins the account-settings template that repeats through
            /// Organizations: enabled when the engine is ready or offline and not in limited mode.
            /// </summary>
            internal bool MyInformationEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool MyInformationVisible(IConnectionSource source, ConnectionControlStates states)
            {
                // Account-settings items are visible only when the engine's data source reports
                // IsEnterpriseDataSource.
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void MyInformationExecute(ConnectionEngine engine, IConnectionSource source)
            {
                // Checked in this order, ValidateEnterprise runs first and the
                // DisableMyAccountSettings policy is read only when validation succeeds. Either
                // failure returns silently with no dialog, and the same guard repeats in every
                // account-settings Execute.
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                // Opens the page through UIService using the engine passed to this handler.
                UIService.ShowMyAccountSettings(engine, MyAccountSettingsType.MyInformation);
            }

            internal bool ApiKeysEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool ApiKeysVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void ApiKeysExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                // This page opens through UIManager with EngineCurrencyManager.CurrentUIEngine
                // rather than the engine argument, so it acts on whichever engine the UI currently
                // shows.
                UIManager.ShowMyAccountSettings(MyAccountSettingsType.ApiKeys, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool ProfileEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool ProfileVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void ProfileExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.Profile, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool EmailEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool EmailVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void EmailExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.Email, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool AccountPreferencesEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool AccountPreferencesVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void AccountPreferencesExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.Preferences, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool ApplicationPasswordsEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool ApplicationPasswordsVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void ApplicationPasswordsExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.ApplicationPasswords, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool AccountPasswordEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool AccountPasswordVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void AccountPasswordExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.Password, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool ThemeEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool ThemeVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void ThemeExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.Theme, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool LicensesEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool LicensesVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void LicensesExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.Licenses, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool AccountPrivilegedAccountEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool AccountPrivilegedAccountVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void AccountPrivilegedAccountExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                // Like MyInformation, TwoFactorAuthentication, Devices and PersonalDataEncryption,
                // this page goes through UIService with the handler's engine instead of the
                // current UI engine.
                UIService.ShowMyAccountSettings(engine, MyAccountSettingsType.PrivilegedAccount);
            }

            internal bool DevicesEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool DevicesVisible(IConnectionSource source, ConnectionControlStates states)
            {
                // Returns false for every input, so the Devices item stays hidden whatever
                // DevicesEnabled reports.
                return false;
            }

            internal void DevicesExecute(ConnectionEngine engine, IConnectionSource source)
            {
                // The enterprise and policy guard still applies if this handler is invoked
                // directly.
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIService.ShowMyAccountSettings(engine, MyAccountSettingsType.Devices);
            }

            internal bool GeneralEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool GeneralVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void GeneralExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.General, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool SecurityEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool SecurityVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void SecurityExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.Security, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool TwoFactorAuthenticationEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool TwoFactorAuthenticationVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void TwoFactorAuthenticationExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIService.ShowMyAccountSettings(engine, MyAccountSettingsType.TwoFactorAuthentication);
            }

            internal bool PrivateVaultEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool PrivateVaultVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void PrivateVaultExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.PrivateVault, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool PersonalDataEncryptionEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool PersonalDataEncryptionVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void PersonalDataEncryptionExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIService.ShowMyAccountSettings(engine, MyAccountSettingsType.PersonalDataEncryption);
            }

            internal bool NotificationsEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool NotificationsVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void NotificationsExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.Notifications, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool SubscriptionsEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool SubscriptionsVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void SubscriptionsExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.Subscriptions, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool SecurityQuestionsEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool SecurityQuestionsVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void SecurityQuestionsExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.SecurityQuestions, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool MasterKeyVisible(IConnectionSource source, ConnectionControlStates states)
            {
                // Visible only when a data source exists and reports SupportMasterKey; the null
                // check short-circuits before the property is read.
                return states.Engine.DataSource != null && states.Engine.DataSource.SupportMasterKey;
            }

            internal bool MasterKeyEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return AllowEnabled(states);
            }

            internal void MasterKeyExecute(ConnectionEngine engine, IConnectionSource source)
            {
                ActionManager.ChangeMasterKey(engine);
            }

            internal bool ChangePasswordVisible(IConnectionSource source, ConnectionControlStates states)
            {
                // Three conditions must hold: a data source exists, its security settings allow
                // password changes, and SupportUsers holds for the current states.
                return states.Engine.DataSource != null && states.Engine.DataSource.Security.IsChangePasswordAllowed && SupportUsers(states);
            }

            internal bool ChangePasswordEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                // Beyond AllowEnabled, the user must be logged in to the data source, the engine
                // must be online and read-only mode must be off. For example, an offline engine
                // keeps the item visible but disabled.
                return AllowEnabled(states) && states.Engine.DataSource != null && states.Engine.DataSource.IsLogged && !states.Engine.IsOffline && IsNotReadOnlyMode(states);
            }

            internal void ChangePasswordExecute(ConnectionEngine engine, IConnectionSource source)
            {
                ActionManager.ChangePassword();
            }

            internal bool SQLitePasswordVisible(IConnectionSource source, ConnectionControlStates states)
            {
                // Shown only when the engine's data source is SQLite.
                return states.Engine.DataSource.IsSQLite;
            }

            internal bool SQLitePasswordEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return AllowEnabled(states);
            }

            internal void SQLitePasswordExecute(ConnectionEngine engine, IConnectionSource source)
            {
                // Password management acts on ConnectionManager.DataSource, not on the data source
                // of the engine argument.
                SQLiteConnectionDataSource.ManagePassword(ConnectionManager.DataSource);
            }

            internal bool PrivilegedSessionMonitoringVisible(IConnectionSource source, ConnectionControlStates states)
            {
                // Requires data-source support for privileged session monitoring, an administrator
                // context and an online engine; any one failing hides the item.
                return states.Engine.DataSource.SupportPrivilegedSessionMonitoring && states.Engine.Context.IsAdministrator && !states.Engine.IsOffline;
            }

            internal bool PasswordHistoryVisible(IConnectionSource source, ConnectionControlStates states)
            {
                // Visibility defers to ActionManager.CanViewPasswordHistory for the selected
                // connection together with its group, and is also hidden in limited mode.
                return ActionManager.CanViewPasswordHistory(states.Engine, states.ConnectionWithGroup) && IsNotLimitedMode(states);
            }

            internal bool PasswordHistoryEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                // Enabling needs the role to permit history on states.Connection and a
                // PasswordHistory setting above zero. For example, PasswordHistory = 0 disables
                // the item even for a user whose role allows viewing.
                return states.Engine.Role.CanViewPasswordHistory(states.Connection) && states.Engine.Context.DataSourceSettings.PasswordHistory > 0;
            }

            internal void PasswordHistoryExecute(ConnectionEngine engine, IConnectionSource source)
            {
                // With nothing selected there is nothing to show, so the handler returns without
                // opening a window.
                if (source.CurrentConnectionWithGroup == null)
                {
                    return;
                }

                // The history window receives the connection together with its group, matching the
                // object the visibility check used.
                UIService.ShowPasswordHistory(source.CurrentConnectionWithGroup, false);
            }

            internal bool ActiveSessionsEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool ActiveSessionsVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void ActiveSessionsExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.ActiveSessions, EngineCurrencyManager.CurrentUIEngine);
            }

            internal bool OrganizationsEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states);
            }

            internal bool OrganizationsVisible(IConnectionSource source, ConnectionControlStates states)
            {
                return states.Engine.DataSource.IsEnterpriseDataSource;
            }

            internal void OrganizationsExecute(ConnectionEngine engine, IConnectionSource source)
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }

                UIManager.ShowMyAccountSettings(MyAccountSettingsType.Organizations, EngineCurrencyManager.CurrentUIEngine);
            }

            /// <summary>
            /// Hands quitting to ActionManager with a fixed true argument.
            /// </summary>
            internal void QuitExecute(ConnectionEngine engine, IConnectionSource source)
            {
                ActionManager.QuitApplication(true);
            }

            internal void ApplicationLogsExecute(ConnectionEngine engine, IConnectionSource source)
            {
                ActionManager.ApplicationLogs();
            }

            internal bool UpdateDocumentVisible(IConnectionSource source, ConnectionControlStates states)
            {
                // Visibility already requires AllowEnabled plus a single selected document, so the
                // item is hidden entirely when those fail rather than greyed out.
                return AllowEnabled(states) && states.IsSingle && states.IsDocument;
            }

            internal bool UpdateDocumentEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                // Every nested check must pass to reach the checkout test; any failure falls
                // through to the final return false.
                if (AllowEnabled(states) && states.CanEdit && states.IsSingle)
                {
                    // Because && binds tighter than ||, this reads as online, or (offline actions
                    // allowed and the document can be opened offline). For example, an offline
                    // engine that may act offline but cannot open this document offline fails
                    // here.
                    if (!states.Engine.IsOffline || IsActionAllowedInOfflineMode(states) && OfflineManager.CanOpenDocumentInOfflineMode(states.Engine, states.CurrentConnection))
                    {
                        // Documents stored as URLs, and documents without a filename, have no
                        // local file to update.
                        if (states.Connection != null && states.Connection.Document.DocumentDataMode != DocumentDataMode.Url && !string.IsNullOrEmpty(states.Connection.Document.Filename))
                        {
                            // The final answer rests on the checkout state, so a checked-out entry
                            // can still block an otherwise eligible update.
                            return IsActionAllowedByCheckOut(states);
                        }
                    }
                }

                return false;
            }

            internal void UpdateDocumentExecute(ConnectionEngine engine, IConnectionSource source)
            {
                ActionManager.UpdateDocument(engine, source);
            }

            internal bool ExportDocumentVisible(IConnectionSource source, ConnectionControlStates states)
            {
                // Export is considered only when the data source supports attachments and exactly
                // one document entry is selected.
                if (states.Engine.DataSource.Attachment.IsSupported && states.IsSingle && states.IsDocument)
                {
                    // The entry's AllowExport flag, or admin or vault-owner rights, lets a
                    // document past this check.
                    if (states.SingleConnection.Document.AllowExport || states.Engine.IsAdminOrVaultOwner)
                    {
                        // An entry with no filename has no file to export, so it stays hidden even
                        // when export is allowed.
                        return !string.IsNullOrEmpty(states.SingleConnection.Document.Filename);
                    }
                }

                return false;
            }

            internal bool ExportDocumentEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                // True for a PDF document or a credentials entry, but only when the connection
                // itself also sets AllowExport.
                bool documentExportAllowed = states.Connection != null && (states.Connection.Document.DocumentType == DocumentConnectionType.Pdf || states.IsCredentials) && states.Connection.Document.AllowExport;
                // True when the connection allows export or the role grants the Export right on
                // the single selected connection.
                bool exportAccess = states.Connection != null && (states.Connection.Document.AllowExport || states.Engine.Role.HasAccess(states.SingleConnection, SecurityRoleRight.Export));
                // Precedence groups this as (IsReady and (CanExport | documentExportAllowed |
                // exportAccess)) || IsAdminOrVaultOwner. The non-short-circuit | evaluates
                // CanExport even when the precomputed flags are already true. For example, an
                // admin or vault owner passes even when the data source is not ready.
                if (states.Engine.DataSource.IsReady && CanExport(states) | documentExportAllowed | exportAccess || states.Engine.IsAdminOrVaultOwner)
                {
                    // Whichever route passed, a multi-selection still yields false.
                    if (states.IsSingle)
                    {
                        // Online engines always pass; offline ones pass only when OfflineManager
                        // can open this document offline.
                        return !states.Engine.IsOffline || OfflineManager.CanOpenDocumentInOfflineMode(states.Engine, states.CurrentConnection);
                    }
                }

                return false;
            }

            internal void ExportDocumentExecute(ConnectionEngine engine, IConnectionSource source)
            {
                // The role is re-checked at execution time against the current connection. A
                // denied user gets the UnableToExecuteAction message and nothing is exported.
                if (!engine.Role.CanExecute(source.CurrentConnection))
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction, null, null, false);
                    return;
                }

                // The export itself is delegated with the current connection and a fixed true
                // flag.
                ActionManager.ExportDocumentAs(engine, source.CurrentConnection, true);
            }

            internal bool ExecuteEntryVisible(IConnectionSource source, ConnectionControlStates states)
            {
                // Shown for data entries and contacts, but only when neither a group nor the root
                // is the selection. For example, a contact under a selected group is hidden.
                if (states.IsDataEntry || states.IsContact)
                {
                    if (!states.IsGroupSelected)
                    {
                        return !states.IsRootSelected;
                    }
                }

                return false;
            }

            internal bool ExecuteEntryEnabled(IConnectionSource source, ConnectionControlStates states)
            {
                // Enabling is looser than visibility: a selected group also qualifies and the root
                // is not excluded here, so the Visible check is what keeps those cases from the
                // user.
                if (states.IsDataEntry || states.IsGroupSelected || states.IsContact)
                {
                    // AllowEnabledEvenOffline lets the command stay enabled while the engine is
                    // offline.
                    if (AllowEnabledEvenOffline(states))
                    {
                        // The final gate is whether the current connection type is supported for
                        // execution.
                        return states.CurrentConnectionSupported;
                    }
                }

                return false;
            }

            internal void ExecuteEntryExecute(ConnectionEngine engine, IConnectionSource source)
            {
                // Runs the current connection in OpenConnectionMode.Execute on this engine,
                // passing null for the third argument.
                ActionManager.ExecuteEntry(source.CurrentConnection, OpenConnectionMode.Execute, null, engine);
            }
        }
    }
}
