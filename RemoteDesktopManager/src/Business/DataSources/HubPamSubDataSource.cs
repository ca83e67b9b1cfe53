/*
 * Adapts the Hub data source's privileged access (PAM) operations to the PamSubDataSource contract
 * by forwarding each call to DaldevelHubDataSourceManager with the parent data source's ID. Nearly
 * every public method first checks that PAM is enabled and that the parent is online and logged
 * in. If not, it returns an empty or neutral value without contacting the hub. Failures are caught
 * and passed to HandleException, which forwards them to the parent only when it implements
 * IHubExceptionHandler, and the method then returns the same neutral value. Whether PAM is enabled
 * is cached in pamEnabled by IsPamEnabled. Global PAM providers are stored as connections in the
 * fixed GlobalPAMProviderVault repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPamSubDataSource : PamSubDataSource
    {
        /// <summary>
        /// Repository ID under which global PAM provider connections are saved, deleted and listed:
        /// SaveGlobalPamProvider and DeleteGlobalPamProvider stamp it onto the connection, and
        /// GetGlobalPamProviders queries it.
        /// </summary>
        public static readonly Guid GlobalPAMProviderVault = Guid.Parse("00000000-0000-0000-0000-000000009A11");

        public override bool CanGetPamConnections => true;
        public override bool IsAddSupported => true;
        public override bool IsByUserPAMLicenseSupported => true;
        public override bool IsDeleteSupported => true;
        public override bool IsEditSupported => true;
        public override bool IsFavoritePamVaultSupported => true;
        public override bool IsGlobalProvidersSupported => true;
        public override bool IsRootSupported => true;

        /// <summary>
        /// Cached result of the last successful hub query. Null means unknown and forces a new
        /// query on the next PamEnabled read.
        /// </summary>
        private bool? pamEnabled;

        /// <summary>
        /// Once the hub has answered, the cached value is returned without rechecking online or
        /// login state. While it is null, every read calls IsPamEnabled, which may contact the hub.
        /// </summary>
        public override bool PamEnabled => pamEnabled ?? IsPamEnabled();

        private Guid dataSourceId => Parent.ID;
        
        public override PamCheckout CancelCheckoutRequest(Guid checkoutId, Guid? folderId)
        {
            // The checkout is addressed through its folder, so without a folder ID no hub call is
            // made and null is returned.
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged || !folderId.HasValue) return null;
            
            try
            {
                return DaldevelHubDataSourceManager.CancelCheckoutRequest(dataSourceId, folderId.Value, checkoutId);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return null;
            }
        }
        public override PamCheckout CheckoutPamCredential(PamCheckout checkout)
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged ||
                checkout.CredentialID == Guid.Empty || checkout.VaultId == Guid.Empty) return null;

            try
            {

                // The checkout's status selects the hub action: Approved approves the request,
                // Declined denies it, Pending requests a checkout and CheckedOut checks the
                // credential back in. Any other status makes no call.
                switch (checkout.Status)
                {
                    case PamCheckoutStatus.Approved:
                        // Approval is the only branch that also passes the checkout's own ID
                        // alongside the checkout object.
                        DaldevelHubDataSourceManager.ApproveCheckoutRequest(Parent.ID, checkout.VaultId, checkout.ID, checkout);
                        break;
                    case PamCheckoutStatus.Declined:
                        DaldevelHubDataSourceManager.DenyCheckoutRequest(Parent.ID, checkout.VaultId, checkout);
                        break;
                    case PamCheckoutStatus.Pending:
                        DaldevelHubDataSourceManager.CheckoutPamCredential(Parent.ID, checkout.VaultId, checkout);
                        break;
                    case PamCheckoutStatus.CheckedOut:
                        DaldevelHubDataSourceManager.CheckInPamCredential(Parent.ID, checkout.VaultId, checkout.CredentialID);
                        break;
                }

                return null;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return null;
            }
            
        }
        public override bool DeleteGlobalPamProvider(Connection connection)
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged) return false;
            
            try
            {
                // This changes the caller's connection object so that the parent deletes it from
                // the global provider vault, whatever repository it had before.
                connection.RepositoryID = GlobalPAMProviderVault.ToString();
                return Parent.DeleteConnection(connection);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }
        
        public override PamCheckout[] GetActivePendingPamCheckoutsByFolderId(Guid folderId)
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged) return Array.Empty<PamCheckout>();
            
            try
            {
                return DaldevelHubDataSourceManager.GetActivePendingPamCheckoutsByVault(dataSourceId, folderId);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return Array.Empty<PamCheckout>();
            }
        }

        public override List<IPamAccountViewModel> GetAllPrivilegedAccounts(PamAccountQueryParameters parameters)
        {
            // A vault ID is required. Without one the empty list is returned, so the Guid.Empty
            // fallback below is never reached.
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged || !parameters.VaultId.HasValue)
                return new List<IPamAccountViewModel>();

            try
            {
                var vaultId = parameters.VaultId ?? Guid.Empty;

                return DaldevelHubDataSourceManager.GetAllPrivilegedAccounts(dataSourceId, vaultId);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return new List<IPamAccountViewModel>();
            }
        }
        public override Connection[] GetGlobalPamProviders()
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged) return Array.Empty<Connection>();
            
            try
            {
                // A new token is created for each call and passed, together with the current cache
                // version, to GetConnections for the global provider vault.
                var uniqueToken = Guid.NewGuid();
                // Reads the first eight bytes of the engine's cache version as a 64-bit integer.
                // An array shorter than eight bytes throws, which ends in the catch with an empty
                // result.
                var cacheVersion = BitConverter.ToInt64(Parent.Engine.ConnectionCacheVersion, 0);
                // Only connections of type HubGlobalSecureVault are kept from the vault's
                // contents.
                return DaldevelHubDataSourceManager.GetConnections(Parent.ID, GlobalPAMProviderVault, uniqueToken, cacheVersion, false)
                    .Where(x => x.ConnectionType == ConnectionType.HubGlobalSecureVault)
                    .ToArray();
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return Array.Empty<Connection>();
            }
        }
        public override IPamAccountViewModel GetPamAccount(Guid id, Guid? folderId)
        {
            // A missing folder ID and an empty one are both rejected before the hub is asked.
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged || folderId == null || folderId == Guid.Empty)
                return null;

            try
            {
                return DaldevelHubDataSourceManager.GetPamAccount(dataSourceId, folderId.Value, id);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return null;
            }
        }
        public override PamCheckout GetPamCheckoutById(Guid id, Guid? folderId)
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged || !folderId.HasValue) return null;
            
            try
            {
                var checkout =  DaldevelHubDataSourceManager.GetPamCheckoutById(dataSourceId, folderId.Value, id);
                // When the hub returns a checkout without resolved permissions, they are taken
                // from the checked-out PAM account. If that account cannot be read, the whole
                // lookup yields null rather than a checkout without permissions.
                if (checkout.ResolvedPermissions == null)
                {
                    var pam = GetPamAccount(checkout.CredentialID, folderId);
                    if (pam == null)
                        return null;
                    
                    checkout.ResolvedPermissions = pam.Permissions;
                }

                return checkout;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return null;
            }
        }
        public override Connection GetPamConnectionForBrokering(Connection connection)
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged) return null;
            
            try
            {
                var vaultId = connection.PamCredentialVaultID.ToGuid();
                var credentialId = connection.PamCredentialID.ToGuid();
            
                // The connection's stored vault and credential IDs are converted with ToGuid. If
                // either comes out empty, the user sees an error message and no hub call is made.
                if (vaultId == Guid.Empty || credentialId == Guid.Empty)
                {
                    UIManager.ShowErrorMessage(MsgResources.PrivilegedAccountIsntAccessibleOrDoesntExist);
                    return null;
                }

                return DaldevelHubDataSourceManager.GetPamConnectionForBrokering(dataSourceId, vaultId, credentialId);
            }
            catch (Exception e)
            {
                // A conflict response from the hub becomes UserCancelConnectionException, which is
                // thrown past this method so the caller aborts the connection instead of receiving
                // null. All other errors are handled and yield null.
                if (e is ApiException apiException && apiException.IsConflict())
                {
                    throw new UserCancelConnectionException();
                }
                HandleException(e);
                return null;
            }
        }

        public override Connection[] GetPamConnections(Guid? vaultId)
        {
            // Null and empty vault IDs both return an empty array without a hub call.
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged || !vaultId.HasValue || vaultId == Guid.Empty)
                return Array.Empty<Connection>();

            try
            {
                return DaldevelHubDataSourceManager.GetPamConnections(Parent.ID, vaultId.Value);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return Array.Empty<Connection>();
            }
        }
        public override LogsWithCount GetPamLogs(LogQueryParams parameters, bool includeConnectionLogs = true)
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged || parameters.PamVaultId == null)
                return new LogsWithCount();

            try
            {
                // A non-empty credential ID takes priority. For example, with PamVaultId V and
                // CredentialID C, the entry logs for C are returned. With CredentialID null or
                // empty, the logs for the whole vault V are returned.
                Guid vaultId = parameters.PamVaultId.Value;
                
                // PamEntryLogs
                if (parameters.CredentialID != null && parameters.CredentialID != Guid.Empty)
                {
                    Guid credentialId = parameters.CredentialID.Value;
                    return DaldevelHubDataSourceManager.GetPamEntryLogs(dataSourceId, vaultId, credentialId);
                }
            
                // PamVaultLogs
                if (parameters.PamVaultId != null)
                {
                    return DaldevelHubDataSourceManager.GetPamVaultLogs(dataSourceId, vaultId);
                }
            }
            catch (Exception ex)
            {
                // ApiException is not forwarded to the exception handler, but every failure still
                // results in an empty log set.
                if (ex is not ApiException)
                    HandleException(ex);
                return new LogsWithCount();
            }

            return new LogsWithCount();
        }
        public override PamEntryNextAction GetPamNextAction(IPamAccountViewModel pam)
        {
            try
            {
                // Unlike most methods here, there is no PAM, online or login check, and any
                // failure ends in the catch with null. A null folder ID is sent to GetVault as
                // Guid.Empty.
                Vault vault = DaldevelHubDataSourceManager.GetVault(Parent.ID, pam.FolderId ?? Guid.Empty);
                SystemSettings systemSettings = DaldevelHubDataSourceManager.GetSystemSettings(Parent as HubConnectionDataSource);

                bool canApproveOwnRequest = DaldevelHubDataSourceManager.GetCanApproveOwnCheckout(Parent.ID, vault, systemSettings);

                // Approval mode and self-approval both come from the vault and system settings
                // fetched above. Approvers come from GetCheckoutApproversList, which returns an
                // empty list when either ID is missing.
                return new PamEntryNextAction
                {
                    ApproverList = GetCheckoutApproversList(pam.FolderId, pam.Id),
                    CheckoutDefaultTime = 60,
                    CredentialLabel = pam.Label,
                    CheckoutApprovalMode = DaldevelHubDataSourceManager.GetCheckoutApprovalMode(Parent.ID, vault, systemSettings),
                    IsSelfApproveCheckoutRequestAllowed = canApproveOwnRequest
                };
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return null;
            }
        }
        
        public override PamPagedResult<IPamAccountViewModel> GetPrivilegedAccounts(PamAccountQueryParameters parameters)
        { 
            var ret = new PamPagedResult<IPamAccountViewModel>
            {
                Data = GetAllPrivilegedAccounts(parameters),
                PageSize = parameters.PageSize
            };
            // No paging happens here: all accounts are loaded and TotalCount is their count. With
            // 25 accounts and PageSize 10, the result holds 25 items and TotalCount is 25.
            ret.TotalCount = ret.Data.Count();
            return ret;
        }
        public override PamPagedResult<PamTeamFolderViewModel> GetTeamFolders(PamTeamFolderQueryParameters parameters)
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged) return new PamPagedResult<PamTeamFolderViewModel>();
            
            try
            {
                // Every PAM vault of the data source is returned, and the query parameters are not
                // passed on.
                return DaldevelHubDataSourceManager.GetPamVaults(dataSourceId);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return new PamPagedResult<PamTeamFolderViewModel>();
            }
        }
        public override bool? IsPamAccountCheckedOutByAnotherUser(Guid vaultId, Guid pamCredentialId)
        {
            // Null means the state could not be determined, as distinct from false.
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged) return null;
            
            try
            {
                return DaldevelHubDataSourceManager.IsPamAccountCheckedOutByAnotherUser(dataSourceId, vaultId, pamCredentialId);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return null;
            }
        }
        public override (bool, string) TestProvider(Connection connection)
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged) return (false, string.Empty);
            
            try
            {
                return DaldevelHubDataSourceManager.TestProvider(dataSourceId, connection);
            }
            catch (ApiException ex)
            {
                // Only ApiException is caught, so other exceptions propagate to the caller. The
                // API message is returned alongside false.
                HandleException(ex);
                return (false, ex.Message);
            }
        }
        public override IPamAccountViewModel ToPamAccountViewModel(Connection connection)
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged || connection == null) return null;

            try
            {
                // The view model receives three delegates, for checkouts, permissions and enabled
                // template commands, each taking the connection. Exceptions those delegates throw
                // after this method returns are not caught here. Read and list rights both map to
                // CanView, as does rotation; both update rights map to CanEdit. The CanEdit and
                // CanDelete tasks are read through Result, which blocks until they complete.
                return new PamAccountViewModelLazy(connection,
                    c => DaldevelHubDataSourceManager.GetPamCheckouts(dataSourceId, c.RepositoryID.ToGuid(), c.ID),
                    c => new PamPermissions
                    {
                        CanReadAccount = Parent.Engine.Role.CanView(c, true),
                        CanListAccount = Parent.Engine.Role.CanView(c, true),
                        CanCreateAccount = Parent.Engine.Role.CanAdd(c),
                        CanUpdateAccount = Parent.Engine.Security.CanEdit(c).Result,
                        CanUpdateSensitiveData = Parent.Engine.Security.CanEdit(c).Result,
                        CanRotateSensitiveData = Parent.Engine.Role.CanView(c, true),
                        CanDeleteAccount = Parent.Engine.Security.CanDelete(c).Result,
                        CanExportAccount = Parent.Engine.Role.CanExport,
                        CanReadSensitiveData = Parent.Engine.Role.CanViewPassword(c),
                        CanExecuteSensitiveData = Parent.Engine.Role.CanViewSensitiveInformation(c),
                        CanReadLog = Parent.Engine.Role.HasAccess(c, SecurityRoleRight.ViewLogs),
                        CanApproveCheckoutRequest = Parent.Engine.Role.HasAccess(c, SecurityRoleRight.ApproveCheckoutRequest),
                        CanForceCheckin = Parent.Engine.Role.HasAccess(c, SecurityRoleRight.ForceCheckIn),
                        CanApproveOwnCheckout = DaldevelHubDataSourceManager.GetCanApproveOwnCheckout(dataSourceId, c.RepositoryID.ToGuid())
                    },
                    c => DaldevelHubDataSourceManager.GetEnabledPAMTemplateCommands(dataSourceId, c));
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return null;
            }
        }
        public override bool SaveGlobalPamProvider(Connection connection)
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged) return false;

            try
            {
                connection.RepositoryID = GlobalPAMProviderVault.ToString();
                // Anything other than true from SaveConnection counts as failure. Like delete,
                // this first stamps the global vault ID onto the caller's connection.
                return Parent.SaveConnection(connection) == true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }
        public override bool UserHasValidPamLicense()
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged) return false;
            
            try
            {
                AuthenticatedUser user = DaldevelHubDataSourceManager.GetAuthenticatedUser(Parent.ID, false);
                // The property pattern yields false for a null user as well as for a user without
                // a valid license.
                return user is { HasValidPamLicense: true };
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }
        
        

        ///////////////////
        // Private functions
        ///////////////////
        
        private List<PamUserSummary> GetCheckoutApproversList(Guid? folderId, Guid? credentialId)
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged || folderId == null || credentialId == null)
                return new List<PamUserSummary>();
            
            try
            {
                // Each approver returned by the hub is wrapped in a PamUserSummary. Missing IDs or
                // a failure give an empty list.
                return DaldevelHubDataSourceManager.GetPamCheckoutApprovers(Parent.ID, folderId.Value, credentialId.Value)
                    .Select(u => new PamUserSummary(u)).ToList();
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return new List<PamUserSummary>();
            }
        }

        private void HandleException(Exception e)
        {
            // When the parent does not implement IHubExceptionHandler, the exception is dropped
            // and the caller just returns its neutral value.
            if (Parent is IHubExceptionHandler hubHandler)
            {
                hubHandler.HandleException(e);
            }
        }

        private bool IsPamEnabled()
        {
            // Being offline or logged out clears the cache, so the state is queried again after
            // reconnecting, and PAM counts as disabled in the meantime.
            if (Parent.IsOffline || !Parent.IsLogged)
            {
                pamEnabled = null;
                return false;
            }
            
            try
            {
                var res = DaldevelHubDataSourceManager.IsPamEnabled(Parent.ID);
                // Only a successful answer is cached. After this, PamEnabled stops calling the
                // hub.
                pamEnabled = res;
                
                return res;
            }
            catch (Exception)
            {
                // Reset to null in case of exception
                pamEnabled = null;
                return false;
            }
        }

        public override PamHeartbeatResult CheckPamCredentialSynchronizationStatus(Connection connection)
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged) return null;
            
            try
            {
                return DaldevelHubDataSourceManager.CheckPamCredentialSynchronizationStatus(dataSourceId, connection.RepositoryID.ToGuid(), connection.ID);
            }
            catch (Exception e)
            {
                HandleException(e);
                // On failure, a failed result carrying the exception message is returned, while
                // the guard above returns null, so callers see two different shapes of failure.
                return new PamHeartbeatResult(false, e.Message);
            }
        }
        
        public override (bool succeeded, string errorMessage) ResetPamCredentialPassword(Connection connection)
        {
            if (!PamEnabled || Parent.IsOffline || !Parent.IsLogged) return (false, string.Empty);
            
            try
            {
                // The hub's success flag and message are returned unchanged. An exception becomes
                // false with its message, whereas the guard returns false with an empty message.
                return DaldevelHubDataSourceManager.InitiateAndWaitForPasswordReset(dataSourceId, connection.RepositoryID.ToGuid(), connection.ID);
            }
            catch (Exception e)
            {
                HandleException(e);
                return (false, e.Message);
            }
        }
    }
}
