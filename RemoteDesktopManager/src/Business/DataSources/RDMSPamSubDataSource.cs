/*
 * Adapts the PAM sub-data-source contract to a connection data source by forwarding most calls to
 * the web API client held in PamClient. While that client is unset, calls routed through it return
 * null, false or an empty result instead of throwing. Capability flags and the license check read
 * from the typed Parent, and fall back to false when there is no parent of that type. Three
 * brokering calls set the parent's IsDynamicInstance flag before delegating, so the flag holds
 * whatever the latest such call chose. Connection listing alone bypasses PamClient and reads vault
 * data through the parent's own client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSPamSubDataSource : PamSubDataSource
    {
        public override bool CanGetPamConnections => false;
        /// <summary>
        /// Depends on the parent's version check; false when Parent is null.
        /// </summary>
        public override bool IsByUserPAMLicenseSupported => Parent?.IsSupportedSinceVersion("2024.2.0.0") ?? false;
        public override bool IsCheckoutCustomTimeFrameSupported => true;
        public override bool IsCheckoutReasonModeSupported => true;
        public override bool IsFavoritePamVaultSupported => false;
        public override bool IsHeartbeatSupported => true;
        public override bool IsJitElevationSupported => true;
        public bool IsOffline => Parent?.IsOffline ?? false;
        public override bool IsPamDashboardSupported => true;
        public bool IsReady => Parent?.IsReady ?? false;
        public override bool IsRootSupported => false;
        public override bool IsTicketingSupported => true;

        /// <summary>
        /// Must be assigned before use; each method below that reaches it with ?. skips the call,
        /// arguments included, when it is null.
        /// </summary>
        public IBrarovanPamWebApiClient PamClient { get; set; }

        public override bool PamEnabled => Parent?.ServerInfo.PamEnabled ?? false;

        /// <summary>
        /// Hides the base Parent with a typed view that is null when the base parent is another
        /// data source type, which turns the dependent flags false.
        /// </summary>
        public RDMSConnectionDataSource Parent => base.Parent as RDMSConnectionDataSource;
        public override bool ShouldGetCredentials => true;
        public override bool SupportBrokeringTree => true;

        #region public Methods

        public override PamCheckout CancelCheckoutRequest(Guid checkoutId, Guid? folderId)
        {
            return PamClient?.CancelCheckoutRequest(checkoutId);
        }

        public override bool CheckInPamCredential(Guid pamCredentialId)
        {
            return PamClient?.CheckInPamCredential(pamCredentialId) ?? false;
        }

        public override PamCheckout CheckoutPamCredential(PamCheckout checkout)
        {
            return PamClient?.CheckoutPamCredential(checkout);
        }

        public override PamHeartbeatResult CheckPamCredentialSynchronizationStatus(Connection connection)
        {
            return PamClient?.CheckPamCredentialSynchronizationStatus(connection.ID);
        }

        public override PamCheckout[] GetActivePendingPamCheckouts()
        {
            // An unready or offline parent yields an empty array without contacting the client,
            // but a ready parent with no client yields null.
            return IsReady && !IsOffline ? PamClient?.GetActivePendingPamCheckouts() : Array.Empty<PamCheckout>();
        }

        public override PamCheckout[] GetActivePendingPamCheckoutsByFolderId(Guid folderId)
        {
            return IsReady && !IsOffline ? PamClient?.GetActivePendingPamCheckoutsByFolderId(folderId) : Array.Empty<PamCheckout>();
        }

        public override List<IPamAccountViewModel> GetAllPrivilegedAccounts(PamAccountQueryParameters parameters)
        {
            // With no client the whole chain is skipped and the result is null, not an empty list;
            // otherwise elements that do not implement IPamAccountViewModel are dropped.
            return PamClient?.GetAllPrivilegedAccounts(parameters).OfType<IPamAccountViewModel>().ToList();
        }

        public override OtpResult GetOTPInfo(Guid credentialPamId)
        {
            return PamClient?.GetOTPInfo(credentialPamId);
        }

        public override IPamAccountViewModel GetPamAccount(Guid id, Guid? folderId)
        {
            return PamClient?.GetPamAccount(id);
        }

        public override BrokeringTreeItem GetPamBrokeringTree(bool isCredentialMode)
        {
            // Sets the flag on the shared parent before the request, so later parent operations
            // see the mode chosen here.
            if (Parent != null) {
                Parent.IsDynamicInstance = isCredentialMode;
            }
            return PamClient?.GetPamBrokeringTree();
        }

        public override PamCertificateInfo GetPamCertificate(Guid credentialPamId)
        {
            return PamClient?.GetPamCertificate(credentialPamId);
        }

        public override PamCheckout GetPamCheckoutById(Guid id, Guid? folderId)
        {
            return PamClient?.GetPamCheckoutById(id);
        }

        public override PamCheckout[] GetPamCheckoutForCredential(Guid pamAccountId)
        {
            return PamClient?.GetPamCheckoutForCredential(pamAccountId);
        }

        public override PamUserSummary[] GetPamCheckoutReviewers(Guid credentialPamId)
        {
            // Unlike most members here, this falls back to an empty array when there is no client.
            return PamClient?.GetPamCheckoutReviewers(credentialPamId) ?? Array.Empty<PamUserSummary>();
        }

        public override Connection[] GetPamConnections(Guid? vaultId)
        {
            // A null or empty vault id returns an empty array without a request.
            if (!vaultId.HasValue || vaultId.Value == Guid.Empty) {
                return [];
            }

            try {
                // The disposable spans fetch, extraction and logging, and is disposed before the
                // catch block runs if any of them throws.
                using (RDMSConnectionDataSource.GetConnectionsStopwatch()) {
                    // Parent is used without a null check; any exception here, including that one,
                    // ends in the catch below.
                    var ret = Parent.ExtractConnectionFromConnectionInfo(Parent.Client.GetData(null, null, vaultId.Value.ToString())?.Connections);
                    RDMSConnectionDataSource.LogGetConnections(ret);
                    return ret;
                }
            } catch (Exception ex) {
                // Failures are logged without surfacing and turned into an empty array, so callers
                // see no connections rather than an exception.
                Managers.LogManager.LogSilentError(ex);
                return [];
            }
        }

        /// <summary>
        /// Sets the parent's mode, then delegates to the override below, which talks to the client.
        /// </summary>
        public PamCredentialForBrokering GetPamCredentialsForBrokeringById(string credentialPamId, bool isCredentialMode)
        {
            if (Parent != null) {
                Parent.IsDynamicInstance = isCredentialMode;
            }
            return GetPamCredentialsForBrokeringById(credentialPamId);
        }
        
        public override PamCredentialForBrokering GetPamCredentialsForBrokeringById(string credentialPamId)
        {
            return PamClient?.GetPamCredentialsForBrokeringById(credentialPamId);
        }

        public override LogsWithCount GetPamLogs(LogQueryParams parameters, bool includeConnectionLogs = true)
        {
            // Returns null, not an empty result, when the parent is unready or offline.
            return IsReady && !IsOffline ? PamClient?.GetPamLogs(parameters, includeConnectionLogs) : null;
        }

        public override PamEntryNextAction GetPamNextAction(Guid credentialPamId, bool isForGrantCheckout = false)
        {
            return PamClient?.GetPamCredentialNextAction(credentialPamId, isForGrantCheckout);
        }

        public override PamEntryNextAction GetPamNextActionWithoutConnection(Guid connectionId)
        {
            if (Parent != null) {
                // Always forces dynamic mode on, whereas the other two brokering calls take the
                // mode from the caller.
                Parent.IsDynamicInstance = true;
            }
            return PamClient?.GetPamNextActionWithoutConnection(connectionId);
        }

        public override System.Security.SecureString GetPamPassword(string credentialPamId)
        {
            return PamClient?.GetPamPassword(credentialPamId);
        }

        public override PamPagedResult<IPamAccountViewModel> GetPrivilegedAccounts(PamAccountQueryParameters parameters)
        {
            return PamClient?.GetPrivilegedAccounts(parameters);
        }

        public override PamPagedResult<PamTeamFolderViewModel> GetTeamFolders(PamTeamFolderQueryParameters parameters)
        {
            return PamClient?.GetTeamFolders(parameters);
        }

        public override (bool, string) ResetPamCredentialPassword(Connection connection)
        {
            // connection.ID is read only when a client exists, so a null connection does not throw
            // without one.
            var res = PamClient?.ResetPamCredentialPassword(connection.ID);

            // A missing client or response maps to the generic error message.
            if (res == null) {
                return (false, Properties.MsgResources.UnknownError);
            }

            // A Success result gives (true, ""), and any other result gives (false,
            // res.ErrorMessage).
            return res.Result == SaveResult.Success ? (true, string.Empty) : (false, res.ErrorMessage);
        }

        public override IPamAccountViewModel ToPamAccountViewModel(Connection connection)
        {
            // A null connection yields null instead of a wrapper.
            return connection != null ? new PamAccountViewModel(connection) : null;
        }

        public override bool UserHasValidPamLicense()
        {
            // False when the parent, its login info or its access data is missing.
            return Parent?.LoginInfo?.Access != null && Parent.LoginInfo.Access.HasAccessPam;
        }

        #endregion
    }
}
