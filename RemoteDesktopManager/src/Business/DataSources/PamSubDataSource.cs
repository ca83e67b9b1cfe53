/*
 * Base PAM sub data source in which every capability flag defaults to false and every operation
 * returns an empty or neutral value. Callers can therefore invoke any member on a data source
 * without PAM and get back empty arrays, new empty objects, null or false. Subclasses override the
 * members they support. IsBRAROVAN and IsHub are not virtual and come from the runtime type. A few
 * defaults report success rather than failure: both global provider calls and the password reset
 * return true, and CheckoutPamCredential hands back its own argument.
 */
using System;
using System.Collections.Generic;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class PamSubDataSource : SubDataSource
    {
        /// <summary>
        /// Subclasses turn these flags on by overriding the getters.
        /// </summary>
        public virtual bool CanGetPamConnections { get; } = false;
        public virtual bool IsAddSupported { get; } = false;
        public virtual bool IsByUserPAMLicenseSupported => false;
        public virtual bool IsCheckoutCustomTimeFrameSupported { get; } = false;
        public virtual bool IsCheckoutReasonModeSupported { get; } = false;
        public virtual bool IsDeleteSupported { get; } = false;
        /// <summary>
        /// True for RDMSPamSubDataSource instances and their subclasses; overrides cannot change
        /// it.
        /// </summary>
        public bool IsBRAROVAN => this is RDMSPamSubDataSource;
        public virtual bool IsEditSupported { get; } = false;
        public virtual bool IsFavoritePamVaultSupported { get; } = false;
        public virtual bool IsGlobalProvidersSupported { get; } = false;
        public virtual bool IsHeartbeatSupported { get; } = false;

        /// <summary>
        /// Same type test, against HubPamSubDataSource.
        /// </summary>
        public bool IsHub => this is HubPamSubDataSource;

        public virtual bool IsJitElevationSupported { get; } = false;
        public virtual bool IsPamDashboardSupported { get; } = false;
        public virtual bool IsPamVaultSupported { get; } = false;
        public virtual bool IsProviderLinkedCredentialSupported { get; } = false;
        public virtual bool IsRootSupported { get; } = false;
        public virtual bool IsTicketingSupported { get; } = false;
        public virtual bool PamEnabled { get; } = false;
        /// <summary>
        /// No initializer, so false unless overridden.
        /// </summary>
        public virtual bool ShouldGetCredentials { get; }
        public virtual bool SupportBrokeringTree { get; } = false;
        /// <summary>
        /// Null only when Parent is null; Context and User are dereferenced without checks.
        /// </summary>
        public virtual Entities.UserEntity User => Parent?.Context.User.UserEntity;

        /// <summary>
        /// Returns a new, empty checkout rather than null, so callers always get an object to read.
        /// </summary>
        public virtual PamCheckout CancelCheckoutRequest(Guid checkoutId, Guid? folderId)
        {
            return new PamCheckout();
        }

        public virtual bool CheckInPamCredential(Guid pamCredentialId)
        {
            return false;
        }

        /// <summary>
        /// Echoes the request unchanged, as if the checkout were accepted as asked.
        /// </summary>
        public virtual PamCheckout CheckoutPamCredential(PamCheckout checkout)
        {
            return checkout;
        }

        public virtual PamHeartbeatResult CheckPamCredentialSynchronizationStatus(Connection connection)
        {
            return new PamHeartbeatResult(false);
        }

        /// <summary>
        /// Reports success although nothing is deleted; SaveGlobalPamProvider does the same for
        /// saves.
        /// </summary>
        public virtual bool DeleteGlobalPamProvider(Connection connection) => true;

        public virtual PamCheckout[] GetActivePendingPamCheckouts()
        {
            // Empty arrays, here and in the other array getters, mean nothing is pending or found.
            return Array.Empty<PamCheckout>();
        }

        public virtual PamCheckout[] GetActivePendingPamCheckoutsByFolderId(Guid folderId)
        {
            return Array.Empty<PamCheckout>();
        }

        public virtual List<IPamAccountViewModel> GetAllPrivilegedAccounts(PamAccountQueryParameters parameters)
        {
            return new List<IPamAccountViewModel>();
        }

        public virtual Connection[] GetGlobalPamProviders() => Array.Empty<Connection>();

        /// <summary>
        /// The domain controllers the server finds for a domain with the given account (the entry's ID, or Guid.Empty
        /// for a new one); none where the data source has no PAM.
        /// </summary>
        public virtual string[] GetDomainController(Guid connectionId, string domain, string userName, string password) => Array.Empty<string>();

        public virtual OtpResult GetOTPInfo(Guid credentialPamId)
        {
            return new OtpResult();
        }

        /// <summary>
        /// Null here, unlike the checkout getters, which return new empty objects.
        /// </summary>
        public virtual IPamAccountViewModel GetPamAccount(Guid id, Guid? folderId)
        {
            return null;
        }

        /// <summary>
        /// An empty root item rather than null.
        /// </summary>
        public virtual BrokeringTreeItem GetPamBrokeringTree(bool isCredentialMode)
        {
            return new BrokeringTreeItem();
        }

        public virtual PamCertificateInfo GetPamCertificate(Guid credentialPamId)
        {
            return new PamCertificateInfo();
        }

        public virtual PamCheckout GetPamCheckoutById(Guid id, Guid? folderId)
        {
            return new PamCheckout();
        }

        public virtual PamCheckout[] GetPamCheckoutForCredential(Guid pamAccountId)
        {
            return Array.Empty<PamCheckout>();
        }

        public virtual PamUserSummary[] GetPamCheckoutReviewers(Guid credentialPamId)
        {
            return Array.Empty<PamUserSummary>();
        }

        /// <summary>
        /// Null means no brokering connection is available.
        /// </summary>
        public virtual Connection GetPamConnectionForBrokering(Connection connection)
        {
            return null;
        }

        public virtual Connection[] GetPamConnections(Guid? vaultId)
        {
            return Array.Empty<Connection>();
        }

        public virtual PamCredentialForBrokering GetPamCredentialsForBrokeringById(string credentialPamId)
        {
            return new PamCredentialForBrokering();
        }

        /// <summary>
        /// An empty LogsWithCount whatever parameters are passed, including includeConnectionLogs.
        /// </summary>
        public virtual LogsWithCount GetPamLogs(LogQueryParams parameters, bool includeConnectionLogs = true)
        {
            return new LogsWithCount();
        }

        /// <summary>
        /// Both overloads and the connection-less variant return a new, empty next action.
        /// </summary>
        public virtual PamEntryNextAction GetPamNextAction(Guid credentialPamId, bool isForGrantCheckout = false)
        {
            return new PamEntryNextAction();
        }

        public virtual PamEntryNextAction GetPamNextAction(IPamAccountViewModel pam)
        {
            return new PamEntryNextAction();
        }

        public virtual PamEntryNextAction GetPamNextActionWithoutConnection(Guid connectionId)
        {
            return new PamEntryNextAction();
        }

        /// <summary>
        /// An empty SecureString, not null.
        /// </summary>
        public virtual SecureString GetPamPassword(string credentialPamId)
        {
            return new SecureString();
        }

        /// <summary>
        /// A default-constructed page, so callers need no null check.
        /// </summary>
        public virtual PamPagedResult<IPamAccountViewModel> GetPrivilegedAccounts(PamAccountQueryParameters parameters)
        {
            return new PamPagedResult<IPamAccountViewModel>();
        }

        public virtual PamPagedResult<PamTeamFolderViewModel> GetTeamFolders(PamTeamFolderQueryParameters parameters)
        {
            return new PamPagedResult<PamTeamFolderViewModel>();
        }

        /// <summary>
        /// The return type is nullable, but the default is a definite false.
        /// </summary>
        public virtual bool? IsPamAccountCheckedOutByAnotherUser(Guid vaultId, Guid pamCredentialId)
        {
            return false;
        }

        /// <summary>
        /// Reports success with an empty message although no password is reset.
        /// </summary>
        public virtual (bool succeeded, string errorMessage) ResetPamCredentialPassword(Connection connection)
        {
            return (true, string.Empty);
        }

        public virtual bool SaveGlobalPamProvider(Connection connection) => true;

        /// <summary>
        /// Fails with the UI resource text for an unsupported feature.
        /// </summary>
        public virtual (bool success, string message) TestProvider(Connection connection)
        {
            return (false, Properties.UIResources.lblFeatureNotSupported);
        }

        /// <summary>
        /// Null, so no connection maps to a PAM account view model here.
        /// </summary>
        public virtual IPamAccountViewModel ToPamAccountViewModel(Connection connection)
        {
            return null;
        }

        /// <summary>
        /// No PAM license is assumed.
        /// </summary>
        public virtual bool UserHasValidPamLicense()
        {
            return false;
        }
    }
}
