/*
 * Decides, for one snapshot of the current selection and its engine, whether UI actions are
 * visible or enabled, such as opening, editing, copying credentials or OTP, favorites, VPN, the
 * PAM dashboard, backups and security management. Each predicate reads a ConnectionControlStates
 * instance, its Engine and the engine's DataSource, and combines these flags with checks from
 * other managers such as ConnectionStateManager for check-out, RegistrationManager for limited
 * mode, OfflineManager and TemporaryAccessManager. The predicates build on one another: CanOpen
 * feeds OpenConnectionEnabled, and CanViewOTP and CopyOTPFromGroup feed StatesCanCopyOtp. The
 * exclusions for PAM credentials and OTP credentials recur in most of the copy predicates.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionStateManager
    {
        /// <summary>
        /// Admins and vault owners skip the check-out and execute tests, but SupportOpen, the
        /// offline allowance and the sealed flag still apply to them. Everyone else must pass
        /// either the general check-out rule or the document check-out rule, and then the entry
        /// must either be executable or have temporary access granted.
        /// </summary>
        private static bool CanOpen(ConnectionControlStates states)
        {
            return states.SupportOpen && AllowEnabledEvenOffline(states) && !states.IsSealed && (states.Engine.IsAdminOrVaultOwner || ((IsActionAllowedByCheckOut(states) || IsDocumentActionAllowedByCheckOut(states)) && (CanExecute(states) || TemporaryAccessManager.IsTemporaryAccessAllowed(states.CurrentConnection, states.Engine))));
        }

        /// <summary>
        /// For a single entry, viewing the OTP is blocked inside a playlist. A selected group
        /// qualifies through its own group OTP right instead. Limited mode disables both cases.
        /// </summary>
        private static bool CanViewOTP(ConnectionControlStates states)
        {
            return IsNotLimitedMode(states) && ((states.CanCopyOTP && !states.IsPlayList) || (states.IsGroupSelected && states.CanCopyGroupOTP));
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, there are four alternatives: a single
        /// credential entry, a single session or document outside a playlist, a group with group
        /// password rights, or the root with root password rights outside a global vault. Whichever
        /// alternative matches, PAM credentials, sealed entries and limited mode still block
        /// viewing.
        /// </summary>
        private static bool CanViewPass(ConnectionControlStates states)
        {
            return (states.IsCredentials && states.IsSingle && states.CanCopyPassword || (states.IsSessionTypeOrDocument && states.IsSingle && states.CanCopyPassword && !states.IsPlayList) || (states.IsGroupSelected && states.CanCopyGroupPassword || (states.IsRootSelected && states.CanCopyRootPassword && !IsGlobalVault(states)))) && !ConnectionIsPamCredential(states) && !states.IsSealed && IsNotLimitedMode(states);
        }

        /// <summary>
        /// With a null ConnectionWithGroup, the null-conditional comparison yields null, which is
        /// not equal to Team, so that clause passes and the other checks decide. For a Team
        /// credential, copying is allowed only when the private key type is Normal.
        /// </summary>
        private static bool ClipboardCustomCanCopyPassword(ConnectionControlStates states)
        {
            return CanCopyPassword(states) && !ConnectionIsPamCredential(states) && !IsOTPCredentialConnection(states) && IsNotLimitedMode(states) && (states.ConnectionWithGroup?.Credentials.CredentialType != CredentialResolverConnectionType.Team || states.ConnectionWithGroup?.Credentials.PrivateKeyType == PrivateKeyType.Normal) && states.Engine.Security.CanCopyPassword(states.ConnectionWithGroup);
        }

        private static bool ClipboardCustomFieldCanCopy(ConnectionControlStates states)
        {
            return !ConnectionIsPamCredential(states) &&
                        !IsOTPCredentialConnection(states) && 
                        IsNotLimitedMode(states) && 
                        ActionManager.CanCopyCustom(states.ConnectionWithGroup) &&
                        states.Engine.Role.CanViewSensitiveInformation(states.CurrentConnection);
        }

        /// <summary>
        /// Compares the entry's credential link against one fixed identifier. A null
        /// CurrentConnection gives false rather than throwing.
        /// </summary>
        private static bool ConnectionIsPamCredential(ConnectionControlStates states)
        {
            return states.CurrentConnection != null && states.CurrentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
        }

        private static bool ContainsCheckedOut(ConnectionControlStates states)
        {
            return states.ContainsCheckedOut;
        }

        /// <summary>
        /// True when the OTP should be copied from the selected group. StatesCanCopyOtp uses this
        /// to withhold the single-entry OTP copy in that case.
        /// </summary>
        private static bool CopyOTPFromGroup(ConnectionControlStates states)
        {
            return states.IsGroupSelected && states.CanCopyGroupOTP && !ConnectionIsPamCredential(states);
        }

        private static bool IsActionAllowedByCheckOut(ConnectionControlStates states) 
        {
            return ConnectionStateManager.IsActionAllowedByCheckOut(states.CurrentConnections, states.CurrentConnection, states.IsGroupSelected, states.IsRootSelected, states.Engine);
        }

        /// <summary>
        /// Parsed as (allowed offline &amp;&amp; offline) || not offline. An online engine passes
        /// regardless of the selection, while an offline engine passes only when the selection
        /// allows offline use.
        /// </summary>
        private static bool IsActionAllowedInOfflineMode(ConnectionControlStates states)
        {
            return states.IsAllowOffline(states.Engine) && states.Engine.IsOffline || !states.Engine.IsOffline;
        }

        /// <summary>
        /// A PAM entry also needs the PAM data source to support adding.
        /// </summary>
        private static bool IsAddSupported(ConnectionControlStates states)
        {
            return (!states.IsPam || states.Engine.DataSource.Pam.IsAddSupported) && states.Feature.AddEntry.IsSupported;
        }

        /// <summary>
        /// Only documents qualify, and they are tested against the required-check-out rule rather
        /// than the general one. CanOpen accepts either rule.
        /// </summary>
        private static bool IsDocumentActionAllowedByCheckOut(ConnectionControlStates states)
        {
            return states.IsDocument &&
                        ConnectionStateManager.IsRequiredCheckOutFulfilled(states.CurrentConnections, states.CurrentConnection, states.IsGroupSelected, states.Engine);
        }

        /// <summary>
        /// The editability clause accepts a single entry or a group while the root is not selected,
        /// root edit rights, or admin or vault owner status, each combined with CanEdit. Selecting
        /// the root alone also suffices when CanEditRoot is set. Groups and admins bypass the
        /// check-out rule, but offline, limited, unsupported and sealed states block everyone.
        /// </summary>
        private static bool IsEditEnabled(ConnectionControlStates states, IConnectionSource source)
        {
            return AllowEnabledEvenOffline(states) && 
               ((states.IsSingle && !source.IsConnectionRootSelected || states.IsGroupSelected && !source.IsConnectionRootSelected || states.CanEditRoot || states.Engine.IsAdminOrVaultOwner) && states.CanEdit || source.IsConnectionRootSelected && states.CanEditRoot) &&
               (IsActionAllowedByCheckOut(states) || states.IsGroupSelected || states.Engine.IsAdminOrVaultOwner) &&
               IsActionAllowedInOfflineMode(states) &&
               IsNotLimitedMode(states) &&
               IsEditSupported(states) &&
               !states.IsSealed;
        }

        private static bool IsEditSupported(ConnectionControlStates states)
        {
            return (!states.IsPam || states.Engine.DataSource.Pam.IsEditSupported) && states.Feature.Edit.IsSupported;
        }

        /// <summary>
        /// A source that is not a tree source casts to null, and the == true comparison turns that
        /// into false.
        /// </summary>
        private static bool IsFavoriteFolder(IConnectionSource source)
        {
            return IsFavoritesVault && (source as ITreeConnectionSource)?.IsCustomFolderSelected == true;
        }

        /// <summary>
        /// Access comes from the log's own HasAccess, or failing that from admin rights on the
        /// private vault.
        /// </summary>
        private static bool IsGlobalLogEnabled(ConnectionControlStates states)
        {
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
            return !RegistrationManager.IsLimitedMode(states.Engine.DataSource);
        }

        private static bool IsNotReadOnlyMode(ConnectionControlStates states)
        {
            return !states.Engine.DataSource.IsReadOnly;
        }

        private static bool IsOTPCredentialConnection(ConnectionControlStates states)
        {
            return states.HasConnection && states.Connection.ConnectionType == ConnectionType.Credential && states.Connection.Credentials?.CredentialType == CredentialResolverConnectionType.Otp;
        }

        private static bool IsPrivateVault(ConnectionControlStates states)
        {
            return states.Engine.IsPrivate;
        }

        private static bool IsDocumentEditorReady(ConnectionControlStates states)
        {
            return !states.CurrentConnection.Document.ReadOnly && DocumentTypeManager.IsEditor(states.CurrentConnection);
        }

        private static bool IsPasswordList(ConnectionControlStates states)
        {
            return states.IsCredentials && states.Connection?.Credentials?.CredentialType == CredentialResolverConnectionType.PasswordList;
        }

        /// <summary>
        /// Having no repository current blocks readiness only for engines that are not private.
        /// </summary>
        private static bool IsReady(ConnectionControlStates states)
        {
            return RegistrationManager.IsReady(states.Engine) && states.Engine.DataSource.IsReady && (!RepositoryManager.IsNoneRepositoryCurrent || states.Engine.IsPrivate);
        }

        /// <summary>
        /// Limited to exactly one URL entry with no group selected.
        /// </summary>
        private static bool IsShortcutType(ConnectionControlStates states)
        {
            return !states.IsGroupSelected && states.IsSingle && states.CurrentConnection != null && states.CurrentConnection.ConnectionType == ConnectionType.URL;
        }

        /// <summary>
        /// When no source is passed, falls back to whether the main form currently has a tree
        /// source.
        /// </summary>
        private static bool IsTreeSource(IConnectionSource source)
        {
            return source != null ? source is ITreeConnectionSource : UIManager.FrmMain.TreeSource != null;
        }

        private static bool LocalBackupEnabled(ConnectionControlStates states)
        {
            return states.Engine.DataSource != null && states.Engine.DataSource.BackupConnectionType == BackupConnectionType.Local;
        }

        /// <summary>
        /// Unlike local backups, URL backups also require BackupManager support.
        /// </summary>
        private static bool OnlineBackupEnabled(ConnectionControlStates states)
        {
            return states.Engine.DataSource != null && states.Engine.DataSource.BackupConnectionType == BackupConnectionType.URL && BackupManager.IsSupported;
        }

        /// <summary>
        /// Returns null outside a private vault. Otherwise it returns the data source of
        /// EngineCurrencyManager's private vault engine rather than that of states.Engine.
        /// </summary>
        private static BaseConnectionDataSource PrivateVaultDataSource(ConnectionControlStates states)
        {
            return IsPrivateVault(states) ? EngineCurrencyManager.PrivateVaultEngine.DataSource : null;
        }

        /// <summary>
        /// Every generic PAM dashboard condition must hold, and the engine must be online.
        /// </summary>
        private static bool ShouldShowPamDashboard(ConnectionControlStates states)
        {
            var enabled = AllowEnabledEvenOffline(states) && states.Engine.DataSource != null && states.Engine.DataSource.Pam.IsPamDashboardSupported && states.Engine.DataSource.Pam.PamEnabled && !states.Engine.IsOffline;

            // An RDMS data source can turn the dashboard off through its own flag, which overrides
            // the generic result.
            if (states.Engine.DataSource is RDMSConnectionDataSource dataSource && !dataSource.SupportPAMDashboard)
            {
                enabled = false;
            }
            return enabled;
        }

        /// <summary>
        /// True for a data source that is online and supports security but where the user is not
        /// logged in.
        /// </summary>
        private static bool ShowOnlySharedVault(ConnectionControlStates states)
        {
            var ds = states.Engine.DataSource;
            return ds != null && !ds.IsLogged && !ds.IsOffline && ds.IsSecuritySupported;
        }

        /// <summary>
        /// PAM credentials and OTP credentials are excluded here, as in the other copy checks.
        /// ActionManager must also agree for this engine.
        /// </summary>
        private static bool StatesCanCopyDomain(ConnectionControlStates states)
        {
            return states.ConnectionWithGroup != null && !states.IsContact && !states.IsHubCredentialType && !states.IsSessionScriptTools && states.CanCopyDomain && IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline(states) && !ConnectionIsPamCredential(states) && !IsOTPCredentialConnection(states) && ActionManager.CanCopyDomain(states.ConnectionWithGroup, states.Engine);
        }

        /// <summary>
        /// Example: with a group that has group OTP rights, CanViewOTP is true, but
        /// CopyOTPFromGroup is also true, so this returns false and only the group copy remains
        /// available.
        /// </summary>
        private static bool StatesCanCopyOtp(ConnectionControlStates states)
        {
            return (CanViewOTP(states) || states.CanCopyOTPPam) && !CopyOTPFromGroup(states);
        }

        /// <summary>
        /// Combines the shared CanCopyPassword rule with the selection's own CanCopyPassword flag.
        /// </summary>
        private static bool StatesCanCopyPassword(ConnectionControlStates states)
        {
            return CanCopyPassword(states) && states.CanCopyPassword && !ConnectionIsPamCredential(states) && !IsOTPCredentialConnection(states) && IsNotLimitedMode(states);
        }

        private static bool StatesCanCopyUsername(ConnectionControlStates states)
        {
            return CanCopyCreds(states) && states.CanCopyUserName && !ConnectionIsPamCredential(states) && !IsOTPCredentialConnection(states);
        }

        private static bool SupportBusinessUnits(ConnectionControlStates states)
        {
            return states.Engine?.SupportBusinessUnits == true;
        }

        /// <summary>
        /// Check-out needs engine support for connection states, a connection, the CanCheckOut flag
        /// and an online engine.
        /// </summary>
        private static bool SupportCheckOut(ConnectionControlStates states)
        {
            return AllowEnabled(states) && states.Engine.IsConnectionStateManagerSupported && states.HasConnection && states.CanCheckOut && !states.Engine.IsOffline;
        }

        private static bool SupportDataSourceSettings(ConnectionControlStates states)
        {
            return states.Engine?.SupportDataSourceSettings == true;
        }

        private static bool SupportMacroScriptTools(ConnectionControlStates states)
        {
            return states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageDataSourceMacros) && AreSessionScriptToolsAvailable(states);
        }

        /// <summary>
        /// Same as SupportMacroScriptTools, except that it requires the manage-templates right
        /// instead of the manage-macros right.
        /// </summary>
        private static bool SupportMacroScriptToolsEntry(ConnectionControlStates states)
        {
            return states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageDataSourceTemplates) && AreSessionScriptToolsAvailable(states);
        }

        private static bool SupportSecurity(ConnectionControlStates states)
        {
            var ds = states.Engine.DataSource;
            return ds?.Security != null && ds.Security.IsSupported && !states.Engine.IsOffline;
        }

        private static bool SupportUsers(ConnectionControlStates states) 
        {
            return states.Engine?.SupportUsers == true;
        }

        /// <summary>
        /// Because this builds on SupportSecurity, role management is also unavailable offline.
        /// </summary>
        private static bool SupportRoles(ConnectionControlStates states)
        {
            var ds = states.Engine.DataSource;
            return SupportSecurity(states) && ds?.Security != null && ds.Security.IsRoleSupported;
        }

        private static bool SupportRepository(ConnectionControlStates states)
        {
            return states.Engine?.SupportRepository == true;
        }

        private static bool SupportsVersionHistory(ConnectionControlStates states)
        {
            return AllowEnabled(states) && states.Engine.DataSource != null && states.Engine.DataSource.Log.IsVersionHistorySupported && !states.Engine.IsOffline;
        }

        /// <summary>
        /// Requires a selection other than the root with at least one item, local favorites not
        /// disabled, an online engine, the favorite menu option, favorites support when in a
        /// private vault, and a vault that is not global.
        /// </summary>
        private static bool VisibleFavorite(ConnectionControlStates states)
        {
            return !states.IsRootSelected && states.CurrentConnectionsWithGroups.Length > 0 &&
                        !states.Engine.DataSourceSettings.DisableLocalFavorites &&
                        !states.Engine.DataSourceSettings.DisableLocalFavorites &&
                        !states.Engine.IsOffline &&
                        VisibleFavoriteOption(states) &&
                        (!IsPrivateVault(states) || states.Engine.DataSource.IsPrivateVaultFavoritesSupported) &&
                        !IsGlobalVault(states);
        }

        /// <summary>
        /// PAM entries hide the favorite option whatever the user's option setting is.
        /// </summary>
        private static bool VisibleFavoriteOption(ConnectionControlStates states)
        {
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

        /// <summary>
        /// An openable entry that is not a document qualifies directly. A group qualifies only when
        /// its VPN mode is set explicitly rather than inherited.
        /// </summary>
        private static bool IsVpnEnabled(ConnectionControlStates states)
        {
            return (states.SupportOpen && !states.IsDocument) || (states.IsGroupSelected && states.ConnectionWithGroup != null && states.ConnectionWithGroup.VPN.Mode != VPNConnectionTypeMode.Inherit);
        }

        private static bool IsVpnVisible(ConnectionControlStates states)
        {
            return (states.IsVPNOpenVisible || states.IsVPNCloseVisible || states.IsOpenWithoutVPNVisible) &&
                IsVpnEnabled(states) && IsNotLimitedMode(states);
        }

        /// <summary>
        /// Contacts never show Open. Documents show it only when they are not read-only and their
        /// type has an editor.
        /// </summary>
        private static bool OpenConnectionVisible(ConnectionControlStates states) 
        {
            return states.SupportOpen && !states.IsContact && (!states.IsDocument || IsDocumentEditorReady(states));
        }

        /// <summary>
        /// Beyond CanOpen, OfflineManager must accept both opening the document and synchronizing
        /// for the current entry.
        /// </summary>
        private static bool OpenConnectionEnabled(ConnectionControlStates states) 
        {
            return CanOpen(states) && OfflineManager.CanOpenDocumentInOfflineMode(states.CurrentConnection, states.Engine) && OfflineManager.CanSynchronizeInOfflineMode(states.CurrentConnection, states.Engine);
        }
    }
}
