/*
 * Decides which actions in the connection UI are shown and enabled, and supplies the handlers for
 * two of them. WhatsNewState and TypeClipboardState each build an ActionState pair of Visible and
 * Command delegates on their first read and return that same instance afterwards. The private
 * predicates read a ConnectionControlStates snapshot plus static managers (options, policy,
 * registration, favorites) and only compute booleans. They build on one another: AllowEnabled and
 * AllowEnabledEvenOffline gate many others, CanCopyCreds feeds CanCopyPassword, and both feed the
 * StatesCanCopy* checks.
 */
using Daldevel.RemoteDesktopManager.Business;
using System.Threading.Tasks;
using System.Drawing.Imaging;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.Utils;
using Client.Forms.FolderDialogs;
using Client.I18n;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Forms.Dialogs;
using Client.Views.Controls;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        /// <summary>
        /// Built only on the first read, then reused. It is shown only when SystemManager allows
        /// internet access, and its command records a main-menu feature event before showing the
        /// view for the engine passed in.
        /// </summary>
        internal static ActionState WhatsNewState
        {
            get
            {
                // The null-coalescing assignment runs the initializer only while the field is
                // null, so the delegates are created once and every later read returns the same
                // ActionState.
                whatsNewState ??= 
                    new ActionState
                    { 
                        Visible = (_, _) => SystemManager.AllowInternetAccess,
                        Command = (engine, _) => 
                        {
                            AnalyticsManager.AddFeatureEvent(FeatureType.MainMenu, "WhatsNew");
                            ActionManager.ShowWhatsNew(engine);
                        },
                    };

                // After the ??= above the field cannot be null, so the null-forgiving operator
                // only silences the nullable warning.
                return whatsNewState!;
            }
        }

        /// <summary>
        /// Shown only while EmbeddedViewManager has a current connection. The command ignores the
        /// engine argument and works from the connection source it is given.
        /// </summary>
        public static ActionState TypeClipboardState
        {
            get
            {
                typeClipboardState ??=
                    new ActionState
                    { 
                        Visible = (_, _) => EmbeddedViewManager.CurrentConnection != null,
                        Command = (_, source) =>
                        {
                            // Focus has to move to the source's connection first so that the typed
                            // clipboard text reaches that view rather than the control that raised
                            // the command.
                            ConnectionManager.FocusConnection(source.CurrentConnection);

                            // give a little time for the external view to get the focus.
                            Task.Delay(500).ContinueWith(task =>
                            {
                                // The ContinueWith continuation runs on a thread-pool thread, so
                                // the send goes through ThreadManager.Invoke instead of calling
                                // SendKeyManager directly from the continuation.
                                ThreadManager.Invoke(SendKeyManager.SendClipboard);
                            });
                        },
                    };

                return typeClipboardState!;
            }
        }

        /// <summary>
        /// True for every CredentialCopyOption value except UsernameOnly.
        /// </summary>
        private static bool DualCopyAction => OptionManager.Options.CredentialCopyOption != CredentialCopyOptionMode.UsernameOnly;

        private static bool IsFavoritesVault => FavoriteManager.IsCurrent;

        /// <summary>
        /// True only when the engine is a private vault and its data source resolves private vault
        /// connection type to AdminOnly. IsGlobalLogEnabled uses it to grant log access when
        /// HasAccess() alone would refuse.
        /// </summary>
        private static bool AdminForPrivateVault(ConnectionControlStates states)
        {
            return states.Engine.IsPrivate && states.Engine.DataSource.PrivateVaultConnectionTypeResolved == PrivateVaultConnectionType.AdminOnly;
        }

        /// <summary>
        /// Strict gate: IsReady (registration ready, data source ready, and not a none-repository
        /// unless private), not limited mode, and vault unlocked. An offline engine fails here
        /// whenever IsReady fails.
        /// </summary>
        private static bool AllowEnabled(ConnectionControlStates states)
        {
            return IsReady(states) && IsNotLimitedMode(states) && !states.Engine.IsVaultLocked;
        }

        /// <summary>
        /// Offline-tolerant variant of AllowEnabled: it replaces IsReady with IsReadyOrOffline and
        /// skips the registration check, while still requiring that the mode is not limited and the
        /// vault is unlocked.
        /// </summary>
        private static bool AllowEnabledEvenOffline(ConnectionControlStates states)
        {
            return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states) && !states.Engine.IsVaultLocked;
        }

        private static bool AllowOffline(ConnectionControlStates states)
        {
            return states.Engine.AllowOffline(OfflineMode.AllowOffline, true, false);
        }

        /// <summary>
        /// The same scan is used by each Are*Available method. The vault content type flag must be
        /// on, then the first descriptor that ConnectionManager does not exclude returns true. For
        /// example, with three descriptors where the first two are excluded, the third returns
        /// true. An empty list, or one where every descriptor is excluded, returns false.
        /// </summary>
        private static bool AreContactAvailable(ConnectionControlStates states)
        {
            if (VaultContentTypeManager.Find(VaultContentTypeManager.GetVaultContentType(states.Engine)).ContactTypeEnabled == false)
            {
                return false;
            }

            foreach (var descriptor in ContactTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(states.Engine, descriptor))
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike contacts, credentials are never available while the global connection view is
        /// current, whatever the vault content type allows.
        /// </summary>
        private static bool AreCredentialsAvailable(ConnectionControlStates states)
        {
            if (GlobalConnectionManager.IsCurrent)
            {
                return false;
            }

            if (VaultContentTypeManager.Find(VaultContentTypeManager.GetVaultContentType(states.Engine)).CredentialTypeEnabled == false)
            {
                return false;
            }

            foreach (var descriptor in CredentialTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(states.Engine, descriptor))
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        private static bool AreDataEntriesAvailable(ConnectionControlStates states)
        {
            if (GlobalConnectionManager.IsCurrent)
            {
                return false;
            }

            if (VaultContentTypeManager.Find(VaultContentTypeManager.GetVaultContentType(states.Engine)).InformationTypeEnabled == false)
            {
                return false;
            }

            foreach (var descriptor in DataEntryConnectionTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(states.Engine, descriptor))
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        private static bool AreDocumentsAvailable(ConnectionControlStates states)
        {
            if (GlobalConnectionManager.IsCurrent)
            {
                return false;
            }

            if (VaultContentTypeManager.Find(VaultContentTypeManager.GetVaultContentType(states.Engine)).DocumentTypeEnabled == false)
            {
                return false;
            }

            foreach (var descriptor in DocumentTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(states.Engine, descriptor))
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// There is no vault content type flag for folders. Only the descriptor list decides, and
        /// the null-or-empty check keeps the foreach from running on a null array.
        /// </summary>
        private static bool AreFoldersAvailable(ConnectionControlStates states)
        {
            if (ArrayUtils.IsNullOrEmpty(GroupConnectionTypeManager.Descriptors))
            {
                return false;
            }

            foreach (var descriptor in GroupConnectionTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(states.Engine, descriptor))
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        private static bool AreSessionAvailable(ConnectionControlStates states)
        {
            if (GlobalConnectionManager.IsCurrent)
            {
                return false;
            }

            if (VaultContentTypeManager.Find(VaultContentTypeManager.GetVaultContentType(states.Engine)).SessionTypeEnabled == false)
            {
                return false;
            }

            foreach (var descriptor in ConnectionTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(states.Engine, descriptor))
                {
                    continue;
                }

                return true;
            }

            return false;
        }
        

        /// <summary>
        /// Gated by MacroScriptToolTypeEnabled, with no global-view check. SupportMacroScriptTools
        /// and SupportMacroScriptToolsEntry combine this with their role right.
        /// </summary>
        private static bool AreSessionScriptToolsAvailable(ConnectionControlStates states)
        {
            if (VaultContentTypeManager.Find(VaultContentTypeManager.GetVaultContentType(states.Engine)).MacroScriptToolTypeEnabled == false)
            {
                return false;
            }

            foreach (var descriptor in SessionToolTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(states.Engine, descriptor))
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Allows a single selected entry, or the root, to copy credentials. Data entries, script
        /// tools, contacts, documents, playlists and group selections are excluded, and checkout
        /// and limited mode are checked. With the root selected, IsSingle is not required and
        /// ConnectionWithGroup may be null.
        /// </summary>
        private static bool CanCopyCreds(ConnectionControlStates states)
        {
            return (states.ConnectionWithGroup != null || states.IsRootSelected)
                   && states.IsDataEntry == false
                   && states.IsSessionScriptTools == false
                   && (states.IsSingle || states.IsRootSelected)
                   && states.IsGroupSelected == false
                   && states.IsContact == false
                   && states.IsDocument == false
                   && states.IsPlayList == false
                   && IsActionAllowedByCheckOut(states)
                   && IsNotLimitedMode(states);
        }

        private static bool CanCopyPassword(ConnectionControlStates states)
        {
            // Widens CanCopyCreds to one selected document with a resolved connection. That
            // document branch checks checkout only, not limited mode; StatesCanCopyPassword and
            // ClipboardCustomCanCopyPassword add the limited-mode check afterwards.
            return CanCopyCreds(states) || (states.IsDocument && states.ConnectionWithGroup != null && states.IsSingle && IsActionAllowedByCheckOut(states));

        }

        /// <summary>
        /// A private vault bypasses the none-repository rule, and DisableImportInPrivateVault
        /// blocks only private vaults. In a private vault with that policy set, the third clause is
        /// false and import is disabled. The Favorites, SELROVIAConnectionManager and
        /// opened-connections views always disable it, as do an offline engine and missing add or
        /// import rights.
        /// </summary>
        private static bool CanImport(ConnectionControlStates states)
        {
            return IsNotLimitedMode(states)
                   && (states.Engine.IsNoneRepository == false || IsPrivateVault(states))
                   && (PolicyManager.Policy.DisableImportInPrivateVault == false || IsPrivateVault(states) == false)
                   && states.Engine.IsVaultLocked == false
                   && states.Engine.DataSource.IsReady
                   && FavoriteManager.IsCurrent == false
                   && SELROVIAConnectionManager.IsCurrent == false
                   && OpenedConnectionManager.IsCurrent == false
                   && states.Engine.IsOffline == false
                   && states.Engine.Security.EnableAdd(states.ConnectionWithGroup, states.IsRootSelected)
                   && states.Engine.Role.CanImport
                   && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine);
        }

        private static bool LogOffDisableIfMultipleSessions(ConnectionControlStates states)
        {
            // For example, two selected sessions with RDPLogOffDisableOnMultipleSelection turned
            // on give true. A single session, or the option turned off, gives false.
            return states.CurrentConnections.Length > 1 && OptionManager.Options.RDPLogOffDisableOnMultipleSelection;
        }

        private static bool BatchActionVisible(ConnectionControlStates states)
        {
            return states.HasValidConnection && !states.IsRootSelected && states.CanEdit && states.IsSealed == false;
        }

        private static bool CanUseBatchEdit(ConnectionControlStates states)
        {
            return states.BatchEditEnabled && !states.IsSessionScriptTools;
        }

        /// <summary>
        /// A target is needed: either selected entries or a current group in the source. The
        /// selection must not be the root, a group, or a child, legacy or sub connection, the data
        /// source settings must allow shortcuts, and the global vault is excluded.
        /// </summary>
        private static bool CanCreateGroupShortcut(ConnectionControlStates states, IConnectionSource source)
        {
            return states.IsRootSelected == false 
                   && (states.CurrentConnections.Length != 0 || source.CurrentGroupConnection != null)
                   && states.CanEdit
                   && states.CanAdd
                   && states.IsChildLegacyOrSubConnectionSelected == false 
                   && states.IsGroupSelected == false 
                   && states.Engine.DataSourceSettings.AllowShortcuts 
                   && IsGlobalVault(states) == false
                   && states.IsSealed == false;
        }

        private static bool CanExecute(ConnectionControlStates states)
        {
            return states.Engine.Role.CanExecute(states.CurrentConnection);
        }

        private static bool CanExport(ConnectionControlStates states)
        {
            // Both DisableUserVaultExport switches (policy and data source settings) are consulted
            // only in a private vault. Outside one, that clause is true through the second
            // operand. Read-only engines may export only when the data source is hub personal, and
            // a selection is required.
            return states.Engine.DataSource.IsReady
                   && states.Engine.IsVaultLocked == false
                   && ArrayUtils.IsNullOrEmpty(states.CurrentConnectionsWithGroups) == false
                   && (states.Engine.Role.CanExport || IsPrivateVault(states))
                   && (states.Engine.IsNoneRepository == false || IsPrivateVault(states)) 
                   && (states.Engine.IsReadOnly == false || states.Engine.DataSource.IsHubPersonal)
                   && ((PolicyManager.Policy.DisableUserVaultExport == false && states.Engine.DataSourceSettings.DisableUserVaultExport == false) || IsPrivateVault(states) == false)
                   && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine);
        }

        private static bool CanExportSelectedEntry(ConnectionControlStates states)
        {
            // On top of CanExport, a private vault or hub personal data source skips the per-entry
            // security check. Otherwise Security.CanExport must allow the current connection.
            return CanExport(states) && (IsPrivateVault(states) || states.Engine.DataSource.IsHubPersonal || states.Engine.Security.CanExport(states.CurrentConnection, false, true));
        }

        private static bool CanOpen(ConnectionControlStates states)
        {
            // Admins and vault owners skip both the checkout and execute-right checks. Other users
            // need either general or document checkout clearance, together with the execute right
            // or temporary access granted for the current connection.
            return states.SupportOpen
                   && AllowEnabledEvenOffline(states)     
                   && states.IsSealed == false
                   && (states.Engine.IsAdminOrVaultOwner ||
                       ((IsActionAllowedByCheckOut(states) || IsDocumentActionAllowedByCheckOut(states)) && (CanExecute(states) || TemporaryAccessManager.IsTemporaryAccessAllowed(states.Engine, states.CurrentConnection))));
        }

        private static bool CanViewOTP(ConnectionControlStates states)
        {
            // Because && binds tighter than ||, this reads as (CanCopyOTP and not a playlist) or
            // (group selected and group OTP copy allowed). Limited mode is then checked against
            // the whole result.
            return (states.CanCopyOTP && states.IsPlayList == false || (states.IsGroupSelected && states.CanCopyGroupOTP)) && IsNotLimitedMode(states);
        }

        private static bool CanViewPass(ConnectionControlStates states)
        {
            // Any one of these sources qualifies: a single credential entry, a single session or
            // document that is not a playlist, a group, the root outside the global vault, or a
            // PAM provider. PAM credential entries and sealed entries are then excluded.
            return ((states.IsCredentials && states.IsSingle && states.CanCopyPassword)
                    || (states.IsSessionTypeOrDocument && states.IsSingle && states.CanCopyPassword && !states.IsPlayList)
                    || (states.IsGroupSelected && states.CanCopyGroupPassword)
                    || ((states.IsRootSelected && states.CanCopyRootPassword && !IsGlobalVault(states))
                        || (states.IsPamProvider && states.CanCopyPassword)))
                   && !ConnectionIsPamCredential(states)
                   && states.IsSealed == false
                   && IsNotLimitedMode(states);
        }

        private static bool ClipboardCustomCanCopyPassword(ConnectionControlStates states)
        {
            // When ConnectionWithGroup is null, the ?. yields null, which differs from KeyOnly, so
            // that clause does not block and the last call receives null.
            return CanCopyPassword(states)
                   && ConnectionIsPamCredential(states) == false
                   && IsOTPCredentialConnection(states) == false
                   && (states.ConnectionWithGroup?.Credentials.CredentialType != CredentialResolverConnectionType.KeyOnly)
                   && IsNotLimitedMode(states)
                   && states.Engine.Security.CanCopyPassword(states.ConnectionWithGroup);
        }

        private static bool ClipboardCustomFieldCanCopy(ConnectionControlStates states)
        {
            return ConnectionIsPamCredential(states) == false
                   && IsOTPCredentialConnection(states) == false
                   && IsNotLimitedMode(states)
                   && ActionManager.CanCopyCustom(states.ConnectionWithGroup);
        }

        private static bool ConnectionIsPamCredential(ConnectionControlStates states)
        {
            // Compares against a fixed identifier with string ==, which is an ordinal,
            // case-sensitive comparison. A null current connection gives false.
            return states.CurrentConnection != null && states.CurrentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
        }

        private static bool CopyOTPFromGroup(ConnectionControlStates states)
        {
            // Used by StatesCanCopyOtp to leave the group OTP case out of that check.
            return states.IsGroupSelected && states.CanCopyGroupOTP && ConnectionIsPamCredential(states) == false;
        }

        private static bool IsActionAllowedByCheckOut(ConnectionControlStates states)
        {
            return ConnectionStateManager.IsActionAllowedByCheckOut(states.Engine, states.CheckoutInfos, states.CheckoutInfo, states.IsGroupSelected, states.IsRootSelected);
        }

        private static Connection? GetTempAccessConnection(ConnectionControlStates states)
        {
            // Temporary access is checked against the selected entry, or against the root
            // connection when the root is selected.
            return states.IsRootSelected == false ? states.ConnectionWithGroup : states.RootConnection;
        }

        private static bool IsActionAllowedInOfflineMode(ConnectionControlStates states)
        {
            // Equivalent to "online, or the entry is allowed offline". When offline, only entries
            // approved by IsAllowOffline pass.
            return (states.IsAllowOffline(states.Engine) && states.Engine.IsOffline) || states.Engine.IsOffline == false;
        }

        /// <summary>
        /// The PAM data source capability is consulted only when the entry is PAM. Either way, the
        /// feature's AddEntry must be supported.
        /// </summary>
        private static bool IsAddSupported(ConnectionControlStates states)
        {
            return (states.IsPam == false || states.Engine.DataSource.Pam.IsAddSupported) && states.Feature.AddEntry.IsSupported;
        }

        private static bool IsDocumentActionAllowedByCheckOut(ConnectionControlStates states)
        {
            // Differs from IsActionAllowedByCheckOut: it applies only to documents, calls
            // IsRequiredCheckOutFulfilled, and does not pass the root flag.
            return states.IsDocument && ConnectionStateManager.IsRequiredCheckOutFulfilled(states.Engine, states.CheckoutInfos, states.CheckoutInfo, states.IsGroupSelected);
        }
        
        private static bool IsEditEnabled(ConnectionControlStates states, IConnectionSource source)
        {
            // Requires a target (a single non-root entry, a group, an editable root, or an admin
            // or vault owner) and an edit right on the entry or the root. Groups, admins and vault
            // owners skip the checkout requirement; the offline, limited-mode, edit-support and
            // sealed checks apply to everyone.
            return AllowEnabledEvenOffline(states)
                   && ((states.IsSingle && source.IsConnectionRootSelected == false)
                       || (states.IsGroupSelected && source.IsConnectionRootSelected == false)
                       || states.CanEditRoot
                       || states.Engine.IsAdminOrVaultOwner)
                   && ((states.CanEdit)
                       || (source.IsConnectionRootSelected && states.CanEditRoot))
                   && (IsActionAllowedByCheckOut(states) || states.IsGroupSelected || states.Engine.IsAdminOrVaultOwner)
                   && IsActionAllowedInOfflineMode(states)
                   && IsNotLimitedMode(states)
                   && IsEditSupported(states)
                   && states.IsSealed == false;
        }

        private static bool IsEditSupported(ConnectionControlStates states)
        {
            return (states.IsPam == false || states.Engine.DataSource.Pam.IsEditSupported) && states.Feature.Edit.IsSupported;
        }

        private static bool IsFavoriteFolder(IConnectionSource source)
        {
            // The property pattern gives false when the source is not a tree source, and false
            // outside the Favorites vault.
            return IsFavoritesVault && source is ITreeConnectionSource { IsCustomFolderSelected: true };
        }

        private static bool IsGlobalLogEnabled(ConnectionControlStates states)
        {
            // Log access comes either from the log's own HasAccess() or from being admin of an
            // AdminOnly private vault.
            return AllowEnabled(states) && states.Engine.DataSource != null && states.Engine.DataSource.Log.IsSupported && (states.Engine.DataSource.Log.HasAccess() || AdminForPrivateVault(states));
        }

        private static bool IsGlobalVault(ConnectionControlStates states)
        {
            return states.Engine.IsGlobal;
        }

        private static bool IsLocalFavorite(ConnectionControlStates states)
        {
            return FavoriteManager.IsLocalFavorite(states.ConnectionWithGroup);
        }

        private static bool IsNotLimitedMode(ConnectionControlStates states)
        {
            return RegistrationManager.IsLimitedMode(states.Engine) == false;
        }

        private static bool IsNotReadOnlyMode(ConnectionControlStates states)
        {
            return states.Engine.DataSource.IsReadOnly == false;
        }

        private static bool IsOTPCredentialConnection(ConnectionControlStates states)
        {
            // If Credentials is null, the ?. comparison is false, so the entry does not count as
            // OTP.
            return states.HasValidConnection && states.Connection.ConnectionType == ConnectionType.CredentialEntry && states.Connection.Credentials?.CredentialType == CredentialResolverConnectionType.OTP;
        }

        private static bool IsPrivateVault(ConnectionControlStates states)
        {
            return states.Engine.IsPrivate;
        }

        private static bool IsDocumentEditorReady(ConnectionControlStates states)
        {
            // Dereferences CurrentConnection and its Document directly; OpenConnectionVisible
            // calls this only after IsDocument is true.
            return states.CurrentConnection.Document.ReadOnly == false && DocumentTypeManager.IsEditor(states.CurrentConnection);
        }

        private static bool IsPasswordList(ConnectionControlStates states)
        {
            // True only for credential entries whose credential type is PasswordList. A null
            // connection or null credentials give false through the ?. chain.
            return states.IsCredentials && states.Connection?.Credentials?.CredentialType == CredentialResolverConnectionType.PasswordList;
        }

        private static bool IsReady(ConnectionControlStates states)
        {
            return RegistrationManager.IsReady(states.Engine) && states.Engine.DataSource.IsReady && (states.Engine.IsNoneRepository == false || states.Engine.IsPrivate);
        }

        private static bool IsShortcutType(ConnectionControlStates states)
        {
            return states.IsGroupSelected == false && states.IsSingle && states.CurrentConnection != null && states.CurrentConnection.ConnectionType == ConnectionType.Shortcut;
        }
        
        private static bool IsTreeSource(IConnectionSource? source)
        {
            // With no source given, this falls back to whether the main form currently has a tree
            // source.
            if (source == null)
                return ((IMainForm)UIManager.FrmMain).TreeSource != null;

            return source is ITreeConnectionSource;
        }

        private static bool LocalBackupEnabled(ConnectionControlStates states)
        {
            return states.Engine.DataSource != null && states.Engine.DataSource.BackupConnectionType == BackupConnectionType.LocalBackup;
        }

        private static bool OnlineBackupEnabled(ConnectionControlStates states)
        {
            var dataSource = states.Engine.DataSource;

            // The property pattern also handles a null data source. The backup descriptor is
            // looked up only for the OnlineBackup type.
            return dataSource is { BackupConnectionType: BackupConnectionType.OnlineBackup } && BackupManager.GetBackupDescriptor(states.Engine).IsSupported;
        }

        private static BaseConnectionDataSource? PrivateVaultDataSource(ConnectionControlStates states)
        {
            // Returns the private vault engine's data source only in a private vault, otherwise
            // null.
            return IsPrivateVault(states) ? EngineCurrencyManager.PrivateVaultEngine.DataSource : null;
        }

        private static bool ShouldShowPamDashboard(ConnectionControlStates states)
        {
            // Needs the offline-tolerant gate, PAM dashboard support, PAM enabled and an online
            // engine.
            var showPamDashboard = AllowEnabledEvenOffline(states) && states.Engine.DataSource != null && states.Engine.DataSource.Pam.IsPamDashboardSupported && states.Engine.DataSource.Pam.PamEnabled && states.Engine.IsOffline == false;

            // Server data sources can also veto the dashboard through SupportPAMDashboard,
            // overriding every check above.
            if (states.Engine.DataSource is RDMSConnectionDataSource { SupportPAMDashboard: false })
            {
                showPamDashboard = false;
            }

            return showPamDashboard;
        }

        private static bool ShowOnlySharedVault(ConnectionControlStates states)
        {
            var dataSource = states.Engine.DataSource;
            // True for a non-null data source that supports security but is neither logged in nor
            // offline; a null data source gives false.
            return dataSource is { IsLogged: false, IsOffline: false, IsSecuritySupported: true };
        }

        private static bool StatesCanCopyDomain(ConnectionControlStates states)
        {
            return states.ConnectionWithGroup != null 
                   && states.IsContact == false
                   && states.IsHubCredentialType == false
                   && states.IsSessionScriptTools == false 
                   && states.CanCopyDomain
                   && IsActionAllowedByCheckOut(states) 
                   && AllowEnabledEvenOffline(states)
                   && ConnectionIsPamCredential(states) == false
                   && IsOTPCredentialConnection(states) == false 
                   && states.Engine.Security.CanCopyDomain(states.ConnectionWithGroup);
        }

        private static bool StatesCanCopyOtp(ConnectionControlStates states)
        {
            // A group OTP copy is excluded here even when CanViewOTP allows it through its group
            // branch, so that case is left to CopyOTPFromGroup.
            return (CanViewOTP(states) || states.CanCopyOTPPam) && CopyOTPFromGroup(states) == false;
        }

        private static bool StatesCanCopyPassword(ConnectionControlStates states)
        {
            // Both the composed CanCopyPassword check and the snapshot's own CanCopyPassword flag
            // must hold, and PAM credential, OTP credential and limited-mode entries are excluded.
            return CanCopyPassword(states) && states.CanCopyPassword && ConnectionIsPamCredential(states) == false && IsOTPCredentialConnection(states) == false && IsNotLimitedMode(states);
        }

        private static bool StatesCanCopyUsername(ConnectionControlStates states)
        {
            return CanCopyCreds(states) && states.CanCopyUserName && ConnectionIsPamCredential(states) == false && IsOTPCredentialConnection(states) == false;
        }

        private static bool SupportBusinessUnits(ConnectionControlStates states)
        {
            // The ?. with == true maps a null engine to false instead of throwing.
            // SupportDataSourceSettings, SupportUsers and SupportRepository follow the same
            // pattern.
            return states.Engine?.SupportBusinessUnits == true;
        }

        private static bool SupportCheckOut(ConnectionControlStates states)
        {
            // Checkout needs the strict AllowEnabled gate, engine support for connection state
            // management, a valid connection that allows checkout, and an online engine.
            return AllowEnabled(states) && states.Engine.IsConnectionStateManagerSupported && states.HasValidConnection && states.CanCheckOut && states.Engine.IsOffline == false;
        }

        private static bool SupportDataSourceSettings(ConnectionControlStates states)
        {
            return states.Engine?.SupportDataSourceSettings == true;
        }

        private static bool SupportMacroScriptTools(ConnectionControlStates states)
        {
            return states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.CanCreateMacro) && AreSessionScriptToolsAvailable(states);
        }

        private static bool SupportMacroScriptToolsEntry(ConnectionControlStates states)
        {
            return states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.CanCreateMacroScriptToolEntry) && AreSessionScriptToolsAvailable(states);
        }

        private static bool SupportSecurity(ConnectionControlStates states)
        {
            var dataSource = states.Engine.DataSource;
            return dataSource is { Security.IsSupported: true } && states.Engine.IsOffline == false;
        }

        private static bool SupportUsers(ConnectionControlStates states)
        {
            return states.Engine?.SupportUsers == true;
        }

        private static bool SupportRoles(ConnectionControlStates states)
        {
            var dataSource = states.Engine.DataSource;
            // Roles require SupportSecurity (security supported and online) plus role support on
            // the same data source's security.
            return SupportSecurity(states) && dataSource?.Security is { IsRoleSupported: true };
        }

        private static bool SupportRepository(ConnectionControlStates states)
        {
            return states.Engine?.SupportRepository == true;
        }

        private static bool SupportsVersionHistory(ConnectionControlStates states)
        {
            return AllowEnabled(states) && states.Engine.DataSource != null && states.Engine.DataSource.Log.IsVersionHistorySupported && states.Engine.IsOffline == false;
        }

        private static bool VisibleFavorite(ConnectionControlStates states)
        {
            // Hidden for the root, for an empty selection, for offline engines and for the global
            // vault. A private vault additionally needs favorites support from its data source.
            return states.IsRootSelected == false 
                   && states.CurrentConnectionsWithGroups.Length != 0 
                   && states.Engine.DataSourceSettings.DisableLocalFavorites == false 
                   && states.Engine.DataSourceSettings.DisableLocalFavorites == false
                   && VisibleFavoriteOption(states)
                   && states.Engine.IsOffline == false 
                   && (!IsPrivateVault(states) || states.Engine.DataSource.IsPrivateVaultFavoritesSupported)
                   && IsGlobalVault(states) == false;
        }

        private static bool VisibleFavoriteOption(ConnectionControlStates states)
        {
            // PAM entries never offer the favorite entry, whatever ContextMenuIncludeFavorite
            // says.
            if (states.IsPam)
            {
                return false;
            }

            return OptionManager.Options.ContextMenuIncludeFavorite;
        }

        private static bool VisibleImportExportOption(ConnectionControlStates states)
        {
            return !states.IsPam;
        }

        private static bool IsVpnEnabled(ConnectionControlStates states)
        {
            // Either an openable entry that is not a document, or a selected group whose VPN mode
            // is not None. For example, a group with an active VPN mode and no open support still
            // gives true.
            return (states.SupportOpen && states.IsDocument == false) || (states.IsGroupSelected && states.ConnectionWithGroup != null && states.ConnectionWithGroup.VPN.Mode != VPNMode.None);
        }
        
        private static bool IsVpnVisible(ConnectionControlStates states)
        {
            // At least one of the VPN open, VPN close or open-without-VPN items must be visible,
            // in addition to IsVpnEnabled and not being in limited mode.
            return (states.IsVPNOpenVisible || states.IsVPNCloseVisible || states.IsOpenWithoutVPNVisible) && IsVpnEnabled(states) && IsNotLimitedMode(states);
        }

        private static bool OpenConnectionVisible(ConnectionControlStates states)
        {
            // Contacts are never openable. Documents are openable only when they are not read-only
            // and have an editor, which IsDocumentEditorReady checks.
            return states.SupportOpen && states.IsContact == false && (states.IsDocument == false || IsDocumentEditorReady(states));
        }

        private static bool OpenConnectionEnabled(ConnectionControlStates states)
        {
            // Beyond CanOpen, OfflineManager must allow both opening the document and
            // synchronizing it in offline mode for the current connection.
            return CanOpen(states) && OfflineManager.CanOpenDocumentInOfflineMode(states.Engine, states.CurrentConnection) && OfflineManager.CanSynchronizeInOfflineMode(states.Engine, states.CurrentConnection);
        }
    }
}
